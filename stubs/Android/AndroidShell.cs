// Stand-in for the game's Android shell (the Java bridge class MySentManager calls through
// AndroidJavaClass): user info, ads, login, share and the network. Settings come from a JSON file
// (shell.json); requestNet goes to the game server stand-in. Replies reach the game on a later
// frame, as Android's UnitySendMessage does. Each call prints one line "[android] name args".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class AndroidShell
{
    public class Settings
    {
        public Dictionary<string, string> user;
        public bool is_login, reward_ready, instl_ready, video_complete, ad_permission, network;
        public double next_ecpm;
        public string ad_platform, red_config;
        public JsonObject config;
    }

    private static readonly JsonSerializerOptions printOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    public readonly Settings settings;
    public readonly GameServer server;
    /// <summary>Every call, as printed.</summary>
    public readonly List<string> calls = new List<string>();

    public AndroidShell(string settingsFile, GameServer server)
    {
        settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(settingsFile), new JsonSerializerOptions { IncludeFields = true });
        this.server = server;
    }

    private void Print(string name, params object[] args)
    {
        string line = "[android] " + name + (args.Length > 0 ? " " + string.Join(" ", args) : "");
        calls.Add(line);
        Console.WriteLine(line);
    }

    public void postMessage(string message)
    {
        JsonObject jo = Read(JsonDocument.Parse(message).RootElement).AsObject();
        string action = (string)jo["action_name"], handler = (string)jo["handler"];
        JsonObject p = jo["params_data"]?.AsObject();
        Print(action, (string)jo["route_path"] ?? "", p?.ToJsonString(printOptions) ?? "");
        var reply = new JsonObject { ["handler"] = handler };
        switch (action)
        {
            case "requestNet" when !settings.network:
                reply["error"] = "network error";
                break;
            case "requestNet":
                reply["data"] = server.Handle((string)jo["route_path"], p, settings.user["token"]);
                break;
            case "showReward":
            case "showFullVideoAd":
                reply["data"] = new JsonObject { ["is_complete"] = settings.video_complete, ["ecpm"] = settings.next_ecpm };
                break;
            case "loginWx":
                settings.is_login = true;
                reply["data"] = new JsonObject { ["uid"] = settings.user["uid"] };
                break;
            case "logOut":
            case "removeAccount":
                settings.is_login = false;
                reply["data"] = new JsonObject();
                break;
            case "checkDownloadTaskFromLocal":
                reply["data"] = new JsonObject { ["list"] = new JsonArray() };
                break;
            default:
                reply["data"] = new JsonObject();
                break;
        }
        if (handler != null) Engine.UnitySendMessage("SentManager", "OnMessageReceive", reply.ToJsonString());
    }

    /// <summary>As Android's JSON reader: a repeated field keeps its last value.</summary>
    private static JsonNode Read(JsonElement e) => e.ValueKind switch
    {
        JsonValueKind.Object => new JsonObject(e.EnumerateObject().GroupBy(p => p.Name).Select(g => KeyValuePair.Create(g.Key, Read(g.Last().Value)))),
        JsonValueKind.Array => new JsonArray(e.EnumerateArray().Select(Read).ToArray()),
        _ => JsonValue.Create(e.Clone()),
    };

    public double getNextVideoEcpm() { Print("getNextVideoEcpm"); return settings.next_ecpm; }

    public int isReadyToShow(string adType)
    {
        Print("isReadyToShow", adType);
        return adType == "reward" && settings.reward_ready || adType == "instl" && settings.instl_ready ? 1 : 0;
    }

    public string getAdPlatform(string adType) { Print("getAdPlatform", adType); return settings.ad_platform; }
    public string getUID() { Print("getUID"); return settings.user["uid"]; }
    public string getUserToken() { Print("getUserToken"); return settings.user["token"]; }
    public string getConfig() { Print("getConfig"); return settings.config.ToJsonString(); }
    public string getUserInfo() { Print("getUserInfo"); return JsonSerializer.Serialize(settings.user); }
    public bool isLogin() { Print("isLogin"); return settings.is_login; }
    public bool isAdPermission() { Print("isAdPermission"); return settings.ad_permission; }
    public bool isActiveAppAdPermission() { Print("isActiveAppAdPermission"); return settings.ad_permission; }
    public string isRedConfig(string data) { Print("isRedConfig", data); return settings.red_config; }
    public void reportAppLog(string eventName, string data) => Print("reportAppLog", eventName, data ?? "");
    public void taskJump(string data) => Print("taskJump", data);
    public void showToastMsg(string msg) => Print("showToastMsg", msg);
    public void setVibrator(long time) => Print("setVibrator", time);
    public void requestActivePersmission(string pos) => Print("requestActivePersmission", pos);
    public void setMaxLevel(int level) => Print("setMaxLevel", level);
    public void showInsterAd(string pos) => Print("showInsterAd", pos);
    public void showFlowAd(string data) => Print("showFlowAd", data);
    public void hideFlowAd(string data) => Print("hideFlowAd", data);
    public void showBannerAd(string data) => Print("showBannerAd", data);
    public void hideBannerAd(string data) => Print("hideBannerAd", data);
    public void showSplashAd(string data) => Print("showSplashAd", data);
    public void hideSplash() => Print("hideSplash");
    public void showCbdTaskList() => Print("showCbdTaskList");
    public void showXianWan() => Print("showXianWan");
    public void appExit() => Print("appExit");
}
