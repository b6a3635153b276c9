/*
 * Builds a row of indicator dots by cloning a hidden template, then highlights one of them. SetInd
 * cancels running tweens and snaps every dot to the normal color, then fades only the chosen dot
 * to the selected color over 0.4 s. SetUp must run before SetInd.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

public enum Em_DCBT_STATE
{
	CLAIM,
	CLAIMED,
	UPCOMING
};

public class DotGroup : MonoBehaviour
{
	public Image tp_dot;

	public Color color_normal;
	public Color color_selected;

	private int ind;

	private List<Image> imgs;

	public void SetUp(int total)
	{
		tp_dot.gameObject.SetActive(false);
		imgs = new List<Image>();

		for (int i = 0; i < total; i++)
		{
			GameObject clone = Instantiate(tp_dot.gameObject, transform);
			clone.SetActive(true);
			imgs.Add(clone.GetComponent<Image>());
		}
	}

	public void SetInd(int ind_)
	{
		ind = ind_;

		foreach (Image img in imgs)
		{
			img.DOKill();
			img.DOColor(color_normal, 0);
		}

		// An index outside 0..Count-1, such as -1, leaves every dot in the normal color.
		if (ind < 0 || ind > imgs.Count - 1)
			return;
		imgs[ind].DOColor(color_selected, 0.4f);
	}
}
