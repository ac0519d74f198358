// Stand-in for the game's server: in memory for one run, seeded from a JSON file (server.json).
// It answers {code, msg, data} on the routes the game posts, computing from what it is sent.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public class GameServer
{
    private class Refused : Exception
    {
        public readonly int code;
        public Refused(int code, string msg) : base(msg) { this.code = code; }
    }

    public readonly JsonObject state;

    public GameServer(string seedFile)
    {
        state = JsonNode.Parse(File.ReadAllText(seedFile)).AsObject();
    }

    private JsonObject Egg => state["egg"].AsObject();
    private JsonObject Config(string name) => state["game_config"][name].AsObject();

    private static double Num(JsonNode node) => double.Parse(node.ToString(), CultureInfo.InvariantCulture);
    private static int Int(JsonNode node) => (int)Math.Round(Num(node));

    /// <summary>One request; token is the one the shell sends with every call.</summary>
    public JsonObject Handle(string route, JsonObject p, string token)
    {
        p ??= new JsonObject();
        try
        {
            if (token != (string)state["player"]["token"]) throw new Refused(1001, "登录已失效，请重新登录");
            JsonNode data = route switch
            {
                "user/tutorial/status" => new JsonObject { ["is_tutorial"] = state["tutorial_done"].DeepClone() },
                "game/relateconfig" => state["game_config"].DeepClone(),
                "game/egg" => EggState(),
                "game/egg/accelerate" => Accelerate(p),
                "game/packet/reward" => PacketReward(p),
                "user/packet" => new JsonObject { ["packet"] = Int(Egg["total_packet"]) },
                "game/egg/friends" => new JsonObject { ["list"] = state["friends"].DeepClone() },
                "game/carve/info" => state["carve_info"].DeepClone(),
                "game/ad/ecpm/reward" => EcpmReward(p),
                "game/egg/gainsell" => GainSell(p),
                "condition/update" => new JsonObject { ["type"] = p["type"]?.DeepClone(), ["pos"] = p["pos"]?.DeepClone() },
                "reward/ad" => RewardConfig(p).DeepClone(),
                "reward" => Reward(p, 1),
                "rewardad" => Reward(p, Int(RewardConfig(p)["rate"])),
                _ => throw new Refused(404, "未知接口: " + route),
            };
            return new JsonObject { ["code"] = 0, ["msg"] = "ok", ["data"] = data };
        }
        catch (Refused e)
        {
            return new JsonObject { ["code"] = e.code, ["msg"] = e.Message };
        }
    }

    private int AddPacket(int amount)
    {
        int total = Int(Egg["total_packet"]) + amount;
        Egg["total_packet"] = total;
        return total;
    }

    /// <summary>When every laid egg is gone, a new grow starts with the next accelerate batch.</summary>
    private JsonNode EggState()
    {
        JsonArray eggs = Egg["eggs"].AsArray();
        if ((bool)Egg["is_layed"] && eggs.All(e => Int(e["egg_type"]) == 0))
        {
            Egg["is_layed"] = false;
            Egg["egg_now_grow_time"] = Egg["egg_grow_time"].DeepClone();
            Egg["accelerate_batch"] = Int(Egg["accelerate_batch"]) + 1;
        }
        return Egg.DeepClone();
    }

    /// <summary>accelerate_times cuts the grow time; a finished grow lays the seed's eggs.</summary>
    private JsonNode Accelerate(JsonObject p)
    {
        int times = Int(p["accelerate_times"]);
        AddPacket(Int(p["red_packet"]));
        Egg["egg_accelerate_used_times"] = Int(Egg["egg_accelerate_used_times"]) + 1;
        if (times > 0 && !(bool)Egg["is_layed"])
        {
            int left = Math.Max(0, Int(Egg["egg_now_grow_time"]) - times);
            Egg["egg_now_grow_time"] = left;
            if (left == 0)
            {
                Egg["is_layed"] = true;
                JsonArray lay = state["lay"].AsArray();
                foreach (JsonNode egg in Egg["eggs"].AsArray()) egg["egg_type"] = lay[Int(egg["pos"]) % lay.Count].DeepClone();
            }
        }
        return new JsonObject { ["game"] = Egg.DeepClone() };
    }

    /// <summary>The price is the ad's cost when sent, else the type's price times reward_times.</summary>
    private JsonNode PacketReward(JsonObject p)
    {
        int type = Int(p["packet_type"]);
        string counter = type == 4 ? "online_config" : type == 3 ? "bubble_config" : null;
        if (counter != null)
        {
            JsonObject c = Config(counter);
            if (Int(c["used_times"]) >= Int(c["day_times"])) throw new Refused(2001, "今日次数已用完");
            c["used_times"] = Int(c["used_times"]) + 1;
        }
        JsonNode price = state["packet_prices"][type.ToString()] ?? throw new Refused(2002, "未知红包类型");
        int amount = p["cost"] != null ? Int(p["cost"]) : Int(price) * Int(p["reward_times"] ?? 1);
        return new JsonObject { ["price"] = amount, ["packet"] = AddPacket(amount) };
    }

    private JsonNode EcpmReward(JsonObject p)
    {
        JsonObject ecpm = Config("ecpm_config");
        ecpm["used_times"] = Int(ecpm["used_times"]) + 1;
        Config("sign_config")["ad_count"] = Int(Config("sign_config")["ad_count"]) + 1;
        double view = p["ecpm"] == null ? 0 : Num(p["ecpm"]);
        return new JsonObject { ["reward"] = (int)Math.Round(view * Num(state["ecpm_reward_rate"])) };
    }

    /// <summary>Sells the egg at pos: the slot empties and its price (or the ad's cost) is paid.</summary>
    private JsonNode GainSell(JsonObject p)
    {
        JsonNode egg = Egg["eggs"].AsArray().FirstOrDefault(e => Int(e["pos"]) == Int(p["pos"] ?? -1));
        if (egg == null || Int(egg["egg_type"]) == 0) throw new Refused(3001, "没有可以卖的蛋");
        egg["egg_type"] = 0;
        int sold = p["cost"] != null ? Int(p["cost"]) : Int(state["egg_price"]);
        return new JsonObject { ["sold_packet"] = sold, ["packet"] = AddPacket(sold) };
    }

    private JsonObject RewardConfig(JsonObject p) =>
        state["reward_ad"][(string)p["pos"] ?? ""]?.AsObject() ?? throw new Refused(4001, "未知奖励位置");

    private JsonNode Reward(JsonObject p, int rate)
    {
        int amount = RewardConfig(p)["reward"].AsObject().Sum(kv => Int(kv.Value)) * rate;
        return new JsonObject { ["amount"] = amount, ["packet"] = AddPacket(amount) };
    }
}
