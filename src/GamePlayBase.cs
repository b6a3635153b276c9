/*
 * Base panel for game screens that briefly shows an encouragement image chosen by sprite index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;

public class GamePlayBase : PanelBase
{
	public MulSp msp_encourage;
	public Image img_encourage;

	[XAttribute]
	public void ShowEncourage(int ind)
	{
		// Stopping by name first makes a new call replace a pending one, so the image appears 0.3
		// s after the latest call and hides 3 s later.
		StopCoroutine("proc_ShowEncourage");
		StartCoroutine("proc_ShowEncourage", ind);
	}

	public void HideEncourage()
	{
		img_encourage.gameObject.SetActive(false);
	}

	IEnumerator proc_ShowEncourage(int ind)
	{
		yield return new WaitForSeconds(0.3f);
		img_encourage.gameObject.SetActive(true);
		msp_encourage.setSprite(ind);
		yield return new WaitForSeconds(3);
		HideEncourage();
	}
}
