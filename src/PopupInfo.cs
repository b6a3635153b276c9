/*
 * Sets the message text, then shows the popup with the default animation.
 */
using UnityEngine;
using UnityEngine.UI;
public class PopupInfo : PopupBase
{
    public Text txt;

    public void Show(string text)
    {
        txt.text = text;
        Show();
    }
}
