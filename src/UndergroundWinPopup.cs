/*
 * Fills the win popup's money label with the tournament's money reward, removing the dollar sign
 * after formatting, so 1500 shows as 1,500.
 */
using System;
using UnityEngine;

public class UndergroundWinPopup : IScreen
{
    [SerializeField]
    UILabel    money;
    [SerializeField]
    string     moneyFormat = "${0:#,#}";

    void OnEnable()
    {
        if (Tournament.current)
        {
            var pr = Tournament.current.GetMoneyReward();

            money.text = String.Format(moneyFormat, pr).Replace("$", string.Empty);
        }
    }
}
