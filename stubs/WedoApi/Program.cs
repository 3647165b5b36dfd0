// Stand-in for WEDO's web API: args are the address, the account's name and key, and CODE=Name channels.
using System.Net;
using System.Text;
using System.Text.Json;

namespace WedoApi;

public static class Program
{
    public static void Main(string[] args)
    {
        Start(args);
        Thread.Sleep(Timeout.Infinite);
    }

    public static void Start(params string[] args)
    {
        var channels = args.Skip(3).Select(a => a.Split('=', 2)).Select(p => new { Code = p[0], Name = p[1] }).ToList();
        var issued = 0;
        (int, string) Answer(HttpListenerRequest request)
        {
            if (request.QueryString["name"] != args[1] || request.QueryString["key"] != args[2])
                return (401, "账户或密钥错误");
            if (request.HttpMethod == "GET")
                return (200, JsonSerializer.Serialize(channels));
            var code = JsonDocument.Parse(request.InputStream).RootElement.GetProperty("ChannelCode").GetString();
            return channels.Any(c => c.Code == code) ? (200, "WD" + ++issued) : (400, "渠道不存在：" + code);
        }
        var listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        Task.Run(() =>
        {
            while (true)
            {
                var context = listener.GetContext();
                var (status, answer) = Answer(context.Request);
                context.Response.StatusCode = status;
                context.Response.Close(Encoding.UTF8.GetBytes(answer), false);
            }
        });
    }
}
