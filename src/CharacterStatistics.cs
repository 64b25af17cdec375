/*
 * Shows one player statistic, chosen by the Stat string, in the Text component on the same object,
 * refreshing on each enable or whenever Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;
using My_General;

public class CharacterStatistics : MonoBehaviour
{
    public string Stat;

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        // With no PlayerInfos or stats yet, the text keeps whatever it showed before.
        if (PlayerInfos.Instance != null && PlayerInfos.Instance.MyStats != null)
        {
            if(Stat == "Level")
            {
                GetComponent<Text>().text = PlayerInfos.Instance.MyStats.RetLevel().ToString();
            }
            else if (Stat == "Exp")
            {
                // Shown as current over maximum, for example 40 of 100 as "40/100".
                GetComponent<Text>().text = PlayerInfos.Instance.MyStats.Exps.ToString() + "/" + PlayerInfos.Instance.MyStats.RetExpMax();
            }
            else if (Stat == "Coin")
            {
                GetComponent<Text>().text = PlayerInfos.Instance.MyStats.Coins.ToString();
            }
            else if (Stat == "Gem")
            {
                GetComponent<Text>().text = PlayerInfos.Instance.MyStats.Gems.ToString();
            }
            else if (Stat == "Trophy")
            {
                GetComponent<Text>().text = PlayerInfos.Instance.MyStats.TrophyPoints.ToString();
            }
            else if (Stat == "Nickname")
            {
                GetComponent<Text>().text = PlayerInfos.Instance.MyStats.Nickname;
            }
            else if (Stat == "Crown")
            {
                // Crowns are capped at CrownsLimit: 14 crowns with a limit of 10 show "10/10", and
                // 7 show "7/10"; 10 is passed as the second argument of each lookup.
                if (PlayerInfos.Instance.MyStats.CrownPoints > PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10))
                {
                    GetComponent<Text>().text = PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10) + "/" +
                                                PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10);
                }
                else
                {
                    GetComponent<Text>().text = PlayerInfos.Instance.MyStats.CrownPoints.ToString() + "/" +
                                            PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10);
                }
            }
            else
            {
                // Any other Stat is used as a key into the general stats, with an empty string as
                // the second argument.
                GetComponent<Text>().text = PlayerInfos.Instance.MyGeneralStats.RetValue(Stat, string.Empty);
            }
        }

    }
}
