/*
 * Shows at most one icon from placeIconList. When the player is rated it uses the championship's
 * currentPrizeIndex; otherwise it hides all icons.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChampionshipPlaceIcon : MonoBehaviour
{

    [SerializeField]
    private List<GameObject> placeIconList;

    private Championship championship
    {
        get { return Championship.Instance; }
    }

    /// <summary>
    /// An index outside the list, such as a negative one or Count, matches no icon and so hides all
    /// of them.
    /// </summary>
    public void ShowPlaceIcon(int index)
    {
        for (int i = 0; i < placeIconList.Count; i++)
        {
            placeIconList[i].SetActive(i == index);
        }
    }

    public void HideAll()
    {
        // Count is never a valid index, so every icon is hidden.
        ShowPlaceIcon(placeIconList.Count);
    }

    public void ShowChampionshipCurrentPlace()
    {
        if (championship.isRated)
        {
            ShowPlaceIcon(championship.currentPrizeIndex);
        }
        else
        {
            HideAll();
        }
    }
}
