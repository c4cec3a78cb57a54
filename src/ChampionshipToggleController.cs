/*
 * Lays out a row of stage toggles around the current index: earlier toggles are completed, the
 * current one shows its car class, and later ones are hidden. Each toggle has a dark background at
 * the same index in bkgDarkList. That background is lit for every toggle except the current one,
 * so the list needs at least as many entries as toggleList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChampionshipToggleController : MonoBehaviour
{
    [SerializeField]
    private List<ChampionshipToggle> toggleList;

    [SerializeField]
    private List<GameObject> bkgDarkList;

    /// <summary>
    /// The index must be below the toggle count. With 4 toggles and index 2, toggles 0 and 1 are
    /// completed, toggle 2 shows carClass and toggle 3 is hidden.
    /// </summary>
    public void Show(int index, InfoCarData.CarClass carClass)
    {
        activate(index, true);

        for (int i = 0; i < index; ++i)
        {
            if (i < toggleList.Count)
                Complete(i);
        }

        ShowCurrent(index, carClass);

        for (int i = index + 1; i < toggleList.Count; ++i)
        {
            Hide(i);
        }
    }

    public void HideAll()
    {
        for (int i = 0; i < toggleList.Count; ++i)
        {
            Hide(i);
        }
    }

    private void Hide(int index)
    {
        activate(index, false);
        bkgDarkList[index].SetActive(true); 
    }

    private void Complete(int index)
    {
        activate(index, true);
        toggleList[index].Complete();
        bkgDarkList[index].SetActive(true); 
    }

    private void ShowCurrent(int index, InfoCarData.CarClass carClass)
    {
        toggleList[index].Show(carClass);
        bkgDarkList[index].SetActive(false);
    }

    private void activate(int index, bool state)
    {
        toggleList[index].gameObject.SetActive(state);
    }
}
