/*
 * Keeps the player's notification preference in step with the UTNotifications plugin and the
 * settings panel, and schedules two daily reminders at noon and 20:00. Init must run after the
 * profile has loaded, because it reads HasNotice and the localized texts. OnEnable and OnDisable
 * attach and detach the receive and click handlers. Any received or clicked notification sets a
 * free-hint flag in PlayerPrefs, which stays set across runs until OverallScript clears it when
 * the hint is used.
 */
using System;
using UTNotifications;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using wuxingogo.Runtime;

namespace Mgr
{
    public class NotificationMgr : XMonoBehaviour 
    {
        public PopupSetting settingPanel;

        public bool isInit = false;

        /// <summary>
        /// Applies the saved preference first, then initialises the plugin with it. It then
        /// schedules the next noon and 20:00 that have not passed yet, each repeating daily. For
        /// example, at 15:30 noon moves to tomorrow while 20:00 stays today. From 20:00 onward both
        /// move to tomorrow.
        /// </summary>
        public void Init()
        {
            isInit = true;
            // Initialize default local notification schedule.
            EnableNotice(OverallScript.self.profile.HasNotice);
            UTNotifications.Manager.Instance.Initialize(OverallScript.self.profile.HasNotice, 0, false);
            UTNotifications.Manager.Instance.SetNotificationsEnabled(OverallScript.self.profile.HasNotice);

            DateTime now = DateTime.Now;
            // Repeat interval of one day in seconds: 24 × 60 × 60 = 86400.
            int everyDay = 24 * 60 * 60;
            if (now.Hour < 12)
            {
                // Noon Time
                DateTime time0 = new DateTime(now.Year, now.Month, now.Day, 12, 0, 0);
                UTNotifications.Manager.Instance.ScheduleNotificationRepeating(time0, everyDay, LanguageSetting.Inst.APPNAME,
                LanguageSetting.Inst.FreeHint, 1, null, LanguageSetting.Inst.FreeHint, -1);

                // Evening Time
                DateTime time1 = new DateTime(now.Year, now.Month, now.Day, 20, 0, 0);
                UTNotifications.Manager.Instance.ScheduleNotificationRepeating(time1, everyDay, LanguageSetting.Inst.APPNAME,
                LanguageSetting.Inst.FreeHint, 2, null, LanguageSetting.Inst.FreeHint, -1);
            }
            else if (now.Hour > 11 && now.Hour < 20)
            {
                // Noon Time
                DateTime time0 = new DateTime(now.Year, now.Month, now.Day, 12, 0, 0);
                time0 = time0.AddDays(1);
                // Evening Time
                DateTime time1 = new DateTime(now.Year, now.Month, now.Day, 20, 0, 0);
                // In this branch the evening reminder takes id 1 and tomorrow's noon takes id 2,
                // the reverse of the other two branches.
                UTNotifications.Manager.Instance.ScheduleNotificationRepeating(time1, everyDay, LanguageSetting.Inst.APPNAME,
                LanguageSetting.Inst.FreeHint, 1, null, LanguageSetting.Inst.FreeHint, -1);
                UTNotifications.Manager.Instance.ScheduleNotificationRepeating(time0, everyDay, LanguageSetting.Inst.APPNAME,
                LanguageSetting.Inst.FreeHint, 2, null, LanguageSetting.Inst.FreeHint, -1);

            }
            else{
                // Noon Time
                DateTime time0 = new DateTime(now.Year, now.Month, now.Day, 12, 0, 0);
                time0 = time0.AddDays(1);
                    // Evening Time
                DateTime time1 = new DateTime(now.Year, now.Month, now.Day, 20, 0, 0);
                time1 = time1.AddDays(1);
                UTNotifications.Manager.Instance.ScheduleNotificationRepeating(time0, everyDay, LanguageSetting.Inst.APPNAME,
                LanguageSetting.Inst.FreeHint, 1, null, LanguageSetting.Inst.FreeHint, -1);
                UTNotifications.Manager.Instance.ScheduleNotificationRepeating(time1, everyDay, LanguageSetting.Inst.APPNAME,
                LanguageSetting.Inst.FreeHint, 2, null, LanguageSetting.Inst.FreeHint, -1);

                }

        }


        void OnEnable()
        {
            // The same handlers are removed in OnDisable, so re-enabling the object does not
            // attach them twice.
            UTNotifications.Manager.Instance.OnNotificationsReceived += OnNotificationRecived;
            UTNotifications.Manager.Instance.OnNotificationClicked += OnNotificationClicked;
        }

        void OnDisable()
        {
            UTNotifications.Manager.Instance.OnNotificationsReceived -= OnNotificationRecived;
            UTNotifications.Manager.Instance.OnNotificationClicked -= OnNotificationClicked;
        }

        void OnNotificationClicked(ReceivedNotification notification)
        {
            XLogger.Log("OnNotificationClicked Click by sample_dev" );
            // Setting the static flag writes PlayerPrefs at once, so the free hint is still there
            // after a restart.
            HasFreeHint = true;
            AnalyticManager.self.RecordNoticeClickTimes();
        }

        void OnNotificationRecived(IList<ReceivedNotification> receivedNotifications)
        {
            XLogger.Log("OnNotificationRecived Click by sample_dev");
            HasFreeHint = true;
            AnalyticManager.self.RecordNoticeTimes();
        }

        /// <summary>
        /// Stored as 1 or 0 under "Notice_FreeHint", and an absent key reads as 0, so false.
        /// Because it is static, other scripts read and clear it without an instance.
        /// </summary>
        public static bool HasFreeHint
        {
            get
            {
                int iHasNotice = PlayerPrefs.GetInt("Notice_FreeHint", 0);
                XLogger.Log("Free Hint value " + iHasNotice);
                return iHasNotice == 1;
            }

            set
            {
                int iHasHint = value ? 1 : 0;
                PlayerPrefs.SetInt("Notice_FreeHint", iHasHint); 
                XLogger.Log("Free Hint value " + iHasHint);
            }
        }

        /// <summary>
        /// Flips the profile flag and passes the new value through EnableNotice, which applies it
        /// to the plugin and the panel and then saves.
        /// </summary>
        public void ToggleNotice()
        {
            OverallScript.self.profile.HasNotice = !OverallScript.self.profile.HasNotice;
            EnableNotice(OverallScript.self.profile.HasNotice);
        }

        /// <summary>
        /// Needs settingPanel assigned and OverallScript.self set. SaveGame runs on every call,
        /// including the one made from Init at startup.
        /// </summary>
        public void EnableNotice(bool enable)
        {
            UTNotifications.Manager.Instance.SetNotificationsEnabled(enable);
            OverallScript.self.profile.HasNotice = enable;
            settingPanel.EnableNotice(enable);
            OverallScript.self.profile.SaveGame();
        }

    }
}
