/*
 * Builds a string from fixed segments joined by AA, appends it four more times with a | and the
 * getKEY value added each time, and exposes the first two segments through getVal1 and getVal2.
 */
using UnityEngine;
public class NetAes : MonoBehaviour
{
    public static System.Text.StringBuilder getStr()
    {
        System.Text.StringBuilder str = new System.Text.StringBuilder();
        string part = "val1_placeholder" + "AA" + "val2_placeholder" + "AA" + "val3_placeholder" + "AA" + "val4_placeholder" + "AA" + "val5_placeholder";
        str.Append(part);
        string key = getKEY();
        part = part + "|" + key;
        str.Append(part);
        part = part + "|" + key;
        str.Append(part);
        part = part + "|" + key;
        str.Append(part);
        part = part + "|" + key;
        str.Append(part);
        return str;
    }

    private static string getKEY()
    {
        return "key_placeholder";
    }

    public static string getVal1()
    {
        // Each AA becomes A before splitting on every A, so index 0 is the text before the first
        // separator.
        return getStr().ToString().Replace("AA", "A").Split('A')[0];
    }

    public static string getVal2()
    {
        return getStr().ToString().Replace("AA", "A").Split('A')[1];
    }

}
