/*
 * Static helpers whose only shared state is eventKey, the counter behind GetEventKay.
 */
using System.Collections.Generic;
using UnityEngine;

public class Constant
{
    //看完不上报 eCPM 的广告位
    private static readonly List<string> specialADPos = new List<string> { "bubble" };

    private static int eventKey = 0;

    /// <summary>
    /// 回调的 key，每次都不一样
    /// </summary>
    public static string GetEventKay()
    {
        // Increments before use, so the first key is "event_1", then "event_2".
        eventKey++;
        return "event_" + eventKey;
    }

    /// <summary>
    /// 秒 → mm:ss
    /// </summary>
    public static string FormatTime(int seconds)
    {
        // 125 gives "02:05"; minutes are not capped, so 3600 gives "60:00".
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// 按权重随机一个下标
    /// </summary>
    public static int GetIndex(List<int> weights)
    {
        int total = 0;
        foreach (int weight in weights)
        {
            total += weight;
        }
        // The integer Range excludes total. For weights 1 and 3 the total is 4: value 0 picks
        // index 0 and values 1 to 3 pick index 1. An empty list falls through to 0.
        int value = Random.Range(0, total);
        for (int i = 0; i < weights.Count; i++)
        {
            if (value < weights[i])
            {
                return i;
            }
            value -= weights[i];
        }
        return 0;
    }

    /// <summary>
    /// 左右摇摆一下
    /// </summary>
    public static void StartSwayAnimation(GameObject go)
    {
        LeanTween.value(go, (f) => {
            // One sine over 4π gives two full swings of up to 10 degrees during the 0.6 second
            // tween; rotation is reset to identity when it ends.
            go.transform.rotation = Quaternion.Euler(0, 0, Mathf.Sin(f * Mathf.PI * 4) * 10);
        }, 0f, 1f, 0.6f).setOnComplete(() => {
            go.transform.rotation = Quaternion.identity;
        });
    }

    /// <summary>
    /// pos 是 JSON 文本，带引号
    /// </summary>
    public static bool ADVideoIsSpecial(string pos)
    {
        // Trims the quotes so the JSON text "\"bubble\"" matches "bubble".
        return specialADPos.Contains(pos.Trim('"'));
    }
}
