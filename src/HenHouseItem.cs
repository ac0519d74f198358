/*
 * Shows one hen house row. InitUI copies a HenHouseInfo into the level, remaining-egg, progress
 * and reward texts, picks the button sprite from its state and stores that state. The button click
 * reads the stored state and logs one of three outcomes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HenHouseItem : MonoBehaviour
{
    public Text henHouseLevelText;
    public Text conditionText;
    public Scrollbar scrollbar;
    public Text scrollBarText;
    public Button stateBtn;
    public Text moneyText;

    private int houseState;

    public Sprite[] stateSp;

    // Start is called before the first frame update
    void Start()
    {
        stateBtn.onClick.AddListener(OnClickStateBtn);
    }

    private void OnClickStateBtn()
    {
        if (houseState == 0)
        {
            Debug.Log("未完成");
        }
        else if (houseState == 1)
        {
            Debug.Log("完成 领取奖励");
        }
        else if (houseState == 2)
        {
            Debug.Log("已领取");
        }
    }

    public void InitUI(HenHouseInfo henHouseInfo)
    {
        henHouseLevelText.text = string.Format("{0}级鸡舍", henHouseInfo.curLv);
        // The remaining count is condition minus completePress. With condition 30 and
        // completePress 12, the text asks for 18 more.
        conditionText.text = string.Format("再领<color=#e51111>{0}</color>个鸡蛋可领取奖励", henHouseInfo.condition - henHouseInfo.completePress);
        // Converting to double keeps the division from truncating to 0; 12/30 gives a bar size of
        // 0.4.
        scrollbar.size = (float)(henHouseInfo.completePress / System.Convert.ToDouble(henHouseInfo.condition));
        scrollBarText.text = henHouseInfo.completePress + "/" + henHouseInfo.condition;
        moneyText.text = string.Format("{0}元", henHouseInfo.money);

        houseState = henHouseInfo.state;
        // States 0, 1 and 2 map to stateSp indexes 0 to 2. Any other state leaves the sprite as it
        // was, and the click then does nothing.
        if (henHouseInfo.state == 0)
        {
            stateBtn.GetComponent<Image>().sprite = stateSp[0];
        }
        else if (henHouseInfo.state == 1)
        {
            stateBtn.GetComponent<Image>().sprite = stateSp[1];
        }
        else if (henHouseInfo.state == 2)
        {
            stateBtn.GetComponent<Image>().sprite = stateSp[2];
        }
    }
}
