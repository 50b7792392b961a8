/*
 * Tests the live-ops client against a local HTTP server. The constructor starts a fresh server on
 * a free loopback port and points the static HTTP module at it, and Dispose stops it, so each test
 * gets its own server. The tests drive the SDK and manager singletons and check either the data
 * they keep or the requests the server recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Valdedor.AntiAddiction;
using Valdedor.LiveOps;
using Valdedor.LiveOps.Entity;
using Valdedor.LiveOps.Module.Network.HttpLib;
using Xunit;

public class LiveOpsTests : IDisposable
{
    private const string EventProduct = "com.steppy.gift.spring";
    private readonly LiveOpsServer server;

    public LiveOpsTests()
    {
        // Binding to port 0 lets the OS choose a free loopback port. The probe is stopped again so
        // the server can bind that same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new LiveOpsServer(port);
        server.Start();
        // This URL is static, so it is reset for every test and must be set before any request
        // goes out.
        NetworkModuleHttp.ServerUrl = server.Url;
        LiveOpsDelegateManager.Instance.Init();
    }

    public void Dispose()
    {
        // xUnit disposes each test instance after its test, so no server outlives its test.
        server.Stop();
    }

    private string[] Sent(string action, string key)
    {
        // Returns one field from each recorded request with the given action, in arrival order.
        // Each value is taken as JSON text with its quotes trimmed, so strings and numbers compare
        // as plain text.
        return server.Received.Where(r => (string)r["action"] == action).Select(r => r[key].ToJsonString().Trim('"')).ToArray();
    }

    [Fact]
    public void PullActiveEvent_SuccessKeepsData_FailAndServerDownKeepOldData()
    {
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        // The delegate hooks write to the console, so the output is captured here and read after
        // the try. The finally restores stdout even when an assertion fails.
        Console.SetOut(log);
        try
        {
            LiveOpsManager.Instance.PullLiveOpsData();
            Assert.Equal("spring_2026", LiveOpsManager.Instance.normalController.GetEventId(EventProduct));

            // With the event entry cleared, the second pull fails while the server still answers.
            // The third pull fails because the server is down. Neither failure overwrites the
            // event id from the first pull.
            server.Events["getActiveEvent"] = null;
            LiveOpsManager.Instance.PullLiveOpsData();
            server.Stop();
            LiveOpsManager.Instance.PullLiveOpsData();
            Assert.Equal("spring_2026", LiveOpsManager.Instance.normalController.GetEventId(EventProduct));
        }
        finally
        {
            Console.SetOut(stdout);
        }
        string[] hooks = log.ToString().Split('\n').Where(l => l.StartsWith("LiveOpsDelegateControllerBase -> On"))
            .Select(l => l.Trim().Substring("LiveOpsDelegateControllerBase -> ".Length)).ToArray();
        // Each pull logs OnWaiting followed by its outcome, which gives six hooks for three pulls.
        Assert.Equal(new[] { "OnWaiting", "OnSuccess", "OnWaiting", "OnFail", "OnWaiting", "OnFail" }, hooks);
    }

    [Fact]
    public void PermanentAndVipRequests()
    {
        List<(LiveOpsConstants.Event status, LiveOpsData data)> results = new List<(LiveOpsConstants.Event, LiveOpsData)>();
        LiveOpsSDK.Instance.SetPermanentDelegate((status, data) => results.Add((status, data)));
        LiveOpsSDK.Instance.RequesPermanentEventData();
        // The statuses are checked as soon as the request returns, so the delegate has already
        // been called twice by then.
        Assert.Equal(LiveOpsConstants.Event.Waiting, results[0].status);
        Assert.Equal(LiveOpsConstants.Event.Successed, results[1].status);
        Assert.Equal("permanent_1", results[1].data.EventId);
        Assert.Equal(1000, results[1].data.LiveOpsPackageDataList[0].RewardDataList[0].RewardCount);

        LiveOpsSDK.Instance.RequestVipEventData(12.345f);
        LiveOpsSDK.Instance.RequestVipEventData(12.01f, true);
        // 12.345 is sent with two decimals. With the flag set, 12.01 is sent as 13.
        Assert.Equal(new[] { "12.34", "13" }, Sent("getVipEvent", "totalMoney"));
    }

    [Fact]
    public void ClickAndBuyReportedOnlyForEventProducts()
    {
        LiveOpsManager.Instance.PullLiveOpsData();
        LiveOpsManager.Instance.IAPClick(EventProduct);
        LiveOpsManager.Instance.IAPBuy(EventProduct);
        // A product with no active event sends neither a click nor a buy report. Each action is
        // therefore recorded only once.
        LiveOpsManager.Instance.IAPClick("com.steppy.other");
        LiveOpsManager.Instance.IAPBuy("com.steppy.other");

        foreach (string action in new[] { "clickEvent", "buyEvent" })
        {
            Assert.Equal(new[] { "spring_2026" }, Sent(action, "eventId"));
            Assert.Equal(new[] { EventProduct }, Sent(action, "iapId"));
            Assert.Equal(new[] { "1" }, Sent(action, "requestId"));
        }
    }

    [Fact]
    public void RewardData()
    {
        LiveOpsRewardData reward = LiveOpsRewardData.Create(new Dictionary<string, object>
        {
            { "item_key", "coins" }, { "item_type", "coin" }, { "item_count", "x50" },
        });
        // The "x" prefix of the count is dropped, so "x50" becomes 50f.
        Assert.Equal(("coins", "coin", 50f), (reward.RewardKey, reward.RewardTypeStr, reward.RewardCount));
        Assert.Null(LiveOpsRewardData.Create(null));
    }

    [Fact]
    public void DynamicSpriteNeedsMatchingMd5()
    {
        Image image = new GameObject("picture").AddComponent<Image>();
        string url = server.Url + "picture.png";
        LiveOpsManager.Instance.LoadDynamicSprite(image, url, "00000000000000000000000000000000");
        Assert.Null(image.sprite);
        LiveOpsManager.Instance.LoadDynamicSprite(image, url, server.PictureMd5);
        Assert.NotNull(image.sprite);
    }

    [Fact]
    public void AntiAddictionNotices()
    {
        Yodo1U3dImpubicProtectConfig config = new Yodo1U3dImpubicProtectConfig();
        config.playtime.Playtime = 5400;
        config.playhours.TimeStart = 8;
        config.playhours.TimeEnd = 22;
        config.payment.AmountMaxPer = 50;
        config.payment.AmountMaxTotal = 200;

        // The 5400 play-time limit appears as 1.50, which is 5400 / 3600 with two decimals. The
        // curfew notice carries TimeEnd.
        Assert.Contains("1.50", AntiAddictionData.Create(AntiAddctionConstants.REACH_GAME_TIME, "m", "1", config).describe);
        Assert.Contains("22", AntiAddictionData.Create(AntiAddctionConstants.BAN_GAME_TIME, "m", "1", config).describe);
        Assert.Equal(Strings.antiIndulged_Buy_2.Translation, AntiAddictionData.Create(AntiAddctionConstants.BAN_PAY, "m", "1", config).describe);
        Assert.Contains("200", AntiAddictionData.Create(AntiAddctionConstants.MORE_SINGLE_LIMIT, "m", "1", config).describe);
        Assert.Contains("200", AntiAddictionData.Create(AntiAddctionConstants.MORE_ACCUMULATIVE_LIMIT, "m", "1", config).describe);
        // An unknown notice code gives null, and so does a missing config.
        Assert.Null(AntiAddictionData.Create(1234, "m", "1", config));
        Assert.Null(AntiAddictionData.Create(AntiAddctionConstants.BAN_PAY, "m", "1", null));
    }
}
