/*
 * Popup whose button exits the application through Application.Quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupQuit : PopupBase {
    public void Btn_QUIT() {
        Application.Quit();
    }
}
