/*
 * Each egg slot is shown only when its item is Peach1 or Peach2, and it keeps GameMain's ripe list
 * in step. InitData adds the egg when it turns ripe and removes it when it stops being ripe, using
 * isRipe to avoid duplicates. Clicking opens the grateful panel with the slot's position; a
 * sellSuccess close empties the slot and counts the egg.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 蛋格子：空格子不显示，成熟的蛋加入 GameMain 的成熟列表；点成熟的蛋打开金蛋界面卖掉它
/// </summary>
[RequireComponent(typeof(Button))]
public class Egg : MonoBehaviour
{
    public GameObject effect1; //摇摆的蛋

    private bool isRipe = false;
    private GameData.EggItem eggItem;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickEgg);
    }

    public void InitData(GameData.EggItem eggItem)
    {
        this.eggItem = eggItem;
        bool ripe = eggItem.egg_type == GameData.EggType.Peach1 || eggItem.egg_type == GameData.EggType.Peach2;
        gameObject.SetActive(ripe);
        // Only a change of state touches the list, so calling InitData twice with a ripe item adds
        // the egg once.
        if (ripe && !isRipe)
        {
            GameMain.GetInstance().AddRipeEggList(this);
        }
        else if (!ripe && isRipe)
        {
            GameMain.GetInstance().RemoveRipeEggList(this);
        }
        isRipe = ripe;
    }

    private void OnClickEgg()
    {
        UIParams uiParams = Params.GetParamsInstance();
        uiParams.pos = eggItem.pos;
        uiParams._closeHandler = (closeType, jo) => {
            //卖掉了：格子清空，计入今天的蛋数
            if (closeType == AppleCollectUICloseType.sellSuccess)
            {
                eggItem.egg_type = GameData.EggType.Space;
                // Rerunning InitData with Space hides the slot and removes it from the ripe list.
                InitData(eggItem);
                GameMain.GetInstance().eggCount++;
                // The running egg count is saved after every sale.
                PlayerPrefs.SetInt("eggCount", GameMain.GetInstance().eggCount);
            }
        };
        GameCtrl.GetInstance().OpenRedPakcetGratefulUI(uiParams);
    }
}
