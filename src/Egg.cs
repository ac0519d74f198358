using UnityEngine;

/// <summary>
/// 蛋格子：空格子不显示，成熟的蛋加入 GameMain 的成熟列表
/// </summary>
public class Egg : MonoBehaviour
{
    public GameObject effect1; //摇摆的蛋

    private bool isRipe = false;

    public void InitData(GameData.EggItem eggItem)
    {
        bool ripe = eggItem.egg_type == GameData.EggType.Peach1 || eggItem.egg_type == GameData.EggType.Peach2;
        gameObject.SetActive(ripe);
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
}
