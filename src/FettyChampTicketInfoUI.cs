/*
 * Lists the ticket count for each prize tier of the Fetty championship on each enable.
 */
using UnityEngine;

public class FettyChampTicketInfoUI : MonoBehaviour
{
    [SerializeField]
    private System.Collections.Generic.List<UILabel> ticketLabels;

    void OnEnable()
    {
        Repaint();
    }

    private void Repaint()
    {
        if ( !Championship.isFettyChamp)
            return;
        for (int i = 0; i < ticketLabels.Count; ++i)
        {
            // Label i shows prize i, so there must be at least as many prizes as labels; 3 tickets
            // read as x3.
            ticketLabels[i].text = string.Format("x{0}", Championship.Instance.Status.Prizes[i].Tickets);
        }
    }

}
