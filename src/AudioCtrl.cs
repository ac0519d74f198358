/*
 * Keeps one AudioCtrl reachable through GetInstance, which is null until an Awake has run. Awake
 * records the latest instance and keeps its object across scene loads, and PlaySellAppleAudio
 * plays the assigned clip once on the required AudioSource.
 */
using UnityEngine;

/// <summary>
/// 音效，预制体 Prefabs/Audio/AudioCtrl，切换场景时保留
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioCtrl : MonoBehaviour
{
    static AudioCtrl instance;

    public AudioClip sellAppleClip;

    public static AudioCtrl GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlaySellAppleAudio()
    {
        GetComponent<AudioSource>().PlayOneShot(sellAppleClip);
    }
}
