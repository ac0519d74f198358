/*
 * Lists every hen house from HenHouseManager by reusing a pool of instantiated HenHouseItem rows.
 * New rows are created only when the data outgrows the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HenHouseUI : MonoBehaviour
{
    public Text curHouseLevelText;

    public HenHouseItem henHouseItem;
    public Transform parent;
    public Button closeBtn;

    private List<HenHouseItem> henHouseList = new List<HenHouseItem>();

    // Start is called before the first frame update
    void Start()
    {
        closeBtn.onClick.AddListener(OnClickCloseBtn);
    }

    private void OnClickCloseBtn()
    {
        GameCtrl.GetInstance().CloseHenHouseUI();
    }

    public void InitUI()
    {
        // Every pooled row is hidden first, so rows beyond the current data count stay hidden.
        HideHenHouseItem();
        List<HenHouseInfo> henHouses = HenHouseManager.GetInstance().henHouses;
        for (int i = 0; i < henHouses.Count; i++)
        {
            // With 4 pooled rows and 10 entries, rows 0 to 3 are reactivated and refilled. Six new
            // rows are instantiated under parent and added to the pool.
            if ((i + 1) > henHouseList.Count)
            {
                HenHouseItem item = Instantiate(henHouseItem, parent);
                item.InitUI(henHouses[i]);
                henHouseList.Add(item);
            }
            else
            {
                henHouseList[i].gameObject.SetActive(true);
                henHouseList[i].InitUI(henHouses[i]);
            }
        }
    }

    void HideHenHouseItem()
    {
        for (int i = 0; i < henHouseList.Count; i++)
        {
            henHouseList[i].gameObject.SetActive(false);
        }
    }

}
