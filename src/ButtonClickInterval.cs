/*
 * Blocks rapid repeat taps. The listener added in Awake makes the button non-interactable on each
 * click, and Invoke turns it back on intervalV seconds later (0.5 by default). Clicks in between
 * are refused as not interactable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 按钮点击间隔：点一下后 intervalV 秒内不能再点
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonClickInterval : MonoBehaviour
{
    public float intervalV = 0.5f;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClickBtn);
    }

    private void OnClickBtn()
    {
        GetComponent<Button>().interactable = false;
        Invoke("ResetInteractable", intervalV);
    }

    private void ResetInteractable()
    {
        GetComponent<Button>().interactable = true;
    }
}
