/*
 * Displays the player's common money, premium money or extra fuel count, chosen by type, on
 * several labels at once. Update polls its source values each frame and rebuilds the text only
 * when one changes. The money shown is Settings.Instance.fund plus a static fakeDelta that
 * AddDelta accumulates. Backgrounds hide when the text is empty, and a rise over the last shown
 * value fires the fx animator.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerDataLabel : MonoBehaviour {
    public enum Type
    {
        Money,
        Premium,
        OverFuel
    };

	public List<UILabel> labels = new List<UILabel>();
    public List<GameObject> bkgs = new List<GameObject>();

    public Type type;
    public Animator fxAnimator;

	Money playerMoney = new Money();
    /// <summary>
    /// Shared by every instance. Each instance keeps its own myFake to detect when the shared delta
    /// changes.
    /// </summary>
    static public Money fakeDelta = new Money();
    Money myFake;

    int gasAmount;
    int gasExtra;

    /// <summary>
    /// -1 marks that nothing has been shown yet, so the first UpdateText never plays the effect.
    /// </summary>
    double lastValue = -1;

    static public void AddDelta(Money delta)
    {
        fakeDelta += delta;
    }

	void Start () {
        // Update runs first so the cached values are loaded before the first text is built.
        Update();
		UpdateText();
	}

	void Update () {
        if(type == Type.OverFuel)
        {
            int n = InfoCarData.instance.gasData.GetAmountInt();

            if (gasAmount != n || gasExtra != Settings.Instance.profile.Inventory.AdditionalGasSlots)
            {
                
                gasAmount = n;
                gasExtra = Settings.Instance.profile.Inventory.AdditionalGasSlots;
                UpdateText();
            }
            return;
        }
        
        if(myFake != fakeDelta || playerMoney != Settings.Instance.fund)
        {
            playerMoney = Settings.Instance.fund;
            myFake = fakeDelta;
            UpdateText();
        }
	}

	void UpdateText()
    {
        string r = string.Empty;
        double dif = 0;

        if (type == Type.OverFuel)
        {
            // Fuel above the regular capacity. For example, gasAmount 12, maxGasAmount 10 and
            // gasExtra 3 give 12 - (10 - 3) = 5, clamped to 0..99 and shown as "+5/3". With no
            // extra slots and n = 0, the text stays empty.
            int n = Mathf.Clamp(gasAmount - (InfoCarData.instance.gasData.maxGasAmount - gasExtra), 0, 99);

            if (gasExtra > 0)
                r = string.Format("+{0}/{1}", n, gasExtra);
            else if (n > 0)
                r = string.Format("+{0}", n);

            // The effect comparison uses the whole gas amount, not the clamped count.
            dif = gasAmount;
        }
        else
        {
            Money m = playerMoney + myFake;
            if (type == Type.Money)
            {
                r = m.ToStringCommon(false);
                dif = m.common;
            }
            else if (type == Type.Premium)
            {
                r = m.ToStringPremium(false);
                dif = m.premium;
            }
        }

        foreach (UILabel lbl in labels)
            lbl.text = r;

        foreach (GameObject bkg in bkgs)
            bkg.SetActive(r != string.Empty);

        // Only rises play the effect. For example, premium going from 10 to 15 triggers it, while
        // a drop to 8 only updates lastValue.
        if(dif > lastValue && lastValue >= 0)
        {
            PlayFx();
        }

        lastValue = dif;
    }

    void PlayFx()
    {
        if (fxAnimator)
            fxAnimator.SetTrigger("addMoney");
    }
}
