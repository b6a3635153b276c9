/*
 * Settings popup. Show refreshes the sound and music icons and resets is_for_daily to false. A
 * caller that wants the daily route must set is_for_daily after calling Show. The flip methods
 * toggle mute on OverallScript, save the profile, and redraw the icons. The navigation buttons
 * hand their panel switch to the shared cover as its action, then show the cover and switch the
 * music.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSetting : PopupBase {
    public MulSp msp_btn_sound;
    public MulSp msp_btn_music;

    public GameObject btn_recover2;

    /// <summary>
    /// Chooses the destination of the levels button: the daily panel when true, the level groups
    /// otherwise.
    /// </summary>
    public bool is_for_daily;

    public Image NoticeEnableImg;
    public Sprite NoticeEnableSprite;
    public Sprite NoticeDisableSprite;

    public override void Show(bool ani = true)
    {
        base.Show(ani);
        UpdateIcon();
        is_for_daily = false;
        // btn_recover2 is optional, so the null check lets the popup work without it.
        if (btn_recover2 != null)
            btn_recover2.SetActive(false);
    }

    public void UpdateIcon()
    {
        // Sprite index 1 marks muted and 0 marks unmuted.
        msp_btn_sound.setSprite(OverallScript.self.mute_sound ? 1 : 0);
        msp_btn_music.setSprite(OverallScript.self.mute_music ? 1 : 0);
    }

    public void FlipMusic()
    {
        OverallScript.self.SetMuteMusic(!OverallScript.self.mute_music);
        OverallScript.self.profile.SaveGame();
        UpdateIcon();
    }

    public void FlipSound()
    {
        OverallScript.self.SetMuteSound(!OverallScript.self.mute_sound);
        OverallScript.self.profile.SaveGame();
        UpdateIcon();
    }

    public void RateUs()
    {
        // Does nothing after the player has chosen "No" in the rate popup.
        if (OverallScript.self.profile.hide_rate) return;
        Application.OpenURL(ConstData.GetUrlLink());
    }

    public void OnBtn_Tolevels()
    {
        // The panel switch is not done directly. It is stored as the cover's action, and it must
        // be assigned before cover.Show.
        OverallScript.self.cover.action = () =>
        {
            OverallScript.self.uis.ReplaceGamingBg(false);
            if (!is_for_daily)
            {
                OverallScript.self.uis.SwitchPanel(OverallScript.self.uis.panelLevelGroup);
                OverallScript.self.uis.panelLevelGroup.Render_LevelGroups();
                OverallScript.self.uis.panelLevelGroup.SwitchBack();
            }
            else
            {
                OverallScript.self.uis.SwitchPanel(OverallScript.self.uis.panelDaily);
            }
        };
        OverallScript.self.cover.Show();
        OverallScript.self.SwitchMusicA();
    }

    public void OnBtn_ToMain()
    {
        OverallScript.self.cover.action = () =>
        {
            OverallScript.self.uis.ReplaceGamingBg(false);
            OverallScript.self.uis.SwitchPanel(OverallScript.self.uis.panelMain);
        };
        OverallScript.self.cover.Show();
        OverallScript.self.SwitchMusicA();
    }

    /// <summary>
    /// Swaps only the notice icon's sprite; no setting is stored here.
    /// </summary>
    public void EnableNotice(bool enable)
    {
        if(enable)
        {
            NoticeEnableImg.sprite = NoticeEnableSprite;
        }
        else
        {
            NoticeEnableImg.sprite = NoticeDisableSprite;
        }
    }
}
