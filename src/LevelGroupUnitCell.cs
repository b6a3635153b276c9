/*
 * Renders one pack button inside a picker group. It compares the stored level's global index with
 * the pack's first and last levels to show the pack as completed, unlocked or locked. Clicks open
 * the pack, or show a message when it is locked. Rendering a pack as unlocked moves the shared
 * globalSelector onto it. Ani_Complete and Ani_Unlock animate the changes between states.
 */
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;
using DG.Tweening;
using System.Collections;


public class LevelGroupUnitCell : XMonoBehaviour
{
	int picker_ind;
	int pack_ind;

	public Text txt_packName;
	public Text txt_count;
	public Button btn_go;
	public Image img_complete;
	public Image img_lock;
	public Image img_go;
	public Image globalSelector;

	bool locked;

	public void RenderPack(int picker_ind_, int pack_ind_, SD_Pack sd_pack)
	{
		int first_level_ind = sd_pack.levels[0].globalInd;
		int last_level_ind  = sd_pack.levels[sd_pack.levels.Count - 1].globalInd;

		// Stays -1 when no level is stored, which leaves every pack locked except one whose first
		// level has global index 0.
		int current_level_ind = -1;

		if (OverallScript.self.comp_sdLevel != null)
		{
			current_level_ind = OverallScript.self.comp_sdLevel.globalInd;
		}

		// Example: for pack levels 10..19, index 19 or more means completed, below 9 means locked,
		// and 9 through 18 means unlocked, so the pack right after the last finished level opens.
		if (current_level_ind >= last_level_ind)
		{
			RenderAsCompleted();
			locked = false;
		}
		else if (current_level_ind < first_level_ind - 1)
		{
			RenderAsLocked();
			locked = true;
		}
		else
		{
			RenderAsUnlocked();
			locked = false;
		}

		picker_ind   = picker_ind_;
		pack_ind     = pack_ind_;
		txt_packName.text = sd_pack.name + " " + sd_pack.pack_suffix;
		txt_count.text = sd_pack.levels.Count + " levels";

		// Clearing earlier listeners stops repeated renders from stacking duplicate click
		// handlers.
		btn_go.onClick.RemoveAllListeners();

		btn_go.onClick.AddListener(() =>
		{
			OpenLevelPack();
		});
	}

	public void RenderAsLocked()
	{
		img_complete.enabled = false;
		img_lock.enabled = true;
		img_go.enabled = false;
	}

	public void RenderAsUnlocked()
	{
		img_complete.enabled = false;
		img_lock.enabled = false;
		img_go.enabled = true;

		globalSelector.transform.position = this.transform.position;
		globalSelector.gameObject.SetActive(true);
	}

	public void RenderAsCompleted()
	{
		img_complete.enabled = true;
		img_lock.enabled = false;
		img_go.enabled = false;
	}

	public void OpenLevelPack()
	{
		// The debug flag opens any pack whatever its lock state.
		if (OverallScript.self.debug.canStartAnyLevel)
		{
			OverallScript.self.uis.OpenLevelPack(picker_ind, pack_ind);
			return;
		}

		if (locked)
		{
			OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.CompletePreviousLevel);
		}
		else
		{
			OverallScript.self.uis.OpenLevelPack(picker_ind, pack_ind);
		}
	}

	public void Ani_Complete()
	{
		img_complete.enabled = true;
		img_complete.transform.DOScale(3, 0);
		img_complete.transform.DOScale(1, 1f).SetEase(Ease.OutBounce);
		img_go.enabled = false;
	}

	[XAttribute]
	public void Ani_Unlock()
	{
		StartCoroutine(Pro_Unlock());
	}

	IEnumerator Pro_Unlock()
	{
		img_go.enabled = false;
		img_lock.enabled = false;

		// The unlock effect spawns at the lock icon, and both icons stay hidden for 1.8 s while it
		// plays. After that the go icon appears and the selector glides here.
		OverallScript.self.GenFX_FX1(OverallScript.self.pb_fx_unlocked, img_lock.transform, 2.1f);
		yield return new WaitForSeconds(1.8f);

		img_go.enabled = true;
		img_lock.enabled = false;

		globalSelector.gameObject.SetActive(true);
		globalSelector.transform.DOMove(this.transform.position, 0.5f).SetEase(Ease.OutCirc);
	}
}
