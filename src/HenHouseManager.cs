/*
 * A lazily created singleton whose constructor fills henHouses with ten randomly generated
 * HenHouseInfo entries; HenHouseUI reads that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class HenHouseManager
{
    private static HenHouseManager instance;
    public static HenHouseManager GetInstance()
    {
        if (instance == null)
        {
            instance = new HenHouseManager();
        }
        return instance;
    }

    public List<HenHouseInfo> henHouses = new List<HenHouseInfo>();

    public HenHouseManager()
    {
        InitHenHouseManager();
    }

    public void InitHenHouseManager()
    {
        for (int i = 0; i < 10; i++)
        {
            HenHouseInfo henHouseInfo = new HenHouseInfo();
            henHouseInfo.curLv = i + 1;
            // Appending "0" to the level gives ten times the level, so level 3 needs 30.
            henHouseInfo.condition = int.Parse(henHouseInfo.curLv.ToString() + "0");
            // Random.Range with ints excludes the max, so progress runs from 0 to condition minus
            // 1 and never reaches it. State is 0, 1 or 2.
            henHouseInfo.completePress = Random.Range(0, henHouseInfo.condition);
            henHouseInfo.money = Random.Range(0f, 10f).ToString("0.00");
            henHouseInfo.state = Random.Range(0, 3);

            henHouses.Add(henHouseInfo);
        }
    }

}

public class HenHouseInfo
{
    public int curLv;
    public int condition;
    public int completePress;
    public string money;
    public int state;
}
