/*
 * Six shared static product records, each holding a price label plus a title and description that
 * start empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class InAppProducts
{
    public static InAppProduct_Info Gempack_100 = new InAppProduct_Info();
    public static InAppProduct_Info Gempack_600 = new InAppProduct_Info();
    public static InAppProduct_Info Gempack_1500 = new InAppProduct_Info();
    public static InAppProduct_Info Gempack_3200 = new InAppProduct_Info();
    public static InAppProduct_Info Gempack_8400 = new InAppProduct_Info();
    public static InAppProduct_Info Gempack_18000 = new InAppProduct_Info();
}

public class InAppProduct_Info
{
    public Text priceInApp_Text;

    public string title = string.Empty;
    public string descr = string.Empty;

    public void Init(Transform tr_inapp)
    {
        // Transform.Find looks up the named child; if there is none it returns null and
        // GetComponent throws.
        priceInApp_Text = tr_inapp.Find("Gem_InApp_Price_Txt").GetComponent<Text>();
    }
}
