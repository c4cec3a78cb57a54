/*
 * Listens for cars being added or upgraded to race type. Once rating updates finish, it pushes a
 * screen that shows that car, unless an upgrade popup is already in the screen stack.
 */
using System.Collections;
using UnityEngine;

public class GetRaceTypeCarListener : MonoBehaviour
{
    private void Start()
    {
        // Keeps the object across scene loads, so its event subscriptions outlive the scene that
        // created it.
        DontDestroyOnLoad(gameObject);
        Settings.Instance.OnAddCar += ShowPopup;
        Settings.Instance.OnUpgradeCarToRace += ShowPopup;
    }

    private void ShowPopup(string carName)
    {
        StartCoroutine(WaitAndShow(carName));
    }

    private IEnumerator WaitAndShow(string carName)
    {
        yield return null;

        while (Settings.Instance.IsRatingUpdating)
            yield return null;

        if (ScreenController.instance.ScreenInStack<NewCarUpgradePopup>())
            yield break;

        var screen = ScreenController.instance.PushScreen<GetRaceTypeCarScreen>(hideOtherScreens: true);

        screen.Repaint(carName);
    }
}
