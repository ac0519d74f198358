/*
 * Checks start-up and the first screens through a TestGame, reading the result with Program.Show,
 * TestGame.Shown, Text and Find. Constructor arguments pick the scenario. Agreed false leaves the
 * protection guidelines not yet accepted. A setup delegate can change server data, shell settings
 * or PlayerPrefs before the game starts. Taps and simulated time then drive the UI, and the
 * asserts check text, visibility and the stored consent flag.
 */
using System;
using System.Linq;
using Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void Start_LoadsUserConfigAndEggsThenClosesLoading()
    {
        // Without earlier consent the loading screen still closes, but the guidelines dialog stays
        // open over the game.
        new TestGame(agreed: false);
        string screen = Program.Show();
        Assert.Contains("redpacketText: 1200", screen);
        Assert.Contains("layProgressText: 80%", screen);
        Assert.False(TestGame.Shown("loadingUI"));
        Assert.True(TestGame.Shown("protectionGuidelinesUI"));
        Transform chicks = TestGame.Find("chickParent").transform;
        // Counts the active children of chickParent; the default user data shows five chicks.
        Assert.Equal(5, Enumerable.Range(0, chicks.childCount).Count(i => chicks.GetChild(i).gameObject.activeSelf));
    }

    [Fact]
    public void NewPlayer_GuideLeadsFromAccelerateToLaidEggsAndTheRedPacket()
    {
        // Setting tutorial_done to false in the server data starts the novice guide.
        var game = new TestGame(g => g.Server["tutorial_done"] = false);
        Assert.True(TestGame.Shown("accelerateVideoGuideBtn"));
        Assert.True(TestGame.Shown("accGuideBtn"));
        Assert.Equal("0", TestGame.Text("redpacketText"));
        // Sixteen taps plus two seconds lay an egg with the default data. The guide then moves
        // from the accelerate hint to the red-packet confirm button.
        TestGame.Tap("accelerateBtn", 16);
        TestGame.Run(2);
        Assert.True(TestGame.Shown("egg0"));
        Assert.False(TestGame.Shown("accelerateVideoGuideBtn"));
        Assert.True(TestGame.Shown("redPacketSureGuideBtn"));
        // The dialog shows the reward of 100, but the red-packet total changes only after its sure
        // button is tapped.
        Assert.Equal("x 100", TestGame.Text("receiveCompleteUI/textReceiveNum"));
        TestGame.Tap("receiveCompleteUI/sureBtn");
        TestGame.Run(2);
        Assert.Equal("100", TestGame.Text("redpacketText"));
        Assert.True(GameMain.GetInstance().isCompleteNoviceGuide);
        Assert.False(TestGame.Shown("redPacketSureGuideBtn"));
        Assert.False(TestGame.Shown("accGuideBtn"));
    }

    [Fact]
    public void Guidelines_OpenPolicyAndAgreementAndStoreConsent()
    {
        new TestGame(agreed: false);
        TestGame.Tap("privacyPolicyBtn");
        Assert.Contains("隐私政策", TestGame.Text("infoText"));
        // The {gamename} placeholder must be replaced in the policy text that is shown.
        Assert.DoesNotContain("{gamename}", TestGame.Text("infoText"));
        TestGame.Tap("closeBtns");
        Assert.False(TestGame.Shown("privacyPolicyUI"));
        TestGame.Tap("userAgreementBtn");
        Assert.True(TestGame.Shown("userAgreementUI"));
        // The exit button closes the dialog without storing consent, so isProtocolOK stays 0 until
        // okBtn is tapped.
        TestGame.Tap("exitBtn");
        Assert.False(TestGame.Shown("protectionGuidelinesUI"));
        Assert.Equal(0, PlayerPrefs.GetInt("isProtocolOK"));
        GameCtrl.GetInstance().OpenProtectionGuidelinesUI();
        TestGame.Tap("okBtn");
        Assert.False(TestGame.Shown("protectionGuidelinesUI"));
        Assert.Equal(1, PlayerPrefs.GetInt("isProtocolOK"));
    }

    [Fact]
    public void Back_TwiceWithinTwoSecondsQuits()
    {
        new TestGame();
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        try
        {
            // While two touches are down the Escape press is ignored, so no toast appears and the
            // next press counts as the first.
            Input.touchCount = 2;
            Input.PressKey(KeyCode.Escape);
            Engine.Step();
            Input.touchCount = 0;
            Assert.False(TestGame.Shown("toast"));
            Input.PressKey(KeyCode.Escape);
            Engine.Step();
            Assert.Equal("再次点击后退键退出游戏!", TestGame.Text("toast"));
            // After 2.5 seconds the first press has expired. The next press only shows the toast
            // again, and the press after it quits.
            TestGame.Run(2.5f);
            Input.PressKey(KeyCode.Escape);
            Engine.Step();
            Assert.False(quit);
            Input.PressKey(KeyCode.Escape);
            Engine.Step();
            Assert.True(quit);
        }
        finally
        {
            Application.quitting -= onQuit;
        }
    }

    [Fact]
    public void WeChatLogin_ReloadsTheSceneOnce()
    {
        var game = new TestGame();
        GameMain first = GameMain.GetInstance();
        // The login reloads the scene, so GameMain is a new instance afterwards.
        MySentManager.GetInstance().LoginWX();
        TestGame.Run(3);
        Assert.NotSame(first, GameMain.GetInstance());
        GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();
        // Each root object is present exactly once after the reload, so none is duplicated.
        Assert.Single(roots, r => r.name == "MainCanvas");
        Assert.Single(roots, r => r.name == "AudioCtrl");
        Assert.Contains("redpacketText: 1200", Program.Show());
        // A start after the login reads the user info.
        Assert.Equal(1, game.Calls("isLogin"));
        // A player who logged in before and is logged out now gets the login prompt.
        new TestGame(g => { PlayerPrefs.SetInt("isTrial", 0); g.shell.settings.is_login = false; });
        Assert.True(TestGame.Shown("wXLoadingUI"));
    }

    [Fact]
    public void BadToken_ConfigRefusalShowsToastAndReloadsLoggingNoException()
    {
        // A stale token makes the server refuse the config request.
        new TestGame(g => g.shell.settings.user["token"] = "stale", wait: 0);
        Engine.Step();
        Assert.Equal("网络不好，请重新进入", TestGame.Text("toast"));
        GameMain first = GameMain.GetInstance();
        var log = new System.IO.StringWriter();
        System.IO.TextWriter stdout = Console.Out;
        // Console output is captured with Unity logging switched on for one step, so any exception
        // logged during the reload shows up in the captured text.
        Console.SetOut(log);
        Debug.unityLogger.logEnabled = true;
        try
        {
            Engine.Step();
        }
        finally
        {
            Debug.unityLogger.logEnabled = false;
            Console.SetOut(stdout);
        }
        Assert.NotSame(first, GameMain.GetInstance());
        Assert.DoesNotContain("Exception", log.ToString());
    }
}
