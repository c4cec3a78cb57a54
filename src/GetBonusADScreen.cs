/*
 * Popup that shows the icon for a granted reward and closes itself when OK is pressed.
 */
using UnityEngine;
public class GetBonusADScreen : IScreen
{
    public GameObject money;
    public GameObject premium;
    public GameObject upgradePart;
    public GameObject fuel;
	public UIButton okButton;

    void Awake()
    {     
        okButton.onClick.Add(new EventDelegate(delegate() {
				PopMe();
			}));
    }
    
    
    /// <summary>
    /// Shows only the icon matching the reward type. Other types hide all four icons.
    /// </summary>
    private void UpdateRewardMessage(Reward reward)
    {
        money.SetActive(reward.type == Reward.Type.Money);
        premium.SetActive(reward.type == Reward.Type.Premium);
        upgradePart.SetActive(reward.type == Reward.Type.UpgradeCardRandomCategory);
        fuel.SetActive(reward.type == Reward.Type.OneGas);
    }


    public static IScreen ShowBonusScreen( Reward reward )
    {
        GetBonusADScreen screen = ScreenController.instance.GetScreenByName<GetBonusADScreen>("GetBonusAD");
		screen.UpdateRewardMessage (reward);
		return ScreenController.instance.PushScreen (screen);
    }
}
