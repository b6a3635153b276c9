/*
 * Main menu panel. Show plays the title pop and refreshes the achievement alert, user title, PVP
 * lock state, daily challenge button, avatar and novice gift, reading state from OverallScript's
 * profile and DataTable. GotoPVPMode gates PVP entry. The novice gift code runs a countdown that
 * refreshes itself once a minute while the panel is enabled.
 */
using UnityEngine;
using System;

using DG.Tweening;
using Data;
using UnityEngine.UI;
using wuxingogo.Runtime;
using Mgr;
using Action = System.Action;

public class PanelMain : PanelBase
{
    public Image img_tile;

    public Text txt_userTitle;
	
	/// <summary>
	/// 用户的头像
	/// </summary>
	public Image userHeader;

    public Sprite[] UserPhoto;

    public DCButtonScript dcButton;

	public GameObject PVPPanel;

    public GameObject AlertFinishArchiGo;
	///<summary>
	///PVP Cost Label
	///</summary>
	public Text PVPCostLabel;
	///<summary>
	///解锁PVP模式的动画
	///</summary>
	public Animator UnLockPVPAnimation;
	public GameObject[] LockGameObjects;
	public CanvasGroup UnLockCanvas;

	///<summary>
	///新手礼包界面
	///</summary>
	public GameObject NovicesParent;

	public Button NovicesBtn;

	public Text NovicesCDLabel;
	public Text NextTimeLabel;

	public CanvasGroup NextTimeGroup;
	public Animator NovicesBtnAnim;

	private DG.Tweening.Tweener NovicesDialogsAction;
	public void PlayTitleAnimation()
    {
        // The title snaps to zero scale, grows to 1.2 between 0.5 s and 0.8 s, then returns to 1
        // by 1.0 s.
        img_tile.transform.DOScale(0, 0);
        img_tile.transform.DOScale(1.2f, 0.3f).SetDelay(0.5f);
        img_tile.transform.DOScale(1f, 0.2f).SetDelay(0.8f);
    }
	/// <summary>
	/// 游戏开始
	/// </summary>
	void Start()
	{
		PVPCostLabel.text = DataTable.Inst.PVPCost.ToString();
        NextTimeGroup.alpha = 0;
    }

	public override void Show()
    {
        base.Show();
        PlayTitleAnimation();
        PreArchNoticeUI();
        var title = StaticData.self.GetCharacterTitle();
        if (title != null)
        {
            txt_userTitle.text = title;
        }
		
		PlayUnlockPVPAnimation();
		dcButton.Render();
		
		FillUserPhoto();
		ShowNovicesPackage();

        NextTimeLabel.text = string.Format(LanguageSetting.Inst.NovicesPackage, DataTable.Inst.NovicesPackageWorth);
    }
	[XAttribute]
	public void TestMethod()
	{
		UnLockPVPAnimation.SetTrigger(Animator.StringToHash("UnLock"));
	}
	[XAttribute]
	void PlayUnlockPVPAnimation()
	{
		Profile profile = OverallScript.self.profile;
		int currentLevelId =  profile.suspen_globalId;
		DataTable dt = DataTable.Inst;

		// When the saved level reaches UnLockPVPLevel while PVP is still locked, the unlock
		// animation plays once and the cleared flag is saved, so later shows skip it. Below that
		// level, the animator is off, the lock objects are shown and the unlock canvas is hidden.
		// Otherwise nothing changes.
		if(currentLevelId >= dt.UnLockPVPLevel && profile.isLockPVP)
		{
			for(int k =0; k < LockGameObjects.Length; k ++)
			{
				LockGameObjects[k].SetActive(true);
			}
			UnLockCanvas.alpha = 0;
			UnLockPVPAnimation.enabled =true;
			UnLockPVPAnimation.SetTrigger(Animator.StringToHash("UnLock"));
			
			profile.isLockPVP = false;
			profile.SaveGame();
		}
		else if(currentLevelId < dt.UnLockPVPLevel)
		{
			UnLockPVPAnimation.enabled =false;
			for(int k =0; k < LockGameObjects.Length; k ++)
			{
				LockGameObjects[k].SetActive(true);
			}
			UnLockCanvas.alpha = 0;
		}
		else if (!profile.isLockPVP)
		{
		}
	}
	void PreArchNoticeUI()
    {
        var am = AchievementManager.Instance;
        am.PreUI();
        AlertFinishArchiGo.SetActive(am.HasFinishArchievement);
    }
	public void GotoPVPMode()
	{
		string label = LanguageSetting.Inst.LevelNotEnought;
		// Checks run in order: level, network, then coins. Each failure shows its message or the
		// shop and returns. Only a passing player is charged PVPCost, has the play counted, gets
		// the PVP panel swapped in and reaches the click event below.
		if(OverallScript.self.profile.suspen_globalId < DataTable.Inst.UnLockPVPLevel)
		{

			OverallScript.self.uis.ShowInfo(label);
			return;
		}

		string noNetworkLabel = LanguageSetting.Inst.NetworkNotReachable;
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			OverallScript.self.uis.ShowInfo(noNetworkLabel);
			return;
		}

