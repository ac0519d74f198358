/*
 * First-run agreement panel whose four buttons agree, exit, or open the user agreement and privacy
 * policy screens.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProtectionGuidelinesUI : MonoBehaviour
{
    public Button okBtn;
    public Button exitBtn;
    public Button userAgreementBtn;
    public Button privacyPolicyBtn;

    // Start is called before the first frame update
    void Start()
    {
        // Agreeing stores isProtocolOK = 1 in PlayerPrefs, hides this panel directly and refreshes
        // all UI. Exit instead closes through GameCtrl and stores no flag.
        okBtn.onClick.AddListener(()=> {
            //同意协议
            PlayerPrefs.SetInt("isProtocolOK", 1);
            transform.gameObject.SetActive(false);
            
            GameMain.GetInstance().RefreshAllUI(null, 0f);
        });
        exitBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().CloseProtectionGuidelinesUI();

            GameMain.GetInstance().RefreshAllUI(null, 0f);
        });
        userAgreementBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().OpenUserAgreementUI();
        });
        privacyPolicyBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().OpenPrivacyPolicyUI();
        });
    }

}
