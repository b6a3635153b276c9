/*
 * Shows today's day of month and turns the Animator's alert flag on while the profile's in-day
 * progress is below 3.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DCButtonScript : MonoBehaviour
{
	public Text txt_days;
	public Image img_alert;

	public void Render()
	{
		DateTime now = OverallScript.self.today;
		txt_days.text = now.Day + string.Empty;

		if (OverallScript.self.profile.inday_progess < 3)
		{
			GetComponent<Animator>().SetBool("alert", true);
		}
		else
		{
			GetComponent<Animator>().SetBool("alert", false);
		}
	}
}
