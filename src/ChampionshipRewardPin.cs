/*
 * Shows the reward pin only for a top 1 percent winner whose championship code has arrived,
 * checking again each time the object is enabled.
 */
using UnityEngine;

public class ChampionshipRewardPin : MonoBehaviour
{
    [SerializeField]
    private GameObject root;

    private void OnEnable()
    {
        Repaint();
    }

    void Repaint()
    {
        root.SetActive(ChampionshipPrizeManager.isTop1PercentWinner()
            && ChampionshipPrizeManager.isRecievedChampCode());
    }
}
