using UnityEngine;

/// <summary>
/// Withdraw list item with no behaviour of its own yet.
/// </summary>
public class CashOutItem : MonoBehaviour
{
  

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
