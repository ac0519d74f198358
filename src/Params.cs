/*
 * Lazily creates a single shared UIParams in a static field and returns it on each call.
 */
using UnityEngine;

public class Params
{
    static public UIParams _uiParams;

    static public UIParams GetParamsInstance()
    {
        if (_uiParams == null) _uiParams = new UIParams();
        return _uiParams;
    }

}
