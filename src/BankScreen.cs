using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sells the money packs for real money through the store; moneyType picks whether the cash or the
/// gold packs are shown. A bought pack is paid out by the store's purchase check, not here.
/// </summary>
public class BankScreen : IScreen
{
	[Serializable]
	public class UiPack
	{
		public ShopProduct product;
		public UIButton button;
		public UILabel price;
		public UILabel amount;
	}

	/// <summary>
	/// Where the bank was opened from; sent with each purchase as its payload and with the
	/// purchase events.
	/// </summary>
	public static string Transition = string.Empty;

	public Money.Type moneyType = Money.Type.Premium;

	public GameObject commonRoot;
	public GameObject premiumRoot;
	public UIButton commonTab;
	public UIButton premiumTab;
	public UIButton closeButton;

	/// <summary>
	/// Each pack sits under the root of its money type.
	/// </summary>
	public List<UiPack> uiPacks = new List<UiPack>();

	void Awake()
	{
		commonTab.onClick.Add(new EventDelegate(() => SelectType(Money.Type.Common)));
		premiumTab.onClick.Add(new EventDelegate(() => SelectType(Money.Type.Premium)));
		closeButton.onClick.Add(new EventDelegate(PopMe));
		foreach (var ui in uiPacks)
		{
			var product = ui.product;
			ui.button.onClick.Add(new EventDelegate(() => Buy(product)));
		}
	}

	public override void Activate()
	{
		Repaint();
	}

	void SelectType(Money.Type type)
	{
		moneyType = type;
		Repaint();
	}

	void Repaint()
	{
		commonRoot.SetActive(moneyType == Money.Type.Common);
		premiumRoot.SetActive(moneyType == Money.Type.Premium);

		foreach (var ui in uiPacks)
		{
			string price = ShopDescription.GetPriceByItem(ui.product.GetItem());
			// Without a price from the store the product's default price is shown, e.g. 4.99$.
			if (string.IsNullOrEmpty(price))
				price = ui.product.defaultPrice.ToString("F2") + "$";
			ui.price.text = price;
			ui.amount.text = ui.product.premium > 0 ? Money.ToStringPremium(ui.product.premium) : Money.ToStringCommon(ui.product.common);
		}
	}

	/// <summary>
	/// Marks the coming purchase so that the next spend counts as one made after buying.
	/// </summary>
	void Buy(ShopProduct product)
	{
		Money.BeforePurchase = true;
		product.GetItem().Buy(Transition);
	}
}
