/*
 * Privacy text panel. Each enable loads Data/privacyPolicy, puts the game name in place of
 * {gamename} and hooks the close button. Each disable drops every close listener, so reopening
 * never stacks them.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrivacyPolicyUI : MonoBehaviour
{

    public Button closeBtns;
    public RectTransform content;
    public Text infoText;

    void OnEnable()
    {
        closeBtns.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().ClosePrivacyPolicyUI();
        });

        //游戏名需要替换后打开内容
        infoText.text = Resources.Load<TextAsset>("Data/privacyPolicy").text.Replace("{gamename}", "疯狂小鸡");
    }

    void OnDisable()
    {
        closeBtns.onClick.RemoveAllListeners();
    }
}
