/*
 * Egg-smashing panel for a grateful red packet. Each tap raises value by one, sets the bar to
 * value/8 and restarts a decay coroutine that removes one point per second. When value reaches a
 * random target from 3 to 6 an ad video is requested, and reaching 8 closes the panel with a
 * toast. A successful video posts the claim to game/egg/gainsell when InitData supplied params, or
 * to game/packet/reward otherwise. It then opens ReceiveCompleteUI in its special layout and
 * closes this panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class RedPackeGratefulUI : MonoBehaviour
{
    public Scrollbar scrollbar;
    private int value = 0;
    public Button addBtn;
    public Button giveupBtn;
    public Text extraText;
    int randomValue;
    public Image eggImg;
    public Image eggImg2;
    public Sprite[] goldEggSprite;
    public Animator animator;
    public Animator animator2;

    UIParams _uiParams;

    private void Start()
    {
        addBtn.onClick.AddListener(OnClickEnergy);
        giveupBtn.onClick.AddListener(OnClickGiveupBtn);

        extraText.text = GameMain.GetInstance().GetGameData().gameConfig.grateful_config.reward.ToString();
    }

    private void OnClickGiveupBtn()
    {
        GameCtrl.GetInstance().CloseRedPakcetGratefulUI();
    }

    private void OnEnable()
    {
        // Every open resets progress, restores sprite index 2 and the first egg image, and draws a
        // new target. Random.Range(3, 7) with ints gives 3 to 6.
        scrollbar.size = 0;
        value = 0;

        eggImg.sprite = goldEggSprite[2];
        randomValue = UnityEngine.Random.Range(3, 7);
        eggImg.gameObject.SetActive(true);
        animator.enabled = false;
        eggImg2.gameObject.SetActive(false);
        animator.enabled = false;
    }

    private void OnDisable()
    {
        _uiParams = null;
    }

    //弹窗必备接口
    public void InitData(UIParams uiParams)
    {
        _uiParams = uiParams;
    }

    public void OnClickEnergy()
    {
        // The first tap from zero plays smashEgg, and a second later SwapEggImg switches to the
        // second egg image. Later taps replay smashEgg1 on animator2, with Update(0) applying it
        // at once.
        if (value == 0)
        {
            animator.enabled = true;
            animator.Play("smashEgg");
            StartCoroutine("SwapEggImg");
        }
        else
        {
            animator2.enabled = true;
            animator2.Play("smashEgg1");
            animator2.Update(0);
        }

        value++;
        // After 3 taps the bar is 3/8 = 0.375.
        scrollbar.size = (value / 8.0f);

        // Stopping before starting keeps a single decay loop, so each tap restarts the one-second
        // wait.
        StopCoroutine("ReduceEnergy");
        StartCoroutine("ReduceEnergy");

        // With target 4, four taps within a second of each other request the ad video with pos
        // grateful. No failure callback is given.
        if (value == randomValue)
        {
            JSONObject reqAD = new JSONObject();
            reqAD.AddField("pos", "grateful");

            //执行视频奖励
            MySentManager.GetInstance().ADVideo(reqAD, VideoRedPacketSuccess, null);
        }
        else if (value == 8)
        {
            GameCtrl.GetInstance().CloseRedPakcetGratefulUI();
            GameCtrl.GetInstance().OpenToastUI("暂无广告播放!!!", "");
        }
    }

    /// <summary>
    /// Runs after the video succeeds. The claim request is sent, and SetWindFallTimeInterval is
    /// called at once without waiting for the response.
    /// </summary>
    private void VideoRedPacketSuccess(JSONObject json)
    {
        // Base fields are packet_type 5 and reward_times 1, plus the ad's reward as cost when the
        // video result carries one.
        JSONObject reqJSON = new JSONObject();
        reqJSON.AddField("token", GameMain.GetInstance().GetGameData().playerInfo.token);
        reqJSON.AddField("uid", GameMain.GetInstance().GetGameData().playerInfo.uid);
        reqJSON.AddField("packet_type", 5);
        reqJSON.AddField("reward_times", 1);

        if (json.HasField("reward"))
        {
            reqJSON.AddField("cost", json["reward"]);
        }

        //来自外部游戏
        if (_uiParams != null)
        {
            // Kept for the callback: closing the panel meanwhile clears _uiParams.
            UIParams uiParams = _uiParams;
            reqJSON.AddField("pos", _uiParams.pos);
            reqJSON.AddField("egg_type", 5); //感恩红包
            reqJSON.AddField("is_ad", true); //感恩红包
            if (json.HasField("reward"))
            {
                reqJSON.AddField("cost", json["reward"]);
            }

            // Success requires a response with code 0. It then shows the ad reward if present,
            // else data.sold_packet, passes sellSuccess and the response to the caller's close
            // handler, and closes. Any other code or a request error closes the panel with a
            // toast.
            MySentManager.GetInstance().PostRequest("game/egg/gainsell", reqJSON, (jo) =>
            {
                if (jo != null && jo["code"].ToInt() == 0)
                {
                    Debug.Log("---------------------Redpacket - jo " + jo);
                    //奖励示例
                    if (json.HasField("reward"))
                    {
                        GameCtrl.GetInstance().OpenReceiveCompleteUI(json["reward"].ToString(), true);
                    }
                    else
                    {
                        GameCtrl.GetInstance().OpenReceiveCompleteUI(jo["data"]["sold_packet"].ToString(), true);
                    }

                    uiParams._closeHandler(AppleCollectUICloseType.sellSuccess, jo);
                    GameCtrl.GetInstance().CloseRedPakcetGratefulUI();
                }
                else
                {
                    GameCtrl.GetInstance().CloseRedPakcetGratefulUI();
                    GameMain.GetInstance().OpenToast();
                }
            }, error =>
            {
                GameCtrl.GetInstance().CloseRedPakcetGratefulUI();
                GameMain.GetInstance().OpenToast();
            });
        }
        //来自游戏内部
        else
        {
            // Here the panel closes as soon as any response arrives. On code 0 it then shows the
            // ad reward or data.price; otherwise it shows a toast.
            MySentManager.GetInstance().PostRequest("game/packet/reward", reqJSON, (res) =>
            {
                GameCtrl.GetInstance().CloseRedPakcetGratefulUI();

                if (res != null && res["code"].ToInt() == 0)
                {
                    //奖励示例
                    if (json.HasField("reward"))
                    {
                        GameCtrl.GetInstance().OpenReceiveCompleteUI(json["reward"].ToString(), true);
                    }
                    else
                    {
                        GameCtrl.GetInstance().OpenReceiveCompleteUI(res["data"]["price"].ToString(), true);
                    }
                }
                else
                {
                    GameMain.GetInstance().OpenToast();
                }
            }, error =>
            {
                GameCtrl.GetInstance().CloseRedPakcetGratefulUI();
                GameMain.GetInstance().OpenToast();
            });
        }

        //设定下次时间
        GameMain.GetInstance().SetWindFallTimeInterval(null);
    }


    private IEnumerator ReduceEnergy()
    {
        // Decay loop: removes one point per second until zero, disabling both animators at each
        // step. At zero both egg images return to sprite 2, with the first one shown.
        while (value > 0)
        {
            yield return new WaitForSeconds(1);
            value--;
            Debug.Log("-" + value);
            scrollbar.size = (value / 8.0f);
            animator.enabled = false;
            animator2.enabled = false;
        }
        StopCoroutine("ReduceEnergy");
        eggImg.gameObject.SetActive(true);
        eggImg2.gameObject.SetActive(false);
        eggImg.sprite = goldEggSprite[2];
        eggImg2.sprite = goldEggSprite[2];
        animator.enabled = false;
        animator2.enabled = false;
    }

    IEnumerator SwapEggImg()
    {
        // One second after the first tap, the first egg image is hidden and the second is shown.
        yield return new WaitForSeconds(1);
        eggImg.gameObject.SetActive(false);
        animator.enabled = false;
        eggImg2.gameObject.SetActive(true);
        animator.enabled = true;
        StopCoroutine("SwapEggImg");
    }
}
