/*
 * Keeps the manual-acceleration state for the egg as a singleton created on first use. Each Init
 * method reads counters from the saved config and picks matching entries from the game config
 * lists: a red-packet reward, the energy and cooldown settings, and a popup reward.
 * InitPopupReward calls InitPopup, which draws one popup by weight. Values that must survive a
 * restart are stored in PlayerPrefs. The isLogin flag chooses between restoring them and resetting
 * them. The SentMsg overloads post to the accelerate endpoint and read the reward chosen by the
 * matching Init method, so that method must run before them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Energy and cooldown for one acceleration batch; InitEggConfigInfo copies these values into the
/// manager's public counters.
/// </summary>
[Serializable]
public class EggConfigInfo
{
    public int energy_count;
    public int cool_time;
}
[Serializable]
public class EggAccelerateRewards
{
    /// <summary>
    /// Cast to EnumClass.ManualAccelerateTipsType by AccelerateTipsUI.InitUI, which selects the
    /// dialog layout.
    /// </summary>
    public int acc_tips_state;
    /// <summary>
    /// Added to total_packet on confirm and sent as the red_packet string.
    /// </summary>
    public int rewards;
}
[Serializable]
public class PopupReward
{
    public int reward;
    /// <summary>
    /// Candidate popups for one tap count; InitPopup picks one of them using the probability
    /// weights.
    /// </summary>
    public List<Popup> popups;
}
[Serializable]
public class Popup
{
    /// <summary>
    /// InitPopupReward forces manual_random_value to 8 when this is 2; AccelerateTipsUI shows the
    /// reward view for 1 and the tip view for 0.
    /// </summary>
    public int acc_tips_state;
    /// <summary>
    /// Relative weight handed to Constant.GetIndex; it is not a percentage that must sum to a fixed
    /// total.
    /// </summary>
    public int probability;
}

public class AccelerateManager
{
    private static AccelerateManager instance;
    //游戏阶段手动加速 初始化
    private int curAccelerateBatch = 9999;
   private EggAccelerateRewards curEggAccelerateRewards;
    public EggAccelerateRewards CurEggAccelerateRewards => curEggAccelerateRewards;
    private EggConfigInfo curEggConfigInfo;
    /// <summary>
    /// Persisted under the key "manual_add_energy_value"; reset to 0 on every non-login init.
    /// </summary>
    public int manual_add_energy_value;
    public int manual_add_energy_total_value;
    public int manual_add_energy_interval_time;
    public int manual_add_energy_interval_now_time;
    /// <summary>
    /// Either 2..7 (Random.Range with int bounds excludes the upper bound 8) or exactly 8, which is
    /// forced when the popup state is 2 or there is no popup.
    /// </summary>
    public int manual_random_value;
    private PopupReward curPopupReward;
    public PopupReward CurPopupReward => curPopupReward;
    private Popup curPopup;
    public Popup CurPopup => curPopup;

    /// <summary>
    /// Created lazily on first call; there is no locking.
    /// </summary>
    public static AccelerateManager GetInstance()
    {
        if (instance == null)
        {
            instance = new AccelerateManager();
        }
        return instance;
    }

    /// <summary>
    /// 初始化手动加速红包
    /// </summary>
    public void InitEggAccelerateRewards(bool isLogin)
    {
        // When the use count passes the list, one of the last two entries is chosen at random.
        // Example: 5 rewards, used_times 5: 6 > 5, so Random.Range(3, 5) returns index 3 or 4.
        if (GameMain.GetInstance().GetGameData().config.egg_accelerate_used_times + 1 > GameMain.GetInstance().GetGameData().gameConfig.accelerate_rewards.Count)
        {
            curEggAccelerateRewards = GameMain.GetInstance().GetGameData().gameConfig.accelerate_rewards[UnityEngine.Random.Range(GameMain.GetInstance().GetGameData().gameConfig.accelerate_rewards.Count - 2, GameMain.GetInstance().GetGameData().gameConfig.accelerate_rewards.Count)];
        }
        else
        {
            curEggAccelerateRewards =
                GameMain.GetInstance().GetGameData().gameConfig.accelerate_rewards[GameMain.GetInstance().GetGameData().config.egg_accelerate_used_times];
        }
        // On login the saved counters are restored; otherwise they are reset and saved again.
        if (isLogin)
        {

            manual_add_energy_value = PlayerPrefs.GetInt("manual_add_energy_value");
            manual_random_value = PlayerPrefs.GetInt("manual_random_value");
            // PlayerPrefs.GetInt returns 0 for a missing key, and 0 never occurs as a stored draw,
            // so 0 means nothing was saved yet.
            if (manual_random_value == 0)
            {
                manual_random_value = UnityEngine.Random.Range(2, 8);
            }
        }
        else
        {
            manual_add_energy_value = 0;
            PlayerPrefs.SetInt("manual_add_energy_value", manual_add_energy_value);
            manual_random_value = UnityEngine.Random.Range(2, 8);
            PlayerPrefs.SetInt("manual_random_value", manual_random_value);
        }


    }

    public EggConfigInfo CurEggConfigInfo => curEggConfigInfo;
    /// <summary>
    /// 初始化手动加速配置
    /// </summary>
    public void InitEggConfigInfo(bool isLogin)
    {
        // A batch past the end of the list stays on the last entry. Example: 3 entries, batch 3
        // gives index 2.
        if (GameMain.GetInstance().GetGameData().config.accelerate_batch + 1 > GameMain.GetInstance().GetGameData().gameConfig.accelerate_config.Count)
        {
            curEggConfigInfo = GameMain.GetInstance().GetGameData().gameConfig.accelerate_config[GameMain.GetInstance().GetGameData().gameConfig.accelerate_config.Count - 1];
        }
        else
        {
            curEggConfigInfo =
                GameMain.GetInstance().GetGameData().gameConfig.accelerate_config[GameMain.GetInstance().GetGameData().config.accelerate_batch];
        }
        // The counters reset only when the batch changes, so repeated calls in the same batch keep
        // the running cooldown.
        if (curAccelerateBatch != GameMain.GetInstance().GetGameData().config.accelerate_batch)
        {
            curAccelerateBatch = GameMain.GetInstance().GetGameData().config.accelerate_batch;
            if (isLogin)
            {
                // On login, the growth time already elapsed is subtracted from the cooldown.
                // Example: cool_time 60, egg_grow_time 300, egg_now_grow_time 280 gives 60 - 20 =
                // 40.
                manual_add_energy_interval_now_time = curEggConfigInfo.cool_time - (int)(GameMain.GetInstance().GetGameData().config.egg_grow_time - GameMain.GetInstance().GetGameData().config.egg_now_grow_time);
            }
            else
            {
                manual_add_energy_interval_now_time = curEggConfigInfo.cool_time;
            }
            manual_add_energy_total_value = curEggConfigInfo.energy_count;
            manual_add_energy_interval_time = curEggConfigInfo.cool_time;
        }
    }


    /// <summary>
    /// Sends the number of accelerations together with curEggAccelerateRewards, so
    /// InitEggAccelerateRewards must run first.
    /// </summary>
    public void SentMsg(int accelerateTime, Action action = null)
    {
        JSONObject o = new JSONObject();
        o.AddField("token", GameMain.GetInstance().GetGameData().playerInfo.token);
        o.AddField("uid", GameMain.GetInstance().GetGameData().playerInfo.uid);
        o.AddField("ip", "192.168.1.1");
        o.AddField("accelerate_times", accelerateTime);
        o.AddField("red_packet", curEggAccelerateRewards.rewards.ToString());

        RequestUtils.Request("game/egg/accelerate", o, (res) =>
        {
            // The whole UI is refreshed only when growth has reached zero; before that, the caller
            // updates the progress bar itself.
            if (GameMain.GetInstance().GetGameData().config.egg_now_grow_time <= 0)
            {
                GameMain.GetInstance().RefreshAllUI(res);
            }
            // The action runs only on success; on failure the code logs and shows a toast but
            // never calls the action.
            action?.Invoke();
            Debug.Log("手动加速成功");
        }, (errCode, msg) =>
        {
            Debug.Log("手动加速失败" + errCode.ToString());
            GameMain.GetInstance().OpenToast();
        });
    }

    /// <summary>
    /// Claims the popup reward. accelerate_times is always 0 here, and the reward comes from
    /// CurPopupReward, so InitPopupReward must run first.
    /// </summary>
    public void SentMsg(Action action = null)
    {
        JSONObject o = new JSONObject();
        o.AddField("token", GameMain.GetInstance().GetGameData().playerInfo.token);
        o.AddField("uid", GameMain.GetInstance().GetGameData().playerInfo.uid);
        o.AddField("ip", "192.168.1.1");
        o.AddField("accelerate_times", 0);
        o.AddField("red_packet", CurPopupReward.reward.ToString());

        RequestUtils.Request("game/egg/accelerate", o, (res) =>
        {
            action?.Invoke();
            Debug.Log("获取红包成功");
        }, (errCode, msg) =>
        {
            Debug.Log("获取红包失败" + errCode.ToString());
            GameMain.GetInstance().OpenToast();
        });
    }

    public void InitPopupReward(bool isLogin)
    {
        Debug.Log("config  " + GameMain.GetInstance().GetGameData().config);
        Debug.Log("gameConfig   " + GameMain.GetInstance().GetGameData().gameConfig);
        // A popup reward exists only while used_times is below the number of finger_tap entries;
        // after that it is null, and InitPopup then sets curPopup to null as well.
        if (GameMain.GetInstance().GetGameData().config.egg_accelerate_used_times < GameMain.GetInstance().GetGameData().gameConfig.finger_tap.Count)
        {
            curPopupReward =
                GameMain.GetInstance().GetGameData().gameConfig.finger_tap[GameMain.GetInstance().GetGameData().config.egg_accelerate_used_times];
        }
        else
        {
            curPopupReward = null;
        }
        InitPopup();
        if (isLogin)
        {
            manual_add_energy_value = PlayerPrefs.GetInt("manual_add_energy_value");
            // The random default is used only when the key is missing.
            manual_random_value = PlayerPrefs.GetInt("manual_random_value", UnityEngine.Random.Range(2, 8));
            // A popup state of 2, or no popup at all, sets 8, which the 2..7 draw never produces.
            if (CurPopup != null)
            {
                if (CurPopup.acc_tips_state == 2)
                {
                    manual_random_value = 8;
                }
            }
            else
            {
                manual_random_value = 8;
            }
            // Clears the shared login flag on GameMain once the saved values have been restored.
            GameMain.GetInstance().isLogin = false;
        }
        else
        {
            manual_add_energy_value = 0;
            PlayerPrefs.SetInt("manual_add_energy_value", manual_add_energy_value);
            // Same rule as the login branch, except that other states take a fresh draw; the
            // result is saved so the next login restores it.
            if (CurPopup != null)
            {         
                if (CurPopup.acc_tips_state == 2)
                {
                    manual_random_value = 8;
                }
                else
                {
                    manual_random_value = UnityEngine.Random.Range(2, 8);
                }
            }
            else
            {
                manual_random_value = UnityEngine.Random.Range(2, 8);
            }
            PlayerPrefs.SetInt("manual_random_value", manual_random_value);
        }

    }

    public void InitPopup()
    {
        // The weights list has the same order as popups, so the index returned by
        // Constant.GetIndex is used directly in popups and must lie in 0..Count-1.
        List<int> weights = new List<int>();
        if(CurPopupReward != null)
        {
            for (int i = 0; i < CurPopupReward.popups.Count; i++)
            {
                weights.Add(CurPopupReward.popups[i].probability);
            }
            int idx = Constant.GetIndex(weights);

            curPopup = CurPopupReward.popups[idx];
        }
        else 
        {
            curPopup = null;
        }
        

    }


}
