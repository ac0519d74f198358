/*
 * Sets up and refreshes the accelerate-lay panel. Init loads the egg config and accelerate
 * rewards, sets the slider from remaining grow time and then calls RefreshGrowTime.
 * RefreshGrowTime refreshes lay progress and, while the novice guide is incomplete, shows the
 * guide egg once grow time reaches zero.
 */
using UnityEngine;

/// <summary>
/// 加速下蛋面板：下蛋进度和能量条
/// </summary>
public class AccelerateUI : MonoBehaviour
{
    public GameObject accGuideBtn;

    public void Init(GameData.Config config, bool isLogin)
    {
        AccelerateManager.GetInstance().InitEggConfigInfo(isLogin);
        AccelerateManager.GetInstance().InitEggAccelerateRewards(isLogin);
        GameMain.GetInstance().SetSliderValue(1 - config.egg_now_grow_time / config.egg_grow_time);
        RefreshGrowTime();
    }

    /// <summary>
    /// 刷新进度；能量条由飞过去的能量推动（GameMain.EnergySliderRun）
    /// </summary>
    public void RefreshGrowTime()
    {
        GameMain.GetInstance().RefreshLayProgress();
        //新手引导的蛋长好了
        if (!GameMain.GetInstance().isCompleteNoviceGuide && GameMain.GetInstance().GetGameData().config.egg_now_grow_time <= 0)
        {
            GameMain.GetInstance().GuideShowEgg();
        }
    }

    public void ShowAccGuideBtn(bool isCompleteNoviceGuide)
    {
        accGuideBtn.SetActive(!isCompleteNoviceGuide);
    }
}
