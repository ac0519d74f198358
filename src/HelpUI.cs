/*
 * Drives the tutorial. Each CheckHelp call shows exactly one of GameMain's three guide buttons,
 * and the HelpOver step marks the tutorial complete. Once GameMain reports the tutorial complete,
 * every call only runs onSkip.
 */
using System;
using UnityEngine;

/// <summary>
/// 新手引导：每一步把引导放在下一个要点的地方
/// </summary>
public class HelpUI
{
    public enum HelpState
    {
        HelpStep1, //加速按钮
        HelpStep2, //翻倍领取
        HelpStep3, //新手红包的确定按钮
        HelpOver
    }

    static HelpUI instance;

    public static HelpUI GetInstance()
    {
        if (instance == null)
        {
            instance = new HelpUI();
        }
        return instance;
    }

    /// <summary>
    /// 引导没做完时显示这一步并回调 onShow，已做完时只回调 onSkip
    /// </summary>
    public void CheckHelp(HelpState state, Action onShow = null, Action onSkip = null)
    {
        GameMain main = GameMain.GetInstance();
        if (main.isCompleteNoviceGuide)
        {
            onSkip?.Invoke();
            return;
        }
        // The array order must follow the enum. HelpStep1 (0) lights the first button, and
        // HelpOver (3) matches no index, so it hides all three.
        GameObject[] guides = { main.accelerateVideoGuideBtn, main.multipleGetRewardGuideBtn, main.redPacketSureGuideBtn };
        for (int i = 0; i < guides.Length; i++)
        {
            guides[i].SetActive(i == (int)state);
        }
        if (state == HelpState.HelpStep3)
        {
            //蛋下好了，领新手红包
            GameCtrl.GetInstance().OpenPacketRewardUI(1, null);
        }
        else if (state == HelpState.HelpOver)
        {
            main.isCompleteNoviceGuide = true;
            GameCtrl.GetInstance().accelerateUI.ShowAccGuideBtn(true);
        }
        onShow?.Invoke();
    }
}
