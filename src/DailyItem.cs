/*
 * Renders one day of the daily reward strip: a title, the coin amount, and a banner frame and
 * cross mark chosen by a state code. It also plays a pop-in animation for the cross when that
 * day's reward is collected.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DailyItem : MonoBehaviour
{
    public Text txt_days;
    public MulSp msp_bann;
    public Text txt_coins;
    public Image img_cross;
    public Image img_coin;

    public void SetUp(int days,int coins,  int state, bool isToday)
    {
        if (isToday)
        {
            txt_days.text = LanguageSetting.Inst.TodayTitle;
        }
        else
        {
            txt_days.text = string.Format(LanguageSetting.Inst.DayCount, days);
        }
        
        // State -1 uses banner frame 2 and shows the cross. State 0 uses frame 1 and state 1 uses
        // frame 0, both without the cross. Any other value changes only the title.
        switch(state)
        {
            case -1:
                txt_coins.text = "" + coins;
                msp_bann.setSprite(2);
                img_cross.enabled = true;
                break;
            case 0:
                txt_coins.text = "" + coins;
                msp_bann.setSprite(1);
                img_cross.enabled = false;
                img_coin.gameObject.SetActive(true);
                break;
            case 1:
                txt_coins.text = "" + coins;
                msp_bann.setSprite(0);
                img_cross.enabled = false;
                img_coin.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// The cross starts invisible at half scale, fades in over 0.3 s while bouncing to double size
    /// over 0.8 s, and settles to normal size 1 s later.
    /// </summary>
    public void ShowAni_Get()
    {
        img_cross.enabled = true;
        img_cross.DOFade(0, 0);
        img_cross.transform.DOScale(0.5f, 0f);
        img_cross.transform.DOScale(2f, 0.8f).SetEase(Ease.OutBounce);
        img_cross.transform.DOScale(1f, 0.3f).SetDelay(1);
        img_cross.DOFade(1, 0.3f);
    }
}
