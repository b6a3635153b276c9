/*
 * Keeps a single countdown that spaces out ads. Each Update call lowers time_lastShowingAdsA by
 * one until it reaches zero. ShowAppBackPic and ShowPic do nothing while the profile has its
 * no-ads flag or the countdown is still running. Otherwise they restart the countdown at
 * ad_pauseTimeA. ShowPic also logs a message through TryToShowInfo.
 */
using UnityEngine;

public class AdsManager
{
    /// <summary>
    /// Length of the pause, counted in Update calls, that each shown ad puts back on the countdown.
    /// </summary>
    public int ad_pauseTimeA = 3600;
    public int time_lastShowingAdsA = 0;

    public const string HZ_Android = "YOUR_AD_NETWORK_APP_ID";




    public virtual void Init()
    {

    }

    public virtual void Update()
    {
        if (time_lastShowingAdsA > 0)
        {
            time_lastShowingAdsA--;
        }
    }

    public virtual void ShowBanner()
    {
        if (OverallScript.self.profile.has_noAds)
        {
            return;
        }
    }
    public virtual void HideBanner()
    {

    }

    public virtual void ShowAppBackPic()
    {
        if (OverallScript.self.profile.has_noAds)
        {
            return;
        }
        if (time_lastShowingAdsA > 0)
        {
            return;
        }

        // The countdown is zero or less here, so this is true whenever ad_pauseTimeA is positive.
        if (time_lastShowingAdsA < ad_pauseTimeA)
        {
            time_lastShowingAdsA = ad_pauseTimeA;
        }

    }
    public virtual void ShowPic(string addString = "")
    {
        if (OverallScript.self.profile.has_noAds)
        {
            return;
        }
        if (time_lastShowingAdsA > 0)
        {
            // Integer division turns the remaining count into whole sixtieths, e.g. 3599 becomes
            // 59.
            TryToShowInfo(addString + "\nPic in CD: " + time_lastShowingAdsA / 60);
            return;
        }

        TryToShowInfo(addString + "\nShow Pic Ad");


        if (time_lastShowingAdsA < ad_pauseTimeA)
        {
            time_lastShowingAdsA = ad_pauseTimeA;
        }
    }

    public virtual void TryToShowInfo(string content)
    {
        Debug.Log(content);
        if (OverallScript.self.debug.Debug_Active)
        {
            OverallScript.self.uis.ShowInfo(content);
        }
    }

    /// <summary>
    /// Unlike the other show methods, this one ignores the no-ads flag and the countdown. It always
    /// returns true, and it still restarts the countdown.
    /// </summary>
    public virtual bool ShowReward()
    {
        if (time_lastShowingAdsA < ad_pauseTimeA)
        {
            time_lastShowingAdsA = ad_pauseTimeA;
        }
        return true;
    }

}
