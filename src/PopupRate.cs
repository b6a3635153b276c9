/*
 * Rating prompt. Like and No both set rate_done and save the profile. Like clears hide_rate and
 * opens the store link. No sets hide_rate, which also makes the settings Rate Us button do
 * nothing. "Think" only closes the popup and leaves the flags unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupRate : PopupBase {
    public void OnBtn_Like() {
        Hide();
        OverallScript.self.profile.rate_done = true;
        OverallScript.self.profile.hide_rate = false;
        OverallScript.self.profile.SaveGame();
        Application.OpenURL(ConstData.GetUrlLink());
    }

    public void OnBtn_Think() {
        Hide();
    }

    public void OnBtn_No() {
        Hide();
        OverallScript.self.profile.rate_done = true;
        OverallScript.self.profile.hide_rate = true;
        OverallScript.self.profile.SaveGame();
    }

}
