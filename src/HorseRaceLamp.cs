/*
 * Scene singleton: Awake stores the latest instance, so GetInstance gives null before any Awake
 * has run.
 */
using UnityEngine;

/// <summary>
/// 跑马灯
/// </summary>
public class HorseRaceLamp : MonoBehaviour
{
    static HorseRaceLamp instance;

    public GameObject haloImg;

    [HideInInspector]
    public bool isOnClickPlaying = false;

    public static HorseRaceLamp GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    public void HideHaloImg()
    {
        haloImg.SetActive(false);
    }
}
