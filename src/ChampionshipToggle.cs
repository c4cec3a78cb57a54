/*
 * Switches one stage toggle between its in-progress look, with the car class label shown, and its
 * completed look, with the on object shown instead.
 */
using UnityEngine;

public class ChampionshipToggle : MonoBehaviour
{
    [SerializeField]
    private GameObject onGameObject;

    [SerializeField]
    private CarClassLabel carClassLabel;

    public void Show(InfoCarData.CarClass carClass)
    {
        show(true);

        carClassLabel.carClass = carClass;
    }

    public void Complete()
    {
        show(false);
    }

    /// <summary>
    /// A state of true hides onGameObject and shows the class label; false does the reverse.
    /// </summary>
    private void show(bool state)
    {
        onGameObject.SetActive(!state);

        carClassLabel.gameObject.SetActive(state);
    }

    /// <summary>
    /// Runs in the editor to flag unassigned references early.
    /// </summary>
    private void OnValidate()
    {
        ObjectExtensions.MustBeNotNull(onGameObject, "on is null!");

        ObjectExtensions.MustBeNotNull(carClassLabel, "onCarClass is null!");
    }
}
