/*
 * Level-up popup. It plays the upgrade sound, asks MainGame.GetNextLevel which level follows the
 * profile's completed position, and shows text naming that level's picker. Closing it, by button
 * or back key, hides it and then calls the optional close_action delegate set by the caller.
 */
using UnityEngine;
public class PopupLevelUp : PopupBase {
    public UnityEngine.UI.Image img_badge;
    public UnityEngine.UI.Text txt_content;

    public CLoseAction close_action;

    [wuxingogo.Runtime.XAttribute]
    public void ShowLevelUp(int completedPickerInd) {
        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID14_upgrade);
        int ind_pick = 0;
        int ind_pack = 0;
        int ind_level = 0;
        Profile p = OverallScript.self.profile;
        // Only ind_pick feeds the message. The pack and level indices are received and not used
        // further.
        MainGame.GetNextLevel(p.comp_picker, p.comp_pack, p.comp_level, out ind_pick, out ind_pack, out ind_level);
        SD_Picker next_picker = StaticData.self.TryGetPicker(ind_pick);
        string content = string.Format(LanguageSetting.Inst.LevelUpInfo, next_picker.name);
        txt_content.text = content;
        // The popup is shown only after txt_content is filled, so it opens with the final text.
        Show();
    }

    /// <summary>
    /// Hides the popup, then runs close_action when there is one.
    /// </summary>
    public void OnBtnClose() {
        Hide();
        if (close_action != null) {
            close_action();
        }
    }

    public override void OnBackBtn() {
        OnBtnClose();
    }


    /// <summary>
    /// Signature of the callback that OnBtnClose invokes after hiding.
    /// </summary>
    public delegate void CLoseAction();
}