		if(OverallScript.self.profile.coins < DataTable.Inst.PVPCost)
		{
			//没金币,跳转到商店
			AnalyticManager.self.NotEnoughCoin("pvp_enter");
			OverallScript.self.uis.ShowPopup(UIPopup.SHOP);
			return;
		}
		else
		{
			OverallScript.self.profile.PlayPVPTimes++;
			OverallScript.self.CostCoin(DataTable.Inst.PVPCost);
			this.PVPPanel.SetActive(true);
			this.gameObject.SetActive(false);
		}
		AnalyticManager.self.RecordMainPanelClickEvent("pvp_play");
	}
	///<summary>
	///填充用户头像
	///</summary>
	public void FillUserPhoto()
	{
		Profile pro = OverallScript.self.profile;
		int photoIndex = pro.UserPhoto;

		// The profile's UserPhoto value is used directly as an index into the UserPhoto sprites.
		userHeader.sprite = UserPhoto[photoIndex];
	}

    #region 新手礼包
	///<summary>
	///显示新手礼包界面
	///</summary>
	[XAttribute]
	public void ShowNovicesPackage()
	{
		//礼包可见,礼包已领取
		DateTime nowDate = DateTime.Now;
		//礼包开放实际
		TimeSpan residue =  OverallScript.self.profile.TrioPkgTime -nowDate;
		
		// residue is the time left until TrioPkgTime. While it is not negative the gift shows a
		// countdown; afterwards it is claimable, and once received it is hidden.
		bool enabled = residue.TotalDays >= 0;
		bool isReceive =  OverallScript.self.profile.isReceiveTiroPkg;

		//剩余时间,如果为壮壮,确实领取,不显示小礼包
		if(!isReceive && enabled)
		{
			NovicesParent.gameObject.SetActive(true);
			// Hours and Minutes are span components without padding, so 2 h 5 min left shows as
			// "2:5".
			string label = residue.Hours +":" + residue.Minutes; 
			NovicesCDLabel.text = label;
			// Runs again in 60 s to refresh the countdown; OnDisable cancels the pending call.
			Invoke("ShowNovicesPackage",60);
		}
		else if (!isReceive)
		{
			NovicesParent.gameObject.SetActive(true);
			NovicesCDLabel.text = "Receive";
			NovicesBtnAnim.SetTrigger(Animator.StringToHash("UnLock"));
		}
		else if(isReceive)
		{
			NovicesParent.gameObject.SetActive(false);
		}

	}
	void OnDisable()
	{
		CancelInvoke("ShowNovicesPackage");
	}

	public void OnClickNovicesBtn()
	{
		DateTime now = DateTime.Now;

		// A positive interval means TrioPkgTime has passed. The reward is granted only then and
		// only once, because the received flag is saved.
		double interval = (now - OverallScript.self.profile.TrioPkgTime).TotalSeconds;

		if(interval > 0 && !OverallScript.self.profile.isReceiveTiroPkg)
		{
			XLogger.Log("Receive the reward");
			NovicesParent.gameObject.SetActive(false);
			OverallScript.self.AddCoin(DataTable.Inst.NovicesPackageCoin, true);
			
			
			OverallScript.self.DoCoinFX(NovicesParent.transform.position, DataTable.Inst.NovicesPackageCoin);
			
			OverallScript.self.profile.isReceiveTiroPkg = true;
			
			OverallScript.self.profile.SaveGame();
		}
		else
		{	
			// Stops the hint's earlier fade. The hint then shows at full alpha and fades out over
			// 1 s after a 2 s delay.
			NextTimeGroup.DOKill();
            NextTimeGroup.alpha = 1;
			XLogger.Log("NextTimeGroup.DOKill");
			NextTimeGroup.DOFade(0, 1f).SetDelay(2);
		}
	}
	#endregion

	[XAttribute]
	public void ShowEffect()
	{
		// Plays the gift coin effect and marks the gift received and saved, without adding coins.
		OverallScript.self.DoCoinFX(NovicesParent.transform.position, DataTable.Inst.NovicesPackageCoin);
		
		OverallScript.self.profile.isReceiveTiroPkg = true;
		
		OverallScript.self.profile.SaveGame();
	}
}
