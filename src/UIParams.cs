/*
 * Plain data holder: egg price, position, grow state and a close callback that takes a close type
 * and JSON.
 */
using UnityEngine;

public class UIParams
{
    public float eggPrice;
    public int pos;
    public int growState;
    public System.Action<AppleCollectUICloseType, JSONObject> _closeHandler;
}
