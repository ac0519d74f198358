/*
 * Plays short UI tweens and runs each callback when its tween ends. Fly moves an object linearly
 * between two points and hides it on completion; coins, eggs and energy all use it. The text
 * effect raises "+num" by 50 over 0.8 seconds. Targets come from GameMain's red packet text and
 * energy transform, so GameMain must be set up first. Each effect reuses one object, repositioned
 * on every call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特效：飞金币/飞蛋、加金币文字、能量释放、能量飞向能量条。回调在动画结束时执行。
/// </summary>
public class EffectsManager : MonoBehaviour
{
    static EffectsManager instance;

    public GameObject flyCoin;
    public GameObject flyEgg;
    public Text addCoinText;
    public GameObject energyRelease;
    public GameObject energyFly;

    public static EffectsManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        // GetInstance returns this most recently woken manager, and null before any Awake.
        instance = this;
    }

    /// <summary>
    /// 从 from 飞到红包数字
    /// </summary>
    public void PlayFlyEggOrCoin(Vector3 from, bool isCoin, Action onComplete)
    {
        Fly(isCoin ? flyCoin : flyEgg, from, GameMain.GetInstance().redPacketText.transform.position, 0.5f, onComplete);
    }

    public void PlayAddCoinTextEffect(int num, Action onComplete = null)
    {
        PlayAddCoinTextEffect(GameMain.GetInstance().redPacketText.transform, num, onComplete);
    }

    public void PlayAddCoinTextEffect(Transform target, int num)
    {
        PlayAddCoinTextEffect(target, num, null);
    }

    private void PlayAddCoinTextEffect(Transform target, int num, Action onComplete)
    {
        GameObject textObj = addCoinText.gameObject;
        addCoinText.text = "+" + num;
        // The text starts at the target's world position and then rises 50 units in local y.
        textObj.transform.position = target.position;
        textObj.SetActive(true);
        textObj.LeanMoveLocalY(textObj.transform.localPosition.y + 50, 0.8f).setOnComplete(() => {
            textObj.SetActive(false);
            onComplete?.Invoke();
        });
    }

    public void PlayEnergyReleaseAni(Vector3 pos)
    {
        energyRelease.transform.position = pos;
        // Grows from zero to full scale over 0.3 seconds, then hides.
        energyRelease.transform.localScale = Vector3.zero;
        energyRelease.SetActive(true);
        LeanTween.scale(energyRelease, Vector3.one, 0.3f).setOnComplete(() => {
            energyRelease.SetActive(false);
        });
    }

    /// <summary>
    /// 能量从 from 飞到能量条
    /// </summary>
    public void MoveToAccelerateSlider(Vector3 scale, Vector3 from, Action onComplete)
    {
        // The caller's scale is applied before the flight and left in place afterwards.
        energyFly.transform.localScale = scale;
        Fly(energyFly, from, GameMain.GetInstance().energyTrans.position, 1f, onComplete);
    }

    private void Fly(GameObject go, Vector3 from, Vector3 to, float time, Action onComplete)
    {
        go.transform.position = from;
        go.SetActive(true);
        LeanTween.value(go, (t) => {
            // t runs from 0 to 1 over the given time; halfway through a 1 second flight the object
            // is at the midpoint.
            go.transform.position = Vector3.Lerp(from, to, t);
        }, 0f, 1f, time).setOnComplete(() => {
            go.SetActive(false);
            // Hidden before the callback, so the callback can start the same effect again.
            onComplete?.Invoke();
        });
    }
}
