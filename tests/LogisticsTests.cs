/*
 * xUnit tests that start the stub WEDO server on a local port, point the test URL variable at it,
 * and check channels, order creation and refusals through LogisticsApi. They also check the row's
 * empty-field message, account file reading, and how ThreadProxy hands back a result or an error.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using JSON.LogisticsDock;
using Xunit;

namespace JSON.GTA.Tests;

public class LogisticsTests
{
    static readonly LogisticsAccountLDO Account = new() { Name = "shop", SecretKey = "key" };
    /// <summary>
    /// A static initializer, so the listener starts once for all tests in the class.
    /// </summary>
    static readonly ILogisticsService Wedo = StartWedo();

    static ILogisticsService StartWedo()
    {
        WedoApi.Program.Start("http://127.0.0.1:5091/", "shop", "key", "W1=Express");
        // Must come before CreateLogisticsService, which reads the variable once into Url.
        Environment.SetEnvironmentVariable("WEDO_TEST_API_URL", "http://127.0.0.1:5091/");
        return LogisticsApi.CreateLogisticsService(LogisticsCompanyLDO.WEDO, true);
    }

    static LogisticsOrderLDO Order(string channelCode) => new() { OrderNo = "A1", Receiver = "张三", Address = "北京", ChannelCode = channelCode };

    [Fact]
    public void WedoAnswersChannelsButRefusesAWrongKey()
    {
        var channel = Assert.Single(Wedo.GetChannels(Account));
        Assert.Equal(("W1", "Express"), (channel.Code, channel.Name));
        Assert.Equal("账户或密钥错误", Assert.Throws<InvalidOperationException>(() => Wedo.GetChannels(new() { Name = "shop", SecretKey = "x" })).Message);
    }

    [Fact]
    public void WedoGivesEachOrderATrackingNoButRefusesAnUnknownChannel()
    {
        // Two identical orders must get different numbers; the server counts up, giving numbers
        // such as WD1 and WD2.
        Assert.NotEqual(Wedo.CreateOrder(Account, Order("W1")), Wedo.CreateOrder(Account, Order("W1")));
        // The exception message is the server's body, since Send throws the response text
        // unchanged.
        Assert.Equal("渠道不存在：W9", Assert.Throws<InvalidOperationException>(() => Wedo.CreateOrder(Account, Order("W9"))).Message);
    }

    [Fact]
    public void RowCopiesTheShopOrderAndNamesTheFirstEmptyField()
    {
        var row = new WedoLogisticsOrderLDO(Order2ToOrderLDO.OrderToOrderLDO(new LogisticsOrder2 { OrderNo = "A1", Receiver = "张三", Address = "北京", ShippingWay = "Express" }));
        Assert.Equal("Express", row.Order.ShippingWay);
        Assert.Equal("A1：渠道不能为空", row.Error);
        row.Order.ChannelCode = "W1";
        Assert.Equal("", row.Error);
        row.Order.Address = "";
        Assert.Equal("A1：地址不能为空", row.Error);
        // Address is still empty here, so this proves receiver is checked before address.
        row.Order.Receiver = null;
        Assert.Equal("A1：收件人不能为空", row.Error);
    }

    [Fact]
    public void ReadAccountInfoReadsTheStoredLinesOrNull()
    {
        var path = Path.Combine(AppContext.BaseDirectory, "WEDO.account");
        // File.Delete does nothing when the file is absent, so the null case holds on a first run
        // too.
        File.Delete(path);
        Assert.Null(Helper.ReadAccountInfo(LogisticsCompany.WEDO));
        File.WriteAllLines(path, new[] { "shop", "key" });
        Assert.Equal(new[] { "shop", "key" }, Helper.ReadAccountInfo(LogisticsCompany.WEDO));
    }

    [Fact]
    public async Task ThreadProxyHandsBackTheResultOrTheError()
    {
        var done = new TaskCompletionSource<ThreadProxyCallbackResult>();
        // done.SetResult serves as the callback, letting the test await whichever thread delivers
        // the result.
        ThreadProxy.Execute<int, int>(x => x * 2, 21, done.SetResult, "state");
        var result = await done.Task;
        Assert.Equal((42, "state", false), (result.Result, result.State, result.HasError));

        done = new TaskCompletionSource<ThreadProxyCallbackResult>();
        // x - x is zero, so the division throws and the exception arrives in Error instead of
        // escaping.
        ThreadProxy.Execute<int, int>(x => 1 / (x - x), 1, done.SetResult, null);
        Assert.IsType<DivideByZeroException>((await done.Task).Error);
    }
}
