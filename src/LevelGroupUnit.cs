/*
 * Renders one picker group in the level-select list. InitPicker clones one cell per pack into the
 * container and sets the name. RenderPicker colors the header from the picker's hex color and
 * shows the complete mark when the stored level index reaches the group's final level. It then
 * renders every cell and loads an icon. InitPicker must run first, and RenderPicker needs at least
 * one pack whose last pack has at least one level.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelGroupUnit : MonoBehaviour
{
	public GameObject tp_unitCell;
	public Text txt_pickerName;
	public Image img_complete;
	public RectTransform container;
	public Image img_arrow;
	public Image img_borderLine;
	public Image img_breadicon;
	public Image img_light;

	public List<LevelGroupUnitCell> packs;

	SD_Picker sd_picker;

	int picker_ind;

	public void InitPicker(int picker_ind_, SD_Picker sd_picker_)
	{
		picker_ind   = picker_ind_;
		sd_picker    = sd_picker_;
		packs        = new List<LevelGroupUnitCell>();

		for (int i = 0; i < sd_picker.packs.Count; i++)
		{
			GameObject clone = Instantiate(tp_unitCell, container);
			clone.SetActive(true);
			LevelGroupUnitCell cell = clone.GetComponent<LevelGroupUnitCell>();
			packs.Add(cell);
		}

		txt_pickerName.text = sd_picker.name;
	}

	public void RenderPicker()
	{
		// The global index of the first level of the first pack and that of the last level of the
		// last pack bound this group.
		int first_level_all_ind = sd_picker.packs[0].levels[0].globalInd;
		int last_pack_ind = sd_picker.packs.Count;
		int max_ind = sd_picker.packs[last_pack_ind - 1].levels.Count;
		int last_level_all_ind = sd_picker.packs[last_pack_ind - 1].levels[max_ind - 1].globalInd;

		Color c_pick_color = ColorTools.HexToColor(sd_picker.color);
		img_arrow.color      = c_pick_color;
		img_borderLine.color = c_pick_color;
		txt_pickerName.color = c_pick_color;

		// Stays -1 when no level is stored, which is below every global index, so the mark stays
		// hidden.
		int current_level_all_ind = -1;

		if (OverallScript.self.comp_sdLevel != null)
		{
			current_level_all_ind = OverallScript.self.comp_sdLevel.globalInd;
		}

		// Example: for group levels 20..39 the mark shows only at index 39 or more; both other
		// branches hide it.
		if (current_level_all_ind >= last_level_all_ind)
		{
			img_complete.enabled = true;
		}
		else if (current_level_all_ind < first_level_all_ind - 1)
		{
			img_complete.enabled = false;
		}
		else
		{
			img_complete.enabled = false; //current
		}

		for (int i = 0; i < packs.Count; i++)
		{
			// Cells were created in pack order in InitPicker, so index i matches
			// sd_picker.packs[i] as long as the pack count has not changed.
			packs[i].RenderPack(picker_ind, i, sd_picker.packs[i]);
		}

		// Icons cycle every 18 pickers, so picker 20 loads icon2.
		Sprite pic_icon = Resources.Load<Sprite>("ImgBreads/icon" + picker_ind % 18);
		img_breadicon.sprite = pic_icon;
		img_breadicon.SetNativeSize();
	}

	public void RenderAsNormal()
	{
		img_complete.enabled = false;
	}

	public void Ani_Complete()
	{
		StartCoroutine(Proc_Complete());
	}

	IEnumerator Proc_Complete()
	{
		img_complete.enabled = true;
		// The mark snaps to 3x scale and shrinks to 1 over a second, and the light starts halfway
		// through.
		img_complete.transform.DOScale(3, 0);
		img_complete.transform.DOScale(1, 1f).SetEase(Ease.OutSine);
		yield return new WaitForSeconds(0.5f);

		img_light.gameObject.SetActive(true);
		img_light.transform.DORotate(new Vector3(0, 360, 0), 3, RotateMode.FastBeyond360);
		// The light spins for 3 s and fades over its last second, then it is hidden.
		img_light.DOFade(0, 1).SetDelay(2);
		yield return new WaitForSeconds(3);
		img_light.gameObject.SetActive(false);
	}
}
