/*
 * Plain data holders for server replies, with no logic of their own. GameData groups four parts:
 * the player's identity, the relateconfig game settings, the tutorial flag and the egg-laying
 * state. Each part is a nested serializable class whose public fields are filled by name. Other
 * code reads these objects and sometimes changes them in place. For example, RandomRewardBtn
 * raises bubble_config.used_times after each bubble reward.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 服务器下发的数据，字段名和接口一致
/// </summary>
public class GameData
{
    public PlayerInfo playerInfo;
    public GameConfig gameConfig;
    public GuideInfo guideInfo;
    public Config config;

    [Serializable]
    public class PlayerInfo
    {
        public string uid;
        public string token;
        public string group;
        public string platform;
    }

    /// <summary>
    /// game/relateconfig
    /// </summary>
    [Serializable]
    public class GameConfig
    {
        public GratefulConfig grateful_config;
        public LoginConfig login_config;
        public EcpmConfig ecpm_config;
        public SignConfig sign_config;
        public OnlineConfig online_config;
        public BubbleConfig bubble_config;
        public List<PopupReward> finger_tap;
        public List<EggAccelerateRewards> accelerate_rewards;
        public List<EggConfigInfo> accelerate_config;
    }

    [Serializable]
    public class GratefulConfig
    {
        public int interval;
        public int reward;
    }

    [Serializable]
    public class LoginConfig
    {
        public bool login_reward;
    }

    [Serializable]
    public class EcpmConfig
    {
        public int used_times;
        public int day_times;
        public int day_limit;
    }

    [Serializable]
    public class SignConfig
    {
        public int ad_count;
    }

    [Serializable]
    public class OnlineConfig
    {
        public int used_times;
        public int day_times;
        public int interval;
    }

    [Serializable]
    public class BubbleConfig
    {
        /// <summary>
        /// RandomRewardBtn adds one to this field after each bubble reward, on the client alone,
        /// without asking the server.
        /// </summary>
        public int used_times;
        public int day_times;
        public List<int> list; //每个气泡的倒计时
    }

    /// <summary>
    /// user/tutorial/status
    /// </summary>
    [Serializable]
    public class GuideInfo
    {
        public bool is_tutorial;
    }

    /// <summary>
    /// game/egg：下蛋状态
    /// </summary>
    [Serializable]
    public class Config
    {
        public float egg_grow_time;
        public float egg_now_grow_time;
        public bool is_layed;
        public List<EggItem> eggs;
        public bool is_pay_guide;
        public int total_packet;
        public int egg_accelerate_used_times;
        public int accelerate_batch;
        /// <summary>
        /// This is an int, unlike the bool flags beside it, so readers must compare it as a number.
        /// </summary>
        public int is_new_user;
    }

    [Serializable]
    public class EggItem
    {
        public int pos;
        public EggType egg_type;
    }

    /// <summary>
    /// The members take the values 0, 1 and 2 in order, and Space is 0. Reordering them changes
    /// what a stored egg_type number means.
    /// </summary>
    public enum EggType
    {
        Space,
        Peach1,
        Peach2
    }

    public class Bubble
    {
        public int index;
        public int downtime;
    }
}
