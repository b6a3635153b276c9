/*
 * Central UI controller. Init registers the six main panels, deactivates and initializes every
 * popup, builds the level-group panel and shows a loading image. SecondStart then renders the
 * level groups, may show the intro popup, switches to the main panel and fades the loader. Button
 * handlers open popups by position in the popups list or by UIPopup value. The last entry of
 * list_active_popup receives back presses, and the list's count drives the cover and ad banner.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using System.Collections.Generic;
using wuxingogo.Runtime;
using UnityEngine.UI;

public class UIScript : XMonoBehaviour
{
	public List<PanelBase> list_panels;
	public PanelMain panelMain;
	public PanelLevelGroup panelLevelGroup;
	public Panel_Daily panelDaily;
	public MainGame panelGameMain;
	public GridGame panelGameGrid;
	public PVEGame panelGamePVE;
	public PanelBase active_panel;
	public List<PopupBase> popups;
	public Image img_fakeLoad;
	public GameObject bg_bottom_tittle;
	public GameObject bg_bottom_play;
	public Text txt_coin;
	public Vector2 pos;

	[HideInInspector]
	public List<PopupBase> list_active_popup;

	public Image popup_group_cover;
	public Image mainbgImage;
	public Sprite normalBg;
	public Sprite gamingBg;

	public void Init()
	{
		list_panels = new List<PanelBase>();
		list_panels.Add(panelMain);
		list_panels.Add(panelLevelGroup);
		list_panels.Add(panelDaily);
		list_panels.Add(panelGameMain);
		list_panels.Add(panelGameGrid);
		list_panels.Add(panelGamePVE);

		list_active_popup = new List<PopupBase>();

		foreach (PopupBase p in popups)
		{
			p.gameObject.SetActive(false);
			p.Init();
		}

		// The level-group panel is built here, before any panel switch, so its groups exist when
		// SecondStart renders them.
		panelLevelGroup.gameObject.SetActive(true);
		panelLevelGroup.Init();
		panelLevelGroup.Init_LevelGroups();

		img_fakeLoad.gameObject.SetActive(true);
		bg_bottom_tittle.SetActive(true);
		bg_bottom_play.SetActive(false);
		StartCoroutine(SecondStart());
	}

	public IEnumerator SecondStart()
	{
		// Rendering waits 0.5 s while the loading image covers the screen.
		yield return new WaitForSeconds(0.5f);
		panelLevelGroup.Render_LevelGroups();

		if (OverallScript.self.profile.show_intro)
		{
			// Popup 6 opens when the profile's show_intro is set; UpdatePopupGroupCover does not
			// show the banner while it is open.
			popups[6].Show(false);
		}

		SwitchPanel(panelMain);
		UpdateCoins();
		img_fakeLoad.DOFade(0, 0.5f);
		yield return new WaitForSeconds(0.5f);
		img_fakeLoad.gameObject.SetActive(false);
	}

	public void SwitchPanel(PanelBase panel)
	{
		// Every registered panel is deactivated before the new panel's Show runs.
		foreach (PanelBase p in list_panels)
		{
			p.gameObject.SetActive(false);
		}

		active_panel = panel;
		active_panel.Show();
	}

	public void ReplaceGamingBg(bool isGaming)
	{
		if (isGaming)
		{
			mainbgImage.sprite = gamingBg;
		}
		else
		{
			mainbgImage.sprite = normalBg;
		}
	}

	public void OpenLevelPack(int picker, int pack)
	{
		panelLevelGroup.ReGen_LevelUnits(picker, pack);
		panelLevelGroup.SwitchToLevels();
	}

	public void ShowPopup(UIPopup em_popup)
	{
		// The enum value is used as the index, so the order of popups must match UIPopup.
		popups[(int)em_popup].Show(true);
	}

	public void OnBtn_ToLevelGroup()
	{
		SwitchPanel(panelLevelGroup);
		// SwitchPanel already called Show; here the groups are re-rendered and Show runs again.
		panelLevelGroup.Render_LevelGroups();
		panelLevelGroup.Show();
		bg_bottom_tittle.SetActive(false);
		bg_bottom_play.SetActive(true);
		OverallScript.self.ads.ShowBanner();
	}

	[XAttribute]
	public void OnBtn_ContinuePlay()
	{
		AnalyticManager.self.RecordMainPanelClickEvent("normal_play");
		OverallScript.self.cover.action = OverallScript.self.QuickStartLevel;
		OverallScript.self.cover.Show();
	}

	public void OnBtn_BackToPickerSelect()
	{
		// Inside a pack's level list, back returns to the pack list; otherwise it goes to the main
		// panel and hides the banner.
		if (panelLevelGroup.showingLevelSelect)
		{
			panelLevelGroup.SwitchBack();
		}
		else
		{
			SwitchPanel(panelMain);
			OverallScript.self.ads.HideBanner();
			bg_bottom_tittle.SetActive(true);
			bg_bottom_play.SetActive(false);
		}
	}

	public void OnBtn_QuitGame()
	{
		// The return to the main panel waits until the cover runs its action, but the music
		// switches at once.
		OverallScript.self.cover.action = delegate ()
		{
			ReplaceGamingBg(false);
			SwitchPanel(panelMain);
		};
		OverallScript.self.cover.Show();
		OverallScript.self.SwitchMusicA();
	}
	public void OnBackBtn()
	{
		// Checks run in order: the top popup first, then a running main game opens the pause
		// popup, then the level-group panel goes back, and otherwise the quit popup opens.
		if (list_active_popup.Count > 0)
		{
			list_active_popup[list_active_popup.Count - 1].OnBackBtn();
			return;
		}

		bool is_maingame_going = OverallScript.self.mainGame.gameObject.activeSelf;

		if (is_maingame_going)
		{
			ShowPopup(UIPopup.PAUSED);
			return;
		}

		bool levelSelectPanelIsShowing = panelLevelGroup.gameObject.activeSelf;

		if (levelSelectPanelIsShowing)
		{
			OnBtn_BackToPickerSelect();
		}
		else
		{
			ShowPopup(UIPopup.Quit);
		}
	}

	public void OnBtn_Shop()
	{
		AnalyticManager.self.RecordMainPanelClickEvent("shop");
		popups[(int)UIPopup.SHOP].Show(true);
	}

	public void OnBtn_Setting()
	{
		popups[3].Show(true);
	}

	public void OnBtn_DailyPanel()
	{
		SwitchPanel(panelDaily);
	}

	public void OnBtn_Help()
	{
		popups[9].Show(true);
	}

	public void OnBtn_Help_Calenda()
	{
		popups[(int)UIPopup.DAILY_HELP].Show(true);
	}

	public void OnBtn_DailyBonus()
	{
		popups[2].Show(true);
	}

	public void OnBtn_Pause(bool is_for_daily = false)
	{
		if (is_for_daily)
		{
			// Daily games use popup 20, whose flag is set after Show.
			popups[20].Show(true);
			(popups[20] as PopupSetting).is_for_daily = true;
		}
		else
		{
			popups[(int)UIPopup.PAUSED].Show(true);
		}
	}

	public void OnBtn_BackToMain()
	{
		SwitchPanel(panelMain);
	}

	public void OnBtn_ExtraWord()
	{
		popups[10].Show(true);
	}

	public void OnBtn_ExtraWordHelp()
	{
		popups[12].Show(true);
	}

	public void UpdateCoins()
	{
		// At 100000 or more coins the count is shown in thousands by integer division, so 123456
		// shows as 123K; below that it is digit-grouped, such as 99,999 in the current culture.
		if (OverallScript.self.profile.coins >= 100000)
		{
			txt_coin.text = string.Format("{0:n0}", OverallScript.self.profile.coins / 1000) + "K";
		}
		else
		{
			txt_coin.text = string.Format("{0:n0}", OverallScript.self.profile.coins);
		}


	}

	public void UpdatePopupGroupCover()
	{
		// The cover is shown whenever any popup is open.
		popup_group_cover.enabled = (list_active_popup.Count > 0);

		if (popup_group_cover.enabled == true)
		{
			// Open popups bring up the banner unless popup 6 is among them, and with none open the
			// banner is hidden.
			if (!list_active_popup.Contains(popups[6]))
				OverallScript.self.ads.ShowBanner();
		}
		else
		{
			OverallScript.self.ads.HideBanner();
		}
	}

	public void ShowInfo(string content)
	{
		// Popup 5 must be a PopupInfo, since the cast gives null otherwise.
		PopupInfo pop_info = popups[5] as PopupInfo;
		pop_info.Show(content);
	}
}
