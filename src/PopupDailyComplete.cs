/*
 * Completion popup for a daily level. After 0.7 s it plays the celebration particles, and 2 s
 * later it hides. Then index 2 returns to the daily panel, while any other index continues the
 * daily level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyComplete : PopupBase 
{
    public Text txt_title_level;

    SD_DailyLevel sd_DailyLevel;
    int inday_ind;
    public void Load(SD_DailyLevel sd_DailyLevel_, int inday_ind_)
    {
        sd_DailyLevel = sd_DailyLevel_;
        inday_ind = inday_ind_;

        StartCoroutine(proc_LevelComplete());
    }

    IEnumerator proc_LevelComplete()
    {
        yield return new WaitForSeconds(0.7f);

        OverallScript.self.ps_cele2.Play();

        yield return new WaitForSeconds(2f);

        Hide();

        if (inday_ind == 2)
        {
            OverallScript.self.uis.SwitchPanel(OverallScript.self.uis.panelDaily);
        }
        else
        {
            OverallScript.self.ContinueDailyLevel();
        }
    }

	public override void Hide(float delay= 0.0f)
	{
		// Stopping coroutines first cancels a pending completion sequence when the popup is closed
		// early.
		this.StopAllCoroutines();
		base.Hide(delay);
	}
}
