/*
 * Init takes the Text's current string and blanks it, then reveals one more character every
 * charInterval seconds until the whole string shows.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 打字机效果：同一物体上的 Text 一个字一个字地显示
/// </summary>
[RequireComponent(typeof(Text))]
public class TypewriterEffect : MonoBehaviour
{
    public float charInterval = 0.1f;

    private Text text;
    private string content;
    private int count;

    public void Init()
    {
        text = GetComponent<Text>();
        content = text.text;
        count = 0;
        text.text = "";
        // Empty text starts no timer, because ShowNextChar would call Substring(0, 1) on an empty
        // string and throw.
        if (content.Length > 0)
        {
            InvokeRepeating("ShowNextChar", charInterval, charInterval);
        }
    }

    private void ShowNextChar()
    {
        count++;
        text.text = content.Substring(0, count);
        if (count == content.Length)
        {
            CancelInvoke("ShowNextChar");
        }
    }
}
