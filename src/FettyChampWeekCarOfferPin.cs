/*
 * Shows an offer marker while the Fetty championship runs, its tutorial has been passed and the
 * current week car is not owned.
 */
using UnityEngine;

public class FettyChampWeekCarOfferPin : MonoBehaviour
{
    [SerializeField] 
    private GameObject root;

    void OnEnable()
    {
        Repaint();
    }

    private void Repaint()
    {
        // Because of the && order, the Fetty settings are read only when a Fetty championship is
        // on.
        root.SetActive(Championship.isFettyChamp && Championship.TutorPassed &&
                       !Settings.Instance.HasCar(Championship.fettyChampSettings.currentWeekCar.id));
    }
}
