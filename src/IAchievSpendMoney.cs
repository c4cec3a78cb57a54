/// <summary>
/// Callback receiving the price and spend type whenever money is spent.
/// </summary>
public interface IAchievSpendMoney
{
    void OnSpendMoney(Money price, Money.SpendType spendType);
}
