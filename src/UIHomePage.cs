/*
 * When the home page starts, it runs Init from the typewriter base class.
 */
using UnityEngine;

public class UIHomePage : TypewriterEffect
{
    void Start()
    {
        base.Init();
    }
    private void Update()
    {

    }
}
