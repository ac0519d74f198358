/*
 * Checks that MySentManager forwards calls to the shell held by TestGame and routes the shell's
 * later replies back to the right callers. Each test builds a fresh TestGame, makes calls, then
 * advances simulated time with TestGame.Run or Engine.Step so queued replies and coroutines finish
 * before the asserts. The shell records each call as a text line in game.shell.calls. Its settings
 * let a test cut the network or change the login state. The image test runs a local HTTP server on
 * a free port so real bytes are downloaded.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class ShellTests
{
    [Fact]
    public void ShellCalls_ReachTheShellAndTheirRepliesAreRouted()
    {
        var game = new TestGame();
        MySentManager sent = MySentManager.GetInstance();
        sent.ShareApp(1, "/img.png");
        sent.CopyText("邀请码42");
        sent.SaveImageToAlbum("/qr.png");
        sent.TaskJump("2", "pages/index", "task");
        sent.ShowBannerAd();
        sent.SetVibrator(50);
        // A recorded line is the platform tag, the method name, then the JSON arguments. The
        // shareApp arguments hold the type and icon passed in, plus a content_type of 2 that the
        // caller never supplied.
        Assert.Contains("[android] shareApp  {\"icon\":\"/img.png\",\"type\":1,\"content_type\":2}", game.shell.calls);
        Assert.Contains("[android] copyText  {\"text\":\"邀请码42\"}", game.shell.calls);
        foreach (string call in new[] { "saveImageToAlbum", "taskJump", "showBannerAd", "setVibrator" }) Assert.Equal(1, game.Calls(call));
        // The private static _eventDictionary holds handlers waiting for a reply. Three of the six
        // calls above leave one there until the shell answers.
        var pending = (IDictionary)typeof(MySentManager).GetField("_eventDictionary", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        Assert.Equal(3, pending.Count);
        // A tenth of a second is enough for the shell to deliver every reply, which empties the
        // pending table.
        TestGame.Run(0.1f);
        Assert.Equal(0, pending.Count);
        Assert.Equal("10001", sent.GetUID());
        Assert.Equal("token-10001", sent.GetUserToken());
        Assert.True(sent.IsLogin());
        Assert.False(sent.IsSpread());
        Assert.False(sent.GetConfig()["approve"].b);
        // Creating a Java class the test environment does not know throws, so a call to an unknown
        // class fails the test instead of passing unnoticed.
        Assert.Throws<Exception>(() => new AndroidJavaClass("com.example.Missing"));
    }

    [Fact]
    public void OnMessageReceive_RoutesByKeyAndRemovesOnlyAutoRemoveHandlers()
    {
        new TestGame();
        MySentManager sent = MySentManager.GetInstance();
        JSONObject got = null;
        string error = null;
        // AddMessageHandler returns the key that a reply must carry in its handler field. By
        // default the handler is dropped after its first reply.
        string once = sent.AddMessageHandler(d => got = d);
        string reply = "{\"handler\":\"" + once + "\",\"data\":{\"a\":1}}";
        sent.OnMessageReceive(reply);
        Assert.Equal(1, got["a"].ToInt());
        // The same reply delivered a second time throws, because the one-shot handler has been
        // removed.
        Assert.Throws<Exception>(() => sent.OnMessageReceive(reply));
        // False as the third argument keeps the handler, so both error replies reach it in order
        // and build "xy".
        string kept = sent.AddMessageHandler(null, e => error += e, false);
        sent.OnMessageReceive("{\"handler\":\"" + kept + "\",\"error\":\"x\"}");
        sent.OnMessageReceive("{\"handler\":\"" + kept + "\",\"error\":\"y\"}");
        Assert.Equal("xy", error);
    }

    [Fact]
    public void RequestUtils_SplitsAnswersByCodeAndReportsFailures()
    {
        var game = new TestGame();
        JSONObject data = null;
        int code = 0;
        string msg = null;
        Action<int, string> fail = (c, m) => { code = c; msg = m; };
        // Request takes a path, parameters, a success callback and a failure callback that gets a
        // code and a message.
        RequestUtils.Request("user/packet", null, d => data = d, fail);
        RequestUtils.Request("no/such", null, null, fail);
        TestGame.Run(0.1f);
        Assert.Equal(1200, data["packet"].ToInt());
        Assert.Equal(404, code);
        game.shell.settings.network = false;
        RequestUtils.Request("user/packet", null, null, fail);
        TestGame.Run(0.1f);
        // With the network cut, the failure callback gets code -1 and the message "network error".
        Assert.Equal((-1, "network error"), (code, msg));
        game.shell.settings.network = true;
        RequestUtils.UpdateTaskCondition("watch_ad", "task");
        // An unknown reward position is reported in a toast after the run.
        RequestUtils.GetRewardType("nowhere", null);
        TestGame.Run(0.1f);
        Assert.Contains("[android] requestNet condition/update {\"type\":\"watch_ad\",\"pos\":\"task\"}", game.shell.calls);
        Assert.Equal("请求奖励配置失败: 未知奖励位置", TestGame.Text("toast"));
    }

    // A 2x1 PNG: red, blue.
    private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAADUlEQVR4nGP4zwAE/wEHAAH/4iOeWQAAAABJRU5ErkJggg==";

    [Fact]
    public void LoadImageByURL_MakesASpriteFromTheDownloadedImageAndSkipsFailures()
    {
        new TestGame();
        // Port 0 makes the system pick a free port. The probe is stopped at once, so the
        // HttpListener prefix can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        // The server answers the egg image with its bytes and status 200, and every other path
        // with an empty body and 404.
        Task.Run(async () =>
        {
            while (server.IsListening)
            {
                HttpListenerContext ctx = await server.GetContextAsync();
                byte[] body = ctx.Request.Url.AbsolutePath == "/egg.png" ? Convert.FromBase64String(Png) : new byte[0];
                ctx.Response.StatusCode = body.Length > 0 ? 200 : 404;
                ctx.Response.OutputStream.Write(body);
                ctx.Response.Close();
            }
        });
        Sprite sprite = null, missing = null;
        MySentManager.GetInstance().LoadImageByURL(url + "egg.png", s => sprite = s);
        MySentManager.GetInstance().LoadImageByURL(url + "none.png", s => missing = s);
        // Steps the engine until the sprite arrives, for at most 1000 rounds, sleeping so the
        // server's background task can answer.
        for (int i = 0; i < 1000 && sprite == null; i++)
        {
            Engine.Step();
            Thread.Sleep(2);
        }
        // The extra half second lets the failed download finish too, so a null missing means its
        // callback was skipped, not just late.
        TestGame.Run(0.5f);
        Assert.Equal(2, sprite.texture.width);
        Assert.Equal(255, ((Color32)sprite.texture.GetPixel(0, 0)).r);
        Assert.Equal(255, ((Color32)sprite.texture.GetPixel(1, 0)).b);
        Assert.Null(missing);
    }
}
