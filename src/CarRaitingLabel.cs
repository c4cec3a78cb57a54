/*
 * Shows a rating across two labels, with the whole part on the left and the first decimal digit on
 * the right, for example 6.35 as 6 and 3. It repaints on every set and on enable, and either label
 * may be left unassigned.
 */
using UnityEngine;

public class CarRaitingLabel : MonoBehaviour
{
    public UILabel left;
    public UILabel right;

    private float _rating;
    public float rating
    {
        get { return _rating; }
        set { 
            _rating = value;
            Repaint();
        }
    }

    private void OnEnable()
    {
        Repaint();
    }

    private void Repaint()
    {
        if(left)
        {
            left.text = Mathf.FloorToInt(rating).ToString();
        }

        if(right)
        {
            right.text = Mathf.FloorToInt((rating - Mathf.FloorToInt(rating)) * 10).ToString();
        }
    }
}
