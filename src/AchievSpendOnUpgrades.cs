/*
 * Accumulates the common amount of every upgrade purchase and reports it as a fraction of the
 * target common spend.
 */
using UnityEngine;

public class AchievSpendOnUpgrades : Achiev, IAchievSpendMoney {
    public float common;
    
    public void OnSpendMoney( Money price, Money.SpendType spendType  ) {
        if ( spendType == Money.SpendType.Upgrade )
            SaveData( price.common );
    }   
    
    public override float Progress() {
        return (float)GetData() / common ;
    }
}
