/*
 * Talks to the WEDO logistics web API. LogisticsApi builds a WedoLogisticsService whose base URL
 * comes from one of two environment variables, chosen by isTest. GetChannels and CreateOrder both
 * go through Send, which puts the account name and key in the query string and returns the
 * response body or throws it. Helper holds a settable shared account and reads stored account
 * lines from the program's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using JSON.GTA.API.Contract;
using Newtonsoft.Json;

namespace JSON.GTA.Logistics
{
    public enum LogisticsCompanyLDO { WEDO }

    public class LogisticsAccountLDO
    {
        public string Name { get; set; }
        public string SecretKey { get; set; }
    }

    public class LogisticsChannelLDO
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class LogisticsOrderLDO : LogisticsOrder2
    {
        public string ChannelCode { get; set; }
    }

    public interface ILogisticsService
    {
        IList<LogisticsChannelLDO> GetChannels(LogisticsAccountLDO account);

        //返回运单号
        string CreateOrder(LogisticsAccountLDO account, LogisticsOrderLDO order);
    }

    public static class LogisticsApi
    {
        public static ILogisticsService CreateLogisticsService(LogisticsCompanyLDO company, bool isTest)
        {
            // Whatever company is passed, a WedoLogisticsService is returned; the variable is read
            // once here, so setting it later has no effect on this instance.
            return new WedoLogisticsService { Url = Environment.GetEnvironmentVariable(isTest ? "WEDO_TEST_API_URL" : "WEDO_API_URL") };
        }
    }

    internal class WedoLogisticsService : ILogisticsService
    {
        public string Url;

        public IList<LogisticsChannelLDO> GetChannels(LogisticsAccountLDO account)
        {
            // GET channels answers with a JSON array of Code and Name objects.
            return JsonConvert.DeserializeObject<List<LogisticsChannelLDO>>(Send("channels", account, null));
        }

        public string CreateOrder(LogisticsAccountLDO account, LogisticsOrderLDO order)
        {
            return Send("orders", account, new StringContent(JsonConvert.SerializeObject(order)));
        }

        //GET without content, else POST; a refusal throws WEDO's answer
        private string Send(string path, LogisticsAccountLDO account, HttpContent content)
        {
            // A null account, name or key is sent as an empty value; name shop and key key give
            // ...channels?name=shop&key=key.
            var uri = Url + path + "?name=" + Uri.EscapeDataString(account?.Name ?? "") + "&key=" + Uri.EscapeDataString(account?.SecretKey ?? "");
            using (var client = new HttpClient())
            {
                // .Result blocks the calling thread until the request ends, and a failed request
                // surfaces wrapped in AggregateException.
                var response = content == null ? client.GetAsync(uri).Result : client.PostAsync(uri, content).Result;
                var body = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    // The exception message is the raw response body, so callers can show the
                    // server's own error text.
                    throw new InvalidOperationException(body);
                }
                return body;
            }
        }
    }

    public static class Helper
    {
        public static LogisticsAccountLDO Account { get; set; }

        //the lines of <company>.account in the program's folder, or null
        public static string[] ReadAccountInfo(LogisticsCompany company)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, company + ".account");
            return File.Exists(path) ? File.ReadAllLines(path) : null;
        }
    }
}
