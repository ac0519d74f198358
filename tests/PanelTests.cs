/*
 * Opens the side panels from the main screen and checks what each one loads and how it closes. It
 * also covers menu navigation, the home page's typewriter text and the once-a-day event flags.
 * Each test builds a fresh TestGame and drives it through taps, simulated time and the managers'
 * GetInstance singletons. Clearing TDManager.instance makes the next GetInstance build a new
 * manager from PlayerPrefs, which is how the daily reset is checked.
 */
using UnityEngine;
using Xunit;

public class PanelTests
{
    [Fact]
    public void HenHouse_ListsTenHousesAndReusesTheRowsWhenReopened()
    {
        new TestGame();
        TestGame.Tap("henHouseBtn");
        Transform rows = TestGame.Find("henHouseUI/parent").transform;
        Assert.Equal(10, rows.childCount);
        Assert.Equal("1级鸡舍", rows.GetChild(0).GetComponent<HenHouseItem>().henHouseLevelText.text);
        TestGame.Tap("henHouseUI/closeBtn");
        Assert.False(TestGame.Shown("henHouseUI"));
        // Reopening leaves ten rows rather than adding ten more, and the last row is active again.
        TestGame.Tap("henHouseBtn");
        Assert.Equal(10, rows.childCount);
        Assert.True(rows.GetChild(9).gameObject.activeInHierarchy);
    }

    [Fact]
    public void PiggyBank_OpensBlankWithItsRecordAndClose()
    {
        new TestGame();
        TestGame.Tap("piggyBankBtn");
        Assert.True(TestGame.Shown("piggyBankUI"));
        // The remaining-amount text is still empty when the panel opens.
        Assert.Equal("", TestGame.Text("surplusText"));
        TestGame.Tap("recordBtn");
        Assert.True(TestGame.Shown("withdrawalsRecordUI"));
        TestGame.Tap("piggyBankUI/closeBtn");
        Assert.False(TestGame.Shown("piggyBankUI"));
    }

    [Fact]
    public void StealEggs_LoadsFriendsThenOpensTheirList()
    {
        new TestGame();
        TestGame.Tap("stealEggBtn");
        Assert.True(TestGame.Shown("friendUI"));
        // Loading fills the manager's friend list with two entries before the list panel is shown.
        Assert.Equal("小红", FriendManager.GetInstance().friends[0]["nickname"].str);
        Assert.Equal(2, FriendManager.GetInstance().friends.Count);
    }

    [Fact]
    public void ClockIn_LoadsCarveInfoAndTodaysReward()
    {
        new TestGame();
        TestGame.Tap("clockInBtn");
        Assert.True(TestGame.Shown("clockInUI"));
        Assert.Equal(30, ClockInManager.GetInstance().todayReward);
    }

    [Fact]
    public void HighReward_RefreshesThePacketTotalWhenTheHostPageCloses()
    {
        var game = new TestGame();
        // Total set after startup; the shown total only changes once the host page closes and its
        // callback refreshes it.
        game.Egg["total_packet"] = 1500;
        TestGame.Tap("highRewardBtn");
        Assert.Equal("1500", TestGame.Text("redpacketText"));
        Assert.Equal(1, game.Calls("cbdCallBack"));
    }

    [Fact]
    public void Navigation_SwitchesMenusAndGuidesTheRichPlayerToCashOut()
    {
        var game = new TestGame(g => g.Egg["total_packet"] = 3000);
        Assert.False(TestGame.Shown("protectionGuidelinesUI"));
        // With total_packet 3000 the protection guide stays shut and the guide hand sits under the
        // withdraw button.
        Assert.Same(game.Main.withdrawBtn.transform, TestGame.Find("guideHand").transform.parent);
        TestGame.Tap("taskBtn");
        Assert.True(TestGame.Shown("taskUI"));
        // currentMenuStatus is 1 on the task menu and 0 after returning home.
        Assert.Equal(1, game.Ctrl.currentMenuStatus);
        TestGame.Tap("cashOutBtn");
        Assert.True(TestGame.Shown("withdrawUI"));
        Assert.False(TestGame.Shown("taskUI"));
        // Once the withdraw panel opens, the hand moves under its cash button.
        Assert.Same(GameMain.GetInstance().btnCash.transform, TestGame.Find("guideHand").transform.parent);
        TestGame.Tap("homePageBtn");
        Assert.Equal(0, game.Ctrl.currentMenuStatus);
        Assert.False(TestGame.Shown("withdrawUI"));
        TestGame.Tap("signInBtn");
        Assert.True(TestGame.Shown("signInUI"));
        // Tapping the sign-in panel itself closes it.
        TestGame.Tap("signInUI");
        Assert.False(TestGame.Shown("signInUI"));
        TestGame.Tap("turnTableBtn");
        Assert.True(TestGame.Shown("luckyTurntableUI"));
    }

    [Fact]
    public void HomePage_TypesItsTextOneCharacterAtATime()
    {
        new TestGame();
        TestGame.Tap("homePageBtn");
        // One character shows at once and three after 0.2 seconds, about one every 0.1 seconds;
        // the later text keeps the earlier prefix.
        Assert.Equal(1, TestGame.Text("homeUI").Length);
        TestGame.Run(0.2f);
        string part = TestGame.Text("homeUI");
        Assert.Equal(3, part.Length);
        TestGame.Run(5);
        Assert.StartsWith(part, TestGame.Text("homeUI"));
        Assert.True(TestGame.Text("homeUI").Length > 10);
    }

    [Fact]
    public void DailyFlags_LoggedOnceADayAndResetOnANewDay()
    {
        var game = new TestGame();
        TestGame.Tap("highRewardBtn");
        TestGame.Tap("highRewardBtn");
        // The second tap on the same day logs nothing more.
        Assert.Single(game.shell.calls, "[android] reportAppLog parttake_highReward ");
        // The rebuilt manager reloads the flag from PlayerPrefs, so it is still 1.
        TDManager.instance = null;
        Assert.Equal(1, TDManager.GetInstance().isParttakeHighReward);
        // A stored date in the past counts as a new day: the rebuilt manager clears the flag in
        // memory and in PlayerPrefs and stores a new date.
        PlayerPrefs.SetString("yesterDay", "2000:01:01");
        TDManager.instance = null;
        Assert.Equal(0, TDManager.GetInstance().isParttakeHighReward);
        Assert.Equal(0, PlayerPrefs.GetInt("isParttakeHighReward"));
        Assert.NotEqual("2000:01:01", PlayerPrefs.GetString("yesterDay"));
    }
}
