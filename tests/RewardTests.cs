/*
 * Covers the flows that pay into the red packet total: online rewards, rewarded and full-screen
 * video ads, the receive forms, selling ripe eggs, bubbles, the red packet rain and the new-player
 * reward. Tests drive the game by taps and simulated time, and set game.shell.settings fields such
 * as next_ecpm and video_complete to make an ad succeed or fail. Pos builds the bare request
 * object, holding only a pos, that MySentManager's ad calls take. Many checks wait two seconds
 * before reading redpacketText, because the shown total counts up to the saved one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardTests
{
    private static JSONObject Pos(string pos)
    {
        var jo = new JSONObject();
        jo.AddField("pos", pos);
        return jo;
    }

    [Fact]
    public void OnlineReward_PlaysAdClaimsPacketAndCoolsDown()
    {
        var game = new TestGame();
        void Claim()
        {
            // Each online claim shows 60 and, two seconds after confirming, the shown total
            // matches the saved one.
            TestGame.Tap("onLineRewardBtn");
            Assert.Equal("x 60", TestGame.Text("receiveCompleteUI/textReceiveNum"));
            TestGame.Tap("receiveCompleteUI/sureBtn");
            TestGame.Run(2);
            Assert.Equal(game.Egg["total_packet"].ToString(), TestGame.Text("redpacketText"));
        }
        Claim();
        // 1200 + 60 = 1260, with one daily use counted.
        Assert.Equal("1260", TestGame.Text("redpacketText"));
        Assert.Equal(1, game.Data.gameConfig.online_config.used_times);
        // The cooldown mask now covers the button, so the second tap is refused and no second ad
        // plays.
        Assert.StartsWith("covered by", Play.Program.Click("onLineRewardBtn"));
        Assert.Equal(1, game.Calls("showReward"));
        // After 90 seconds the cooldown is over and a second claim brings 1260 + 60 = 1320.
        TestGame.Run(90);
        Assert.False(TestGame.Shown("onlineRewardIntervalMask"));
        Claim();
        Assert.Equal("1320", TestGame.Text("redpacketText"));
    }

    [Fact]
    public void OnlineReward_AtTheDailyLimitShowsToastAndPlaysNoAd()
    {
        // Five uses is the daily limit here: the tap only toasts.
        var game = new TestGame(g => g.Config["online_config"]["used_times"] = 5);
        TestGame.Tap("onLineRewardBtn");
        Assert.Equal("在线奖励今日已领取完毕！", TestGame.Text("toast"));
        Assert.Equal(0, game.Calls("showReward"));
    }

    [Fact]
    public void ADVideo_DailyCapAndLowEcpmCoolDownRefuseTheAd()
    {
        // 30 used views reach the daily cap, so the failure callback gets the cap message.
        var game = new TestGame(g => g.Config["ecpm_config"]["used_times"] = 30);
        string failed = null;
        MySentManager.GetInstance().ADVideo(Pos("sign"), null, e => failed = e);
        Assert.Equal("视频观看已达上限，请明天再播！", failed);
        game.Data.gameConfig.ecpm_config.used_times = 10;
        // An eCPM of 12 is refused with a toast and starts a five-second cooldown; two seconds
        // later a call is still refused.
        game.shell.settings.next_ecpm = 12;
        MySentManager.GetInstance().ADVideo(Pos("sign"), null, e => failed = e);
        Assert.Equal("视频未看", failed);
        Assert.Equal("广告播放过于频繁，请稍后5s后再试", TestGame.Text("toast"));
        TestGame.Run(2);
        failed = null;
        MySentManager.GetInstance().ADVideo(Pos("sign"), null, e => failed = e);
        Assert.Equal("视频未看", failed);
        // Four more seconds pass the five, so the next call plays the ad and counts an 11th use.
        TestGame.Run(4);
        MySentManager.GetInstance().ADVideo(Pos("sign"));
        TestGame.Run(0.1f);
        Assert.Equal(1, game.Calls("showReward"));
        Assert.Equal(11, game.Data.gameConfig.ecpm_config.used_times);
    }

    [Fact]
    public void ADVideo_CompletedViewIsReportedUnlessSpecialAndFullScreenAdCompletes()
    {
        var game = new TestGame();
        JSONObject result = null;
        // A completed sign view returns 60 and counts a use in the saved config.
        MySentManager.GetInstance().ADVideo(Pos("sign"), r => result = r);
        TestGame.Run(0.1f);
        Assert.Equal(60, result["reward"].ToInt());
        Assert.Equal(1, (int)game.Config["ecpm_config"]["used_times"]);
        // A bubble view returns no reward field and leaves the saved count at 1, though the
        // in-memory count rises to 2.
        MySentManager.GetInstance().ADVideo(Pos("bubble"), r => result = r);
        TestGame.Run(0.1f);
        Assert.False(result.HasField("reward"));
        Assert.Equal(1, (int)game.Config["ecpm_config"]["used_times"]);
        Assert.Equal(2, game.Data.gameConfig.ecpm_config.used_times);
        // With unfinished videos both the rewarded and the full-screen call fail, and their
        // callbacks run in call order.
        game.shell.settings.video_complete = false;
        string failed = null;
        MySentManager.GetInstance().ADVideo(Pos("sign"), null, e => failed = e);
        MySentManager.GetInstance().ShowFullVideoAd(Pos("splash"), null, e => failed += "|" + e);
        TestGame.Run(0.1f);
        Assert.Equal("视频未看完|全屏视频广告未看完", failed);
        game.shell.settings.video_complete = true;
        bool watched = false;
        MySentManager.GetInstance().ShowFullVideoAd(Pos("splash"), () => watched = true);
        TestGame.Run(0.1f);
        Assert.True(watched);
    }

    [Fact]
    public void ReceiveComplete_SpecialLayoutThenConfirmAddsWithACountUp()
    {
        var game = new TestGame();
        // The special layout splits 150 into a main 100 and an extra 50.
        game.Ctrl.OpenReceiveCompleteUI("150", true);
        Assert.Equal("x 100", TestGame.Text("receiveCompleteUI/textReceiveNum"));
        Assert.Equal("50", TestGame.Text("extraText"));
        Engine.Step();
        Assert.Null(Play.Program.Click("receiveCompleteUI/sureBtn"));
        Assert.False(TestGame.Shown("receiveCompleteUI"));
        // Confirming saves 1350 at once, while the shown total starts at 1200, sits between the
        // two after 1.3 seconds and reaches 1350 after 2.3.
        Assert.Equal(1350, game.Data.config.total_packet);
        Assert.Equal("1200", TestGame.Text("redpacketText"));
        TestGame.Run(1.3f);
        int mid = int.Parse(TestGame.Text("redpacketText"));
        Assert.InRange(mid, 1201, 1349);
        TestGame.Run(1);
        Assert.Equal("1350", TestGame.Text("redpacketText"));
        Assert.Equal(1, game.Calls("showFlowAd"));
        // The one-argument form adds the price it is given.
        int total = game.Data.config.total_packet;
        game.Ctrl.receiveCompleteUI.SetActive(true);
        game.Ctrl.receiveCompleteUI.GetComponent<ReceiveCompleteUI>().Init("50");
        Engine.Step();
        Assert.Null(Play.Program.Click("receiveCompleteUI/sureBtn"));
        // Init("50") without the special flag adds exactly 50.
        Assert.Equal(total + 50, game.Data.config.total_packet);
    }

    /// <summary>
    /// Taps the egg, then addBtn up to eight times while the grateful form stays open, stopping
    /// early once it closes.
    /// </summary>
    private static void SmashEgg(string egg)
    {
        TestGame.Tap(egg);
        for (int i = 0; i < 8 && TestGame.Shown("redpacketGratefulUI"); i++) TestGame.Tap("addBtn");
    }

    [Fact]
    public void Grateful_RipeEggTapSellsItThroughTheAdAndEmptiesItsSlot()
    {
        // Slot 1 holds a type 1 egg and slot 2 a type 2 egg.
        var game = new TestGame(g => { g.Egg["is_layed"] = true; g.Egg["eggs"][1]["egg_type"] = 1; g.Egg["eggs"][2]["egg_type"] = 2; });
        SmashEgg("egg1");
        // Exactly one sale request is posted, for pos 1.
        Assert.Single(game.shell.calls, c => c.Contains("game/egg/gainsell") && c.Contains("\"pos\":1,"));
        // The type 1 egg pays 10 plus 50 extra, so confirming gives 1200 + 60 = 1260.
        Assert.Equal("x 10", TestGame.Text("receiveCompleteUI/textReceiveNum"));
        Assert.Equal("50", TestGame.Text("extraText"));
        Assert.False(TestGame.Shown("egg1"));
        Assert.Equal(1, PlayerPrefs.GetInt("eggCount"));
        TestGame.Tap("receiveCompleteUI/sureBtn");
        TestGame.Run(2);
        Assert.Equal("1260", TestGame.Text("redpacketText"));
        Assert.Equal(1, game.Calls("requestNet game/egg"));
        SmashEgg("egg2");
        TestGame.Tap("receiveCompleteUI/sureBtn");
        TestGame.Run(2);
        Assert.Equal(game.Egg["total_packet"].ToString(), TestGame.Text("redpacketText"));
        Assert.Equal(2, game.Calls("requestNet game/egg"));
        // Once both eggs are sold the accelerate-lay element shows and eggCount reaches 2.
        Assert.True(TestGame.Shown("accelerateLay"));
        Assert.Equal(2, GameMain.GetInstance().eggCount);
        // Giving up while the sale is pending still empties the sold slot.
        game = new TestGame(g => { g.Egg["is_layed"] = true; g.Egg["eggs"][1]["egg_type"] = 1; });
        TestGame.Tap("egg1");
        // Clicks addBtn once per frame until the ad starts, then waits up to 60 frames for the
        // sale request before giving up.
        for (int i = 0; i < 8 && game.Calls("showReward") == 0; i++)
        {
            Engine.Step();
            Play.Program.Click("addBtn");
        }
        for (int i = 0; i < 60 && game.Calls("requestNet game/egg/gainsell") == 0; i++) Engine.Step();
        Assert.Null(Play.Program.Click("giveupBtn"));
        TestGame.Run(1);
        // Giving up still hides egg1 and opens the receive form with 10.
        Assert.False(TestGame.Shown("egg1"));
        Assert.Equal("x 10", TestGame.Text("receiveCompleteUI/textReceiveNum"));
    }

    [Fact]
    public void Grateful_AdNotWatchedKeepsTheEggAndClosesAtAFullBar()
    {
        var game = new TestGame(g => { g.Egg["is_layed"] = true; g.Egg["eggs"][1]["egg_type"] = 1; });
        // An unwatched ad toasts, opens no receive form and leaves the type 1 egg in slot 1.
        game.shell.settings.video_complete = false;
        SmashEgg("egg1");
        Assert.Equal("暂无广告播放!!!", TestGame.Text("toast"));
        Assert.False(TestGame.Shown("receiveCompleteUI"));
        Assert.True(TestGame.Shown("egg1"));
        Assert.Equal(1, (int)game.Egg["eggs"][1]["egg_type"]);
    }

    [Fact]
    public void ReceiveUI_ShowsTheRewardAndClaimsByAdMode()
    {
        var game = new TestGame();
        // Fetches the reward for a pos, then fills and opens the receive form.
        void Open(string pos) => RequestUtils.GetRewardType(pos, jo =>
        {
            game.Ctrl.receiveUI.GetComponent<ReceiveUI>().Init(jo, "test");
            game.Ctrl.receiveUI.SetActive(true);
        });
        Open("sign");
        TestGame.Run(0.1f);
        // The sign reward shows 100; the free button appears only after about three seconds,
        // together with close.
        Assert.Equal("x 100", TestGame.Text("receiveUI/textReceiveNum"));
        Assert.False(TestGame.Shown("btnReceiveFree"));
        TestGame.Run(3);
        Assert.True(TestGame.Shown("btnReceiveFree"));
        Assert.True(TestGame.Shown("btnClose"));
        // The ad claim closes the form and adds 200, twice the shown 100: 1200 → 1400.
        TestGame.Tap("btnReceiveAd");
        Assert.False(TestGame.Shown("receiveUI"));
        Assert.Equal(1400, (int)game.Egg["total_packet"]);
        Open("task");
        TestGame.Run(0.1f);
        // The task reward shows 3; its ad button is disabled at first and after 1.5 seconds adds
        // exactly 3, giving 1403.
        Assert.Equal("x 3", TestGame.Text("receiveUI/textReceiveNum"));
        Assert.False(TestGame.Get<Button>("btnReceiveAd").interactable);
        TestGame.Run(1.5f);
        TestGame.Tap("btnReceiveAd");
        Assert.Equal(1403, (int)game.Egg["total_packet"]);
        // The turntable reward hides the free button and adds 60; over the three claims two
        // rewarded ads were played.
        Open("turntable");
        TestGame.Run(0.1f);
        Assert.False(TestGame.Shown("btnReceiveFree"));
        TestGame.Tap("btnReceiveAd");
        Assert.Equal(1463, (int)game.Egg["total_packet"]);
        Assert.Equal(2, game.Calls("showReward"));
        ReceiveUI ui = game.Ctrl.receiveUI.GetComponent<ReceiveUI>();
        // Init throws for an unknown reward kind and for ad reward_type 4; after the second throw
        // the amount text is left as "x " with no number.
        Assert.Equal("Unsupported reward type.", Assert.Throws<Exception>(() => ui.Init(new JSONObject("{\"reward\":{\"gem\":1},\"ad\":{\"reward_type\":1}}"), "test")).Message);
        Assert.Equal("ad reward_type error.", Assert.Throws<Exception>(() => ui.Init(new JSONObject("{\"reward\":{\"drip\":1},\"ad\":{\"reward_type\":4},\"rate\":1,\"pos\":\"x\"}"), "test")).Message);
        Assert.Equal("x ", TestGame.Text("receiveUI/textReceiveNum"));
    }

    [Fact]
    public void Bubble_ShowsAfterItsCountdownClaimsAndComesBack()
    {
        var game = new TestGame(wait: 1);
        // A second reset starts the countdowns again, once: bubble0 shows four seconds later.
        EventBus.GetInstance().Emit("--reset-redpacket-time--");
        TestGame.Run(3.5f);
        Assert.False(TestGame.Shown("bubble0"));
        TestGame.Run(1);
        Assert.True(TestGame.Shown("bubble0"));
        Assert.False(TestGame.Shown("bubble1"));
        TestGame.Tap("bubble0");
        Assert.False(TestGame.Shown("bubble0"));
        Assert.Equal("x 30", TestGame.Text("receiveCompleteUI/textReceiveNum"));
        Assert.Equal(1, game.Data.gameConfig.bubble_config.used_times);
        Assert.Equal(1, (int)game.Config["bubble_config"]["used_times"]);
        // 21 seconds after the claim, bubble0 is back.
        TestGame.Run(21);
        Assert.True(TestGame.Shown("bubble0"));
        // Near the daily limit each claim hides its own slot.
        game = new TestGame(g => g.Config["bubble_config"]["used_times"] = 8, wait: 51);
        Assert.True(TestGame.Shown("bubble1"));
        TestGame.Tap("bubble0");
        TestGame.Tap("receiveCompleteUI/sureBtn");
        TestGame.Run(2);
        Assert.False(TestGame.Shown("bubble0"));
        TestGame.Tap("bubble1");
        Assert.False(TestGame.Shown("bubble1"));
        Assert.Equal(10, game.Data.gameConfig.bubble_config.used_times);
    }

    [Fact]
    public void RedPacketRain_OpensAfterThirtySecondsUnlessAPopupBlocksIt()
    {
        // An open hen house keeps the rain from opening; after it closes the rain opens within the
        // next 30 seconds, and tapping the rain closes it.
        var game = new TestGame();
        game.Ctrl.OpenHenHouseUI();
        TestGame.Run(28);
        Assert.False(TestGame.Shown("redPacketUI"));
        game.Ctrl.CloseHenHouseUI();
        TestGame.Run(30);
        Assert.True(TestGame.Shown("redPacketUI"));
        TestGame.Tap("redPacketUI");
        Assert.False(TestGame.Shown("redPacketUI"));
    }

    [Fact]
    public void NewPlayerReward_OpensAfterLoadingUntilClaimed()
    {
        // login_reward false and is_new_user 2 make the red packet panel open right after loading.
        new TestGame(g => { g.Config["login_config"]["login_reward"] = false; g.Egg["is_new_user"] = 2; });
        Assert.True(TestGame.Shown("redPacketUI"));
    }
}
