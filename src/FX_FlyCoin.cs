/*
 * Animates a collected coin: it pops in over 0.1 s and flies to the target with an accelerating
 * ease over 0.8 s. It then plays the coin sound, destroys itself, refreshes the coin display and
 * plays the answer particles at the target.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class FX_FlyCoin : MonoBehaviour
{
	public Transform tf;
	public Text txt;

	public void Fly(int count)
	{
		StartCoroutine(DoFly(count));
	}

	private IEnumerator DoFly(int count)
	{
		// The "xN" label appears only for a positive count.
		if (count > 0)
		{
			txt.gameObject.SetActive(true);
			txt.text = "x" + count;
		}
		else
		{
			txt.gameObject.SetActive(false);
		}

		transform.DOScale(0, 0);
		transform.DOScale(1, 0.1f);

		yield return new WaitForSeconds(0.1f);

		transform.DOMove(tf.position, 0.8f).SetEase(Ease.InCirc);
		yield return new WaitForSeconds(0.8f);
		Singleton<SFXManager>.self.PlaySFX(SFXManager.SID15_coin);
		yield return new WaitForSeconds(0.1f);

		Destroy(gameObject);
		OverallScript.self.uis.UpdateCoins();
		OverallScript.self.ps_answer.transform.position = tf.position;
		OverallScript.self.ps_answer.Play();
	}
}
