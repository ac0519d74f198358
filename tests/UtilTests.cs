/*
 * Checks the game's helpers: QR textures, the object pool, Constant and NetAes helpers, task
 * parsing and line layout, the coin count-up, retries after a network failure, the sway animation
 * and the finger hint. The QR tests read the generated textures back with the ZXing reader, so
 * they check that the code can be read, not that pixels match exactly. Tests that need a scene
 * build a TestGame and advance simulated time before checking state.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

public class UtilTests
{
    /// <summary>
    /// Packs a texture into RGB24 bytes and decodes it with ZXing, returning null when no code is
    /// found. Unity rows run from the bottom, so output row y reads pixel row height-1-y; on a
    /// 200-high texture, row 0 comes from row 199.
    /// </summary>
    private static string Decode(Texture2D texture)
    {
        Color32[] pixels = texture.GetPixels32();
        var rgb = new byte[pixels.Length * 3];
        for (int y = 0; y < texture.height; y++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                Color32 c = pixels[(texture.height - 1 - y) * texture.width + x];
                // Each pixel takes three bytes, so pixel (x, y) starts at byte (y*width+x)*3. On a
                // 200-wide image, pixel (1, 1) starts at byte 603.
                int at = (y * texture.width + x) * 3;
                (rgb[at], rgb[at + 1], rgb[at + 2]) = (c.r, c.g, c.b);
            }
        }
        var source = new RGBLuminanceSource(rgb, texture.width, texture.height, RGBLuminanceSource.BitmapFormat.RGB24);
        return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)))?.Text;
    }

    [Fact]
    public void Qrcode_ReadsBackPlainAndWithAScaledLogo()
    {
        Assert.Equal("https://example.com/invite?code=42", Decode(QrcodeUtils.MakeQrcodeTexture("https://example.com/invite?code=42", 200, 200)));
        var logo = new Texture2D(10, 10);
        for (int x = 0; x < 10; x++) for (int y = 0; y < 10; y++) logo.SetPixel(x, y, new Color(1, 0, 0));
        Texture2D withLogo = QrcodeUtils.MakeQrcodeWithLogoTexture("邀请码 42", 200, 200, logo);
        Assert.Equal("邀请码 42", Decode(withLogo));
        // The centre pixel of the 200-by-200 code is red, so the 10-by-10 logo was scaled up to
        // cover it and the code still decodes.
        Assert.Equal(new Color32(255, 0, 0, 255), (Color32)withLogo.GetPixel(100, 100));
    }

    [Fact]
    public void ObjectPool_ReusesReturnedObjectsAndDestroysPastItsCap()
    {
        new TestGame();
        ObjectPool pool = ObjectPool.instance;
        var prefab = new GameObject("coin");
        Transform parent = new GameObject("coins").transform;
        GameObject first = pool.GetObject(prefab, Vector3.one, Quaternion.identity, parent);
        pool.PutObject(first);
        Assert.False(first.activeSelf);
        // Reused or new, an object gets the parent and the position in the space it is asked for.
        Transform other = new GameObject("other").transform;
        other.localPosition = new Vector3(5, 0, 0);
        // The returned object is reused. It is moved under other and placed at local x 2, because
        // Space.Self is given.
        GameObject again = pool.GetObject(prefab, new Vector3(2, 0, 0), Quaternion.identity, other, Space.Self);
        Assert.Same(first, again);
        Assert.Same(other, again.transform.parent);
        Assert.Equal(2, again.transform.localPosition.x);
        // The pool is empty now, so this call makes a new object, and it gets the same local
        // placement.
        Assert.Equal(2, pool.GetObject(prefab, new Vector3(2, 0, 0), Quaternion.identity, other, Space.Self).transform.localPosition.x);
        // With a cap of zero, the delayed put destroys the object instead of keeping it. The
        // one-second delay keeps it alive at 0.5 seconds, and it is gone by 1.5.
        pool.MaxCount = 0;
        pool.PutObject(again, 1);
        TestGame.Run(0.5f);
        Assert.True(again);
        TestGame.Run(1);
        Assert.False(again);
    }

    [Fact]
    public void NetAes_SplitsTheValuesByPosition()
    {
        Assert.Equal("val1_placeholder", NetAes.getVal1());
        Assert.Equal("val2_placeholder", NetAes.getVal2());
    }

    [Fact]
    public void Constant_WeightedIndexAndTime()
    {
        // GetIndex picks an index by weight, so with weights 0, 5 and 0 only index 1 can come out.
        Assert.Equal(1, Constant.GetIndex(new List<int> { 0, 5, 0 }));
        // FormatTime writes minutes and seconds with two digits each: 125 seconds becomes "02:05".
        Assert.Equal("02:05", Constant.FormatTime(125));
        Assert.True(Constant.ADVideoIsSpecial("\"bubble\""));
    }

    [Fact]
    public void TaskItemsAndLines_ParseAndLayOut()
    {
        new TestGame();
        // The parsed title keeps its JSON quotes, and the reward is read from pay_ticket.
        GameMain.GetInstance().ParseItemJson("[{\"name\":\"看视频\",\"reward\":{\"pay_ticket\":5}}]");
        var items = (List<TaskInfo>)typeof(GameMain).GetField("itemList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameMain.GetInstance());
        Assert.Equal(("\"看视频\"", 5), (items[0].taskTitle, items[0].reward));
        GameMain.GetInstance().SetLinePos();
        RectTransform[] lines = GameMain.GetInstance().lines;
        // After SetLinePos the first two lines are active and the third is hidden.
        Assert.Equal(new[] { true, true, false }, new[] { lines[0].gameObject.activeSelf, lines[1].gameObject.activeSelf, lines[2].gameObject.activeSelf });
        Assert.Equal(77.8f, lines[1].anchoredPosition.x);
    }

    [Fact]
    public void CoinCountUp_RunsToTheNewTotalAndBouncesBack()
    {
        new TestGame();
        // Adding 5 to the default total of 1200 counts up. At half a second the text is strictly
        // between 1200 and 1205. By 1.5 seconds it rests at 1205, the text is back at y 0 and one
        // sound has played.
        GameMain.GetInstance().PlayCoinNumTextJumpAnimation(5);
        TestGame.Run(0.5f);
        Assert.InRange(int.Parse(TestGame.Text("redpacketText")), 1201, 1204);
        TestGame.Run(1);
        Assert.Equal("1205", TestGame.Text("redpacketText"));
        Assert.Equal(0, TestGame.Find("redpacketText").transform.localPosition.y);
        Assert.Equal(1, GameObject.FindGameObjectWithTag("AudioCtrl").GetComponent<AudioSource>().playCount);
    }

    [Fact]
    public void NetworkFailure_ToastsThenFetchesPacketAndEggsAgain()
    {
        var game = new TestGame();
        game.shell.settings.network = false;
        TestGame.Tap("stealEggBtn");
        Assert.Equal("网络状况不好,请稍后", TestGame.Text("toast"));
        Assert.False(TestGame.Shown("friendUI"));
        game.shell.settings.network = true;
        // The raised server total shows the retry fetched fresh data: two seconds later the text
        // reads 1300 and the egg request has run twice.
        game.Egg["total_packet"] = 1300;
        TestGame.Run(2);
        Assert.Equal("1300", TestGame.Text("redpacketText"));
        Assert.Equal(2, game.Calls("requestNet game/egg"));
        // A failed egg request is tried again two seconds later, and its callback runs once it loads.
        game.shell.settings.network = false;
        bool loaded = false;
        GameMain.GetInstance().SentEggInfo(() => loaded = true);
        TestGame.Run(1);
        // This third call is the first attempt. Its retry succeeds once the network is back, and
        // then the callback runs.
        Assert.Equal(3, game.Calls("requestNet game/egg"));
        game.shell.settings.network = true;
        TestGame.Run(2);
        Assert.True(loaded);
    }

    [Fact]
    public void Sway_ReachesEveryRipeEggAndEveryBubble()
    {
        // is_layed with egg types 1 and 2 makes slots 0 and 1 ripe, so their effect1 objects must
        // sway along with every bubble.
        var game = new TestGame(g => { g.Egg["is_layed"] = true; g.Egg["eggs"][0]["egg_type"] = 1; g.Egg["eggs"][1]["egg_type"] = 2; });
        var swayed = new HashSet<GameObject>();
        var watched = new List<GameObject> { GameMain.GetInstance().eggArray[0].effect1, GameMain.GetInstance().eggArray[1].effect1 };
        foreach (RandomRewardBtn bubble in game.Main.bubbleArr) watched.Add(bubble.gameObject);
        // Any nonzero z rotation on any of the 120*60 steps counts, so each watched object must
        // move at least once.
        for (int i = 0; i < 120 * 60; i++)
        {
            Engine.Step();
            foreach (GameObject go in watched) if (go.transform.rotation.z != 0) swayed.Add(go);
        }
        Assert.Equal(watched.Count, swayed.Count);
    }

    [Fact]
    public void FingerHint_PointsAtARipeEggInSlotZeroAndWaitsWhileNoneIsRipe()
    {
        new TestGame(wait: 12);
        Assert.True(TestGame.Shown("bubble0"));
        // With no ripe egg the hand stays at scale 0, even after the longer wait.
        Assert.Equal(0, GameMain.GetInstance().hand.transform.localScale.x);

        new TestGame(g => { g.Egg["is_layed"] = true; g.Egg["eggs"][0]["egg_type"] = 1; }, wait: 1);
        Transform hand = GameMain.GetInstance().hand.transform;
        Assert.Equal(0, hand.localScale.x);
        // With a ripe egg in slot 0, the hand grows and moves onto that egg within six more
        // seconds.
        TestGame.Run(6);
        Assert.True(hand.localScale.x > 0);
        Assert.Equal(GameMain.GetInstance().eggArray[0].transform.position, hand.position);
    }
}
