/*
 * Exercises manual accelerating, the receive button's trigger taps and the accelerate tip form.
 * Each test builds a TestGame, sometimes editing its config or egg JSON in a setup callback before
 * startup. It then drives taps and simulated time and checks texts, visibility, component values
 * and the saved egg data. The static TestGame calls act on the game built last, so a test can
 * build several games in turn. Popup pins the finger-tap popup to one state and seeds the stored
 * trigger tap, and TapReceive builds on it for the receive button cases.
 */
using System.Text.Json.Nodes;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccelerateTests
{
    [Fact]
    public void ManualAccelerate_FullBarCutsGrowTimePostsItAndMovesTheEnergySlider()
    {
        // Popup state 1 with the trigger seeded at tap 3, so this game opens the tip form on the
        // third accelerate tap.
        var game = new TestGame(g => Popup(g, 1));
        TestGame.Tap("accelerateBtn", 7);
        // Seven taps fill 7/8 of the bar, so eight taps make it full.
        Assert.Equal(7 / 8f, TestGame.Get<Scrollbar>("manualaccelerateslider").size);
        Assert.True(TestGame.Shown("accelerateTipsUI"));
        // Compared to three decimals; the slider only reaches 0.9 after the three seconds run
        // below, so the energy change is not applied at once.
        Assert.Equal(0.8f, TestGame.Get<Slider>("energySlider").value, 3);
        TestGame.Tap("accelerateBtn");
        Assert.Equal(0f, TestGame.Get<Scrollbar>("manualaccelerateslider").size);
        // The full bar leaves 60 seconds to grow, and 90% matches a 600-second total, as (600 −
        // 60) / 600 = 0.9.
        Assert.Equal(60, (int)game.Egg["egg_now_grow_time"]);
        Assert.Equal("90%", TestGame.Text("layProgressText"));
        TestGame.Run(3);
        Assert.Equal(0.9f, TestGame.Get<Slider>("energySlider").value, 3);
    }

    [Fact]
    public void ManualAccelerate_CoolDownStateShowsTheMaskInsteadOfCutting()
    {
        // State 2 on the first accelerate reward starts the game in cooldown; a 600-second grow
        // time lets the end of the test show that nothing was cut.
        var game = new TestGame(g => { g.Config["accelerate_rewards"][0]["acc_tips_state"] = 2; g.Egg["egg_now_grow_time"] = 600; });
        Assert.True(TestGame.Shown("accelerateIntervalMask"));
        // Program.Click returns null on success and a refusal text otherwise; here the visible
        // mask covers the button.
        Assert.StartsWith("covered by", Program.Click("accelerateBtn"));
        Assert.Equal(0, AccelerateManager.GetInstance().manual_add_energy_value);
        // A refresh during the cooldown restarts it at 60 seconds and keeps one countdown.
        TestGame.Run(30);
        GameMain.GetInstance().RefreshAllUI();
        // 75 seconds have passed since startup but only 45 since the refresh, so the mask must
        // still show.
        TestGame.Run(45);
        Assert.True(TestGame.Shown("accelerateIntervalMask"));
        // Now 65 seconds past the refresh, beyond the restarted 60, so the mask is gone.
        TestGame.Run(20);
        Assert.False(TestGame.Shown("accelerateIntervalMask"));
        // A full bar of eight taps in this state brings the cooldown back rather than cutting
        // time, so the grow time stays 600 in both the JSON and the loaded config.
        TestGame.Tap("accelerateBtn", 8);
        Assert.True(TestGame.Shown("accelerateIntervalMask"));
        Assert.Equal(600, (int)game.Egg["egg_now_grow_time"]);
        Assert.Equal(600f, game.Data.config.egg_now_grow_time);
    }

    [Fact]
    public void ManualAccelerate_RefusedWhileLaidEggsWait()
    {
        // A laid egg of type 1 in slot 0 refuses the accelerate tap with a toast; egg1, whose type
        // was not set, stays hidden.
        new TestGame(g => { g.Egg["is_layed"] = true; g.Egg["eggs"][0]["egg_type"] = 1; });
        TestGame.Tap("accelerateBtn");
        Assert.Equal("清理完所有格子才能下蛋!!!", TestGame.Text("toast"));
        Assert.True(TestGame.Shown("egg0"));
        Assert.False(TestGame.Shown("egg1"));
    }

    /// <summary>The finger-tap popup state, and a returning player's trigger tap (3; state 2 makes it 8).</summary>
    private static void Popup(TestGame game, int state)
    {
        // A single popup entry at probability 100 means every trigger tap picks this state.
        game.Config["finger_tap"][0]["popups"] = new JsonArray(new JsonObject { ["acc_tips_state"] = state, ["probability"] = 100 });
        PlayerPrefs.SetInt("manual_random_value", 3);
    }

    private static TestGame TapReceive(int state)
    {
        // Eight receive taps, then two seconds so any payout, ad or count-up can finish before the
        // caller checks.
        var game = new TestGame(g => Popup(g, state));
        TestGame.Tap("receiveBtn", 8);
        TestGame.Run(2);
        return game;
    }

    [Fact]
    public void ReceiveButton_TriggerTapActsByPopupStateAndFullBarPays()
    {
        // In state 2 the full bar pays 20, taking the total from 1200 to 1220 and counting one
        // accelerate use.
        var paid = TapReceive(2);
        Assert.Equal("1220", TestGame.Text("redpacketText"));
        Assert.Equal(1220, (int)paid.Egg["total_packet"]);
        Assert.Equal(1, (int)paid.Egg["egg_accelerate_used_times"]);
        // After a manual accelerate reward of 30, the trigger tap's form still pays its own 20.
        var tips = new TestGame(g => Popup(g, 1));
        // Three taps reach the seeded trigger; sureGetBtn claims the 30, making 1230.
        TestGame.Tap("accelerateBtn", 3);
        TestGame.Tap("sureGetBtn");
        TestGame.Run(3);
        // Seven receive taps pass the trigger again and reopen the tip form, this time showing 20.
        TestGame.Tap("receiveBtn", 7);
        Assert.True(TestGame.Shown("accelerateTipsUI"));
        Assert.Equal("20", TestGame.Text("tipsTypeValueText"));
        Assert.Equal("1230", TestGame.Text("redpacketText"));
        TestGame.Tap("sureGetBtn");
        TestGame.Run(2);
        // The posted accelerate request carries accelerate_times 0 and red_packet "20", and the
        // total ends at 1230 + 20 = 1250.
        Assert.Contains(tips.shell.calls, c => c.StartsWith("[android] requestNet game/egg/accelerate ") && c.EndsWith("\"accelerate_times\":0,\"red_packet\":\"20\"}"));
        Assert.Equal("1250", TestGame.Text("redpacketText"));
        // In state 3 the trigger tap shows an interstitial ad instead of the tip form.
        var ad = TapReceive(3);
        Assert.Equal(1, ad.Calls("showInsterAd"));
        Assert.False(TestGame.Shown("accelerateTipsUI"));
        // An empty finger_tap list hides the receive button entirely.
        new TestGame(g => g.Config["finger_tap"] = new JsonArray());
        Assert.False(TestGame.Shown("receiveBtn"));
    }

    [Fact]
    public void AccelerateTips_SureClosesTheTipFormAndSureGetPaysOrDoublesProgress()
    {
        // The doubled progress carries no packet.
        var game = new TestGame(g => { Popup(g, 1); g.Config["accelerate_rewards"][1]["rewards"] = 0; });
        // With accelerate_rewards[3] only the plain sure button shows, and it just closes the
        // form.
        game.Ctrl.OpenAccelerateTipsUI(game.Data.gameConfig.accelerate_rewards[3]);
        Assert.False(TestGame.Shown("sureGetBtn"));
        TestGame.Tap("tipObj/sureBtn");
        Assert.False(TestGame.Shown("accelerateTipsUI"));
        // With the finger-tap entry only sureGetBtn shows, and it pays 20 into the total after two
        // seconds.
        game.Ctrl.OpenAccelerateTipsUI(game.Data.gameConfig.finger_tap[0]);
        Assert.False(TestGame.Shown("tipObj/sureBtn"));
        TestGame.Tap("sureGetBtn");
        TestGame.Run(2);
        Assert.False(TestGame.Shown("accelerateTipsUI"));
        Assert.Equal("1220", TestGame.Text("redpacketText"));
        Assert.Equal(1220, (int)game.Egg["total_packet"]);
        // Entry 1 had its rewards set to 0 in setup, so the form offers double progress; half a
        // second after claiming, the egg is laid and egg0 shows.
        game.Ctrl.OpenAccelerateTipsUI(game.Data.gameConfig.accelerate_rewards[1]);
        Assert.Equal("两倍进度", TestGame.Text("tipsTypeValueText"));
        TestGame.Tap("sureGetBtn");
        TestGame.Run(0.5f);
        Assert.Equal(1220, (int)game.Egg["total_packet"]);
        Assert.True((bool)game.Egg["is_layed"]);
        Assert.True(TestGame.Shown("egg0"));
    }

    [Fact]
    public void AccelerateManager_PicksPastTheConfigListsAndResumesTheCoolDown()
    {
        // With 10 used accelerates and batch 5 the current rewards come from entries 2 and 3,
        // beyond the first entries; 570 seconds left resumes a full 60-second cooldown, no popup
        // reward is pending, and without Popup's seed the trigger tap is 8.
        var game = new TestGame(g =>
        {
            g.Egg["egg_accelerate_used_times"] = 10;
            g.Egg["accelerate_batch"] = 5;
            g.Egg["egg_now_grow_time"] = 570;
        });
        AccelerateManager manager = AccelerateManager.GetInstance();
        Assert.Contains(manager.CurEggAccelerateRewards, game.Data.gameConfig.accelerate_rewards.GetRange(2, 2));
        Assert.Equal(15, manager.manual_add_energy_total_value);
        Assert.Equal(60, manager.manual_add_energy_interval_now_time);
        Assert.Null(manager.CurPopupReward);
        Assert.Equal(8, manager.manual_random_value);
    }

    [Fact]
    public void LayProgress_RoundsTheShareGrownAndCapsAtDone()
    {
        // Progress is the share already grown: 1 − 30/120 = 75%, and a negative remainder shows
        // 100% rather than more.
        var game = new TestGame();
        game.Data.config.egg_now_grow_time = 30;
        game.Data.config.egg_grow_time = 120;
        GameMain.GetInstance().RefreshLayProgress();
        Assert.Equal("75%", TestGame.Text("layProgressText"));
        game.Data.config.egg_now_grow_time = -5;
        GameMain.GetInstance().RefreshLayProgress();
        Assert.Equal("100%", TestGame.Text("layProgressText"));
    }

    [Fact]
    public void ClickInterval_RefusesASecondTapUntilTheIntervalPasses()
    {
        // A second immediate click is refused, while one 0.15 seconds later goes through, and only
        // the two accepted clicks add energy.
        new TestGame();
        Assert.Null(Program.Click("accelerateBtn"));
        Assert.StartsWith("not interactable", Program.Click("accelerateBtn"));
        TestGame.Run(0.15f);
        Assert.Null(Program.Click("accelerateBtn"));
        Assert.Equal(2, AccelerateManager.GetInstance().manual_add_energy_value);
    }
}
