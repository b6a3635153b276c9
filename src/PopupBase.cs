/*
 * Base popup that slides and fades in and out. It registers in the UI manager's active popup list,
 * and that list's cover is refreshed on every show and hide.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using wuxingogo.Runtime;
using Action = System.Action;

public class PopupBase : XMonoBehaviour
{
	public CanvasGroup cg;

	public virtual void Init()
	{
	}

	public virtual void OnBackBtn()
	{
		Hide();
	}

    public virtual void Show(bool useAni = true)
    {
        //超过一个则不显示(容易出现BUG)
        if (OverallScript.self.uis.list_active_popup.Contains(this))
            return;

        gameObject.SetActive(true);

        if (useAni)
        {
            transform.DOKill();

            //先设置到底部
            Vector3 v = transform.localPosition;
            // Earlier tweens are killed, then the popup drops from 1000 to 0 with an OutBack ease
            // over 0.6 s while fading in over 0.4 s.
            v.y = 1000;
            transform.localPosition = v;
            //弹入
            transform.DOLocalMoveY(0, 0.6f).SetEase(Ease.OutBack);
            //第二种方式更改会出现渲染问题
            cg.DOKill();
            cg.DOFade(0, 0f);
            cg.DOFade(1, 0.4f);
        }
        else
        {
            // Shown at once: in place and opaque, also after a hide moved it off and faded it.
            transform.DOKill();
            cg.DOKill();
            Vector3 v = transform.localPosition;
            v.y = 0;
            transform.localPosition = v;
            cg.alpha = 1;
        }

        //插入弹框列表
        print("adding " + this);

        // Stopping coroutines cancels a pending Proc_Hide, so a popup shown again during its hide
        // is not deactivated afterwards.
        StopAllCoroutines();
        //加入弹框列表管理器
        OverallScript.self.uis.list_active_popup.Add(this);
        OverallScript.self.uis.UpdatePopupGroupCover();
    }

    public virtual void Hide(float delay = 0)
    {
        //从弹框列表移除
        print("remove " + this);
        // The popup leaves the active list at once, before its exit tween.
        OverallScript.self.uis.list_active_popup.Remove(this);
        OverallScript.self.uis.UpdatePopupGroupCover();

        StartCoroutine(Proc_Hide(delay));
    }

	public void Hide()
	{
		this.Hide(0f);		
	}

    IEnumerator Proc_Hide(float delay)
    {
		yield return new WaitForSeconds(delay);

        transform.DOKill();

        // After the delay, it moves to -1000 and fades out over 0.3 s, and is deactivated 0.5 s
        // later.
        transform.DOLocalMoveY(-1000, 0.3f);
		cg.DOFade(0, 0.3f);

        yield return new WaitForSeconds(0.5f);

        gameObject.SetActive(false);
    }
}
