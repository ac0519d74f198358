using Play;
using Xunit;

public class StartTests
{
    [Fact]
    public void Start_ShowsPacketTotalAndLayProgressAfterLoading()
    {
        var game = new TestGame(agreed: false);
        string screen = Program.Show();
        Assert.Contains("redpacketText: 1200", screen);
        Assert.Contains("layProgressText: 80%", screen);
        Assert.False(TestGame.Shown("loadingUI"));
        Assert.True(TestGame.Shown("protectionGuidelinesUI"));
        UnityEngine.Transform chicks = TestGame.Find("chickParent").transform;
        int shown = 0;
        for (int i = 0; i < chicks.childCount; i++) if (chicks.GetChild(i).gameObject.activeSelf) shown++;
        Assert.Equal(5, shown);
    }
}
