/*
 * Shows the key code of the latest keyboard event in a GUIText. If none is assigned, it uses the
 * one on the same object.
 */
using UnityEngine;

public class KeyScanner : MonoBehaviour
{
    public GUIText labelText;

    void Start()
    {
        if (labelText == null)
        {
            labelText = this.gameObject.GetComponent<GUIText>();
        }
    }

    void Update()
    {

    }

    void OnGUI()
    {
        if (Event.current.isKey)
        {
            labelText.text = Event.current.keyCode.ToString();
        }
    }
}
