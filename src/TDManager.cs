/*
 * Tracks, for one calendar day, whether the player took part in each activity, and saves the flags
 * in PlayerPrefs. The date check runs only in the constructor, on the first GetInstance call. It
 * compares today's date with the saved day key. On a new day it sets every flag and GameMain's
 * eggCount to 0 and saves them; on the same day it reloads them. GameMain must already exist when
 * the singleton is first built.
 */
using System;
using UnityEngine;

public class TDManager 
{
    /// <summary>
    /// The field is public, so code can replace it directly instead of going through GetInstance.
    /// </summary>
    public static TDManager instance;
    //惊喜红包
    public int  isParttakeHighReward;
    //转盘
    public int isParttakeTurntable;
    //冒泡奖励
    public int isParttakeBubble;
    //金蛋奖励
    public int isParttakeGoldEgg;
    //普通红包
    public int isParttakeNormalEgg;
    //完整钱包弹窗
    public int isParttakeSurpurse;
    //手动加速
    public int isParttakeManualAcc;
    //偷取金蛋
    public int isParttakeStealEgg;
    //增加好友
    public int isParttakeAddFriend;
    /// <summary>
    /// The last saved day string; it is compared with today's formatted date.
    /// </summary>
    public string yesterDay;


    public static TDManager GetInstance()
    {
        if (instance == null)
        {
            instance = new TDManager();
        }
        return instance;
    }

    public TDManager()
    {
        // Uses the local date in this exact format, and the saved key must match it character for
        // character; a different format causes one reset.
        string curday = DateTime.Now.ToString("yyyy:MM:dd");
        yesterDay = PlayerPrefs.GetString("yesterDay");
        // A missing key never equals a formatted date, so the first run always takes the reset
        // path.
        if (yesterDay != curday)
        {
            GameMain.GetInstance().eggCount = 0;
            //清空所有当天参与情况
            isParttakeHighReward = 0;
            isParttakeTurntable = 0;
            isParttakeBubble = 0;
            isParttakeGoldEgg = 0;
            isParttakeNormalEgg = 0;
            isParttakeSurpurse = 0;
            isParttakeManualAcc = 0;
            isParttakeStealEgg = 0;
            isParttakeAddFriend = 0;
            // The new day is saved together with the cleared flags, so later launches on the same
            // day take the reload branch.
            PlayerPrefs.SetString("yesterDay", curday);
            PlayerPrefs.SetInt("isParttakeHighReward", isParttakeHighReward);
            PlayerPrefs.SetInt("isParttakeTurntable", isParttakeTurntable);
            PlayerPrefs.SetInt("isParttakeBubble", isParttakeBubble);
            PlayerPrefs.SetInt("isParttakeGoldEgg", isParttakeGoldEgg);
            PlayerPrefs.SetInt("isParttakeNormalEgg", isParttakeNormalEgg);
            PlayerPrefs.SetInt("isParttakeSurpurse", isParttakeSurpurse);
            PlayerPrefs.SetInt("isParttakeManualAcc", isParttakeManualAcc);
            PlayerPrefs.SetInt("isParttakeStealEgg", isParttakeStealEgg);
            PlayerPrefs.SetInt("isParttakeAddFriend", isParttakeAddFriend);
            PlayerPrefs.SetInt("eggCount",GameMain.GetInstance().eggCount);
        }
        else
        {
            // A flag missing from PlayerPrefs reads as 0, the same as "not yet taken part".
            isParttakeHighReward = PlayerPrefs.GetInt("isParttakeHighReward");
            isParttakeTurntable = PlayerPrefs.GetInt("isParttakeTurntable");
            isParttakeBubble = PlayerPrefs.GetInt("isParttakeBubble");
            isParttakeGoldEgg = PlayerPrefs.GetInt("isParttakeGoldEgg");
            isParttakeNormalEgg = PlayerPrefs.GetInt("isParttakeNormalEgg");
            isParttakeSurpurse = PlayerPrefs.GetInt("isParttakeSurpurse");
            isParttakeManualAcc = PlayerPrefs.GetInt("isParttakeManualAcc");
            isParttakeStealEgg = PlayerPrefs.GetInt("isParttakeStealEgg");
            isParttakeAddFriend = PlayerPrefs.GetInt("isParttakeAddFriend");
            // eggCount is restored onto GameMain here, not kept on this class.
            GameMain.GetInstance().eggCount = PlayerPrefs.GetInt("eggCount");
        }
    }
}
