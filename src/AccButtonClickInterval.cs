/*
 * Subclass of ButtonClickInterval that, in Start, sets the inherited intervalV to 0.1.
 */
using UnityEngine;

/// <summary>
/// 加速按钮间隔器
/// </summary>
public class AccButtonClickInterval : ButtonClickInterval
{
    // Start is called before the first frame update
    void Start()
    {
        intervalV = 0.1f;
    }
}
