/*
 * Renders one level tile. It looks the level up by picker, pack and level index, then compares its
 * global index with the stored level index. That shows the tile as finished, locked or the next
 * playable level. Tiles that are not locked lay the level's letters out in a ring. Clicking starts
 * the level through the cover transition, or shows a message when locked, and a debug flag skips
 * both checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;

public class LevelSelectUnit : XMonoBehaviour
{
	[HideInInspector]
	public int picker_ind;

	[HideInInspector]
	public int pack_ind;

	[HideInInspector]
	public int level_ind;

	public Text txt_title;
	public Button btn_play;
	public Image img_cross;
	public Image img_lock;
	public Text tp_tinyLetter;
	public RectTransform tiny_container;

	bool locked;

	Animator ani;
	public void RenderLevel(int picker_, int pack_, int level_)
	{
		picker_ind = picker_;
		pack_ind   = pack_;
		level_ind  = level_;
		locked     = false;
		ani        = GetComponent<Animator>();

		// When no level exists for these indices, the method returns before changing the text,
		// icons or button listener.
		SD_Level sd_level = StaticData.self.TryGetLevel(picker_, pack_, level_);

		if (sd_level == null)
			return;

		int current_all_ind = -1;

		if (OverallScript.self.comp_sdLevel != null)
		{
			current_all_ind = OverallScript.self.comp_sdLevel.globalInd;
		}

		// Titles are 1-based, so level_ 0 shows as level 1 in the localized format.
		txt_title.text = String.Format(LanguageSetting.Inst.LevelCount, level_ + 1);
		// Example: a level with global index 12 is finished at index 12 or more, locked below 11,
		// and playable at exactly 11; only the playable tile keeps its Animator running.
		if (current_all_ind >= sd_level.globalInd)
		{
			img_lock.enabled = false;             //解锁
			img_cross.enabled = true;             //完成
			GenLetter(sd_level);
			ani.Stop();
		}
		else if (current_all_ind < sd_level.globalInd - 1)
		{
			img_lock.enabled = true;            //上锁
			img_cross.enabled = false;          //未完成
			ani.Stop();
			locked = true;
		}
		else
		{
			GenLetter(sd_level);
			img_lock.enabled = false;           //解锁
			img_cross.enabled = false;          //未完成
		}

		btn_play.onClick.RemoveAllListeners();

		btn_play.onClick.AddListener(() =>
		{
			if (OverallScript.self.debug.canStartAnyLevel)
			{
				OverallScript.self.StartGame(picker_,
											 pack_,
											 level_);
				return;
			}

			if (locked == true)
			{
				OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.CompletePreviousLevel2);
			}
			else
			{
				// The cover calls StartGame as its action, and StartGame uses the indices stored
				// on this unit.
				OverallScript.self.cover.action = StartGame;
				OverallScript.self.cover.Show();
			}
		});
	}

	void StartGame()
	{
		OverallScript.self.uis.ReplaceGamingBg(true);

		OverallScript.self.StartGame(picker_ind,
									 pack_ind,
									 level_ind);
	}

	public void GenLetter(SD_Level level)
	{
		// A unit rendered again replaces its letters instead of adding another set.
		foreach (Transform old in tiny_container)
		{
			// The template sits in the same container and must survive, since new letters are
			// cloned from it.
			if (old != tp_tinyLetter.transform)
			{
				Destroy(old.gameObject);
			}
		}
		float radius = 60;
		// The circle helper gets a random start angle between 0 and 180 degrees, so each render
		// places the letters differently.
		Vector2[] poss = MainGame.CalculateCirclePositions(level.all_letters.Length, radius, UnityEngine.Random.Range(0f, 180f));

		for (int i = 0; i < level.all_letters.Length; i++)
		{
			GameObject clone = Instantiate(tp_tinyLetter.gameObject, tiny_container, false);
			clone.SetActive(true);

			Text txt = clone.GetComponent<Text>();
			txt.text = level.all_letters[i].ToString();
			clone.transform.localPosition = poss[i];

			// Each letter is tilted at random by up to 5 degrees either way.
			clone.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-5f, 5f), Vector3.forward);
		}
	}

	[XAttribute]
	public void GenSelfLetter()
	{
		SD_Level sd_level = StaticData.self.TryGetLevel(picker_ind, pack_ind, level_ind);
		GenLetter(sd_level);
	}
}
