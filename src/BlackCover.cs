/*
 * Plays a screen transition: the mask snaps to scale 5, shrinks to 0 over half a second, runs the
 * optional action at that midpoint, then grows back over 0.3 seconds and hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;

public class BlackCover : XMonoBehaviour {
    public delegate void BlackCoverAction();

    public Image img_mask;
    public BlackCoverAction action;

    [XAttribute]
    public void Show() {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);
        StartCoroutine(Proc_Show());
    }

    IEnumerator Proc_Show() {
        // A zero duration makes this an instant snap to the starting scale.
        img_mask.transform.DOScale(5, 0);
        img_mask.transform.DOScale(0, 0.5f).SetEase(Ease.OutSine);
        yield return new WaitForSeconds(0.5f);
        if (action != null) {
            action();
        }
        img_mask.transform.DOScale(5, 0.3f).SetEase(Ease.OutSine);
        yield return new WaitForSeconds(0.3f);
        gameObject.SetActive(false);
    }
}
