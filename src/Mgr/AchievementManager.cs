/*
 * Records play statistics into the shared Profile and fills the personal and achievement pages.
 * InitManager must run first: it sets the static Instance, takes the profile from OverallScript,
 * and counts the login day. OnLevelContinueOrStart starts a once-per-second level timer, and
 * FinishLevel stops it, updates the average level time and the completed-level count, and saves.
 * PreUI refreshes the page: it moves the avatar selection marks, fills the stat labels, and builds
 * nine achievement rows. Each row compares a Profile counter with a DataTable threshold list and
 * reads and writes a claimed-reward count on Profile by field name through reflection.
 */
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;
using Data;

namespace Mgr
{
    public class AchievementManager : XMonoBehaviour
    {
        public Profile profile;
        //归档的Text
        #region 归档相关
        public int TitleIndex;
        /// <summary>
        /// Achievement row for logins. It defaults to 0, and the other achievement indices default
        /// to 1 to 8, so together they cover the nine rows that InitArchievement builds.
        /// </summary>
        public int LoginIndex;

        public Text[] AvatarAttributeLabel;
        public Text[] ArchievementText;
        public Scrollbar[] ArchievementBar;
        public Text[] ScrollbarLabel;
        public Button[] rewardBtn;
        public Text[] rewardLabel;
        public GameObject[] CompleteImg;
        public GameObject ArchievementParent;

        [Header("头像的父节点")]
        public Transform HeaderParent;
        [Header("选择头像的框和对勾")]
        public RectTransform[] SelectImg;

        public Image[] AllKindofArchivImg;
        public Sprite[] ArchievementSprite;

        public bool HasFinishArchievement;

        //Avatar
        public int IQIndex = 1;
        /// <summary>
        /// These indices select entries in AvatarAttributeLabel. With TitleIndex defaulting to 0,
        /// the array needs at least eight labels.
        /// </summary>
        public int WorldRankIndex = 2;
        public int LevelCompleteIndex = 3;
        public int LevelSpendIndex = 4;
        public int WordFoundIndex = 5;
        public int HiddenWordFoundIndex = 6;
        public int HintUsedIndex = 7;

        //Archievement
        public int CompleteLevelIndex = 1;
        /// <summary>
        /// Each achievement index also picks the matching ArchievementSprite and ArchievementDesc
        /// entry.
        /// </summary>
        public int FindWordIndex = 2;
        public int FindHiddenWordIndex = 3;
        public int UseHintIndex = 4;
        public int PlayPVPIndex = 5;
        public int WinPVPIndex = 6;
        public int WatchRewardVedioIndex = 7;
        public int PurchaseIndex = 8;

        /// <summary>
        /// Set by InitManager to the most recent instance that called it.
        /// </summary>
        public static AchievementManager Instance = null;
        #endregion

        #region Data Statistic
        /// <summary>
        /// Repeats once per second; CancelInvoke in FinishLevel stops it, and a level started again
        /// replaces the earlier one's.
        /// </summary>
        public void OnLevelContinueOrStart()
        {
            CancelInvoke("UpdateLevelTime");
            InvokeRepeating("UpdateLevelTime", 1, 1);
            profile.LevelSpentTime = 0;//唯一初始化地方
        }

        //每关耗时的统计方法
        private void UpdateLevelTime()
        {
            profile.LevelSpentTime++;
        }

        //过关的时候,每关耗时的统计和总次数的统计===============================
        public void FinishLevel(bool isNewLevel)
        {
            // Calling CancelInvoke with no argument cancels every pending Invoke on this
            // behaviour, not only UpdateLevelTime.
            CancelInvoke();
            // Zero means no average has been recorded yet. Each later level is averaged with the
            // old value, so the newest level always weighs half. For example, 40 and then 60 give
            // 50, and a following 20 gives 35.
            if (profile.LevelPerSpentTime == 0)
            {
                profile.LevelPerSpentTime = profile.LevelSpentTime;
            }
            else
            {
                profile.LevelPerSpentTime = (profile.LevelPerSpentTime + profile.LevelSpentTime) / 2;
            }
            profile.LevelSpentTime = 0;

            if (isNewLevel)
            {
                profile.CompletedLevelCount++;
            }
            // Saves after both the average and the completed-level count have changed, so both are
            // stored together.
            profile.SaveGame();
        }

        //登陆次数的统计
        private void RecordLoginTimes()
        {
            Profile p = OverallScript.self.profile;
            System.DateTime last = p.LastLoginTime;
            System.DateTime dtNow = System.DateTime.Now;

            // Only the calendar date is compared, so repeated launches on one day count once, and
            // any different date counts, earlier or later.
            if (dtNow.Date != last.Date)
            {
                p.LastLoginTime = dtNow;
                p.LoginWithDayTimes++;
            }
        }

        //每一关的查找单词
        public void FindWord(string words)
        {
            // Duplicates are skipped, so FindedWord.Count is the number of distinct words found.
            if (!profile.FindedWord.Contains(words))
            {
                profile.FindedWord.Add(words);
            }
        }

        //每一关的隐藏单词的页面统计
        public int HiddenWordsCount()
        {
            return profile.extra_words.Count;
        }
        #endregion

        public void InitManager()
        {
            Instance = this;
            profile = OverallScript.self.profile;
            // Runs after profile is assigned. It reads the same profile through OverallScript.
            RecordLoginTimes();
        }
        #region Personal Page
        public void SelectHeader(int index)
        {
            // GetChild throws if index is outside HeaderParent's children. Each selection mark is
            // moved under the chosen avatar, its x is set to zero, and its y and z are kept.
            Transform p = HeaderParent.GetChild(index);
            for (int i = 0; i < SelectImg.Length; i++)
            {
                SelectImg[i].SetParent(p);
                Vector3 pos = SelectImg[i].localPosition;
                SelectImg[i].localPosition = new Vector3(0, pos.y, pos.z);
            }
            profile.UserPhoto = index;
            profile.SaveGame();
        }

        /// <summary>
        /// Same placement as SelectHeader, using the stored UserPhoto, without saving.
        /// </summary>
        private void InitHeader()
        {
            int index = profile.UserPhoto;
            Transform p = HeaderParent.GetChild(index);
            for (int i = 0; i < SelectImg.Length; i++)
            {
                SelectImg[i].SetParent(p);
                Vector3 pos = SelectImg[i].localPosition;
                SelectImg[i].localPosition = new Vector3(0, pos.y, pos.z);
            }
        }
        #endregion

        #region Archievement Page
        void OnEnable()
        {
            AnalyticManager.self.RecordMainPanelClickEvent("archievement");
        }

        public void PreUI()
        {
            // The profile is read again here, so the page shows the current OverallScript profile
            // even if it was replaced after InitManager.
            profile = OverallScript.self.profile;
            InitHeader();
            InitText();
            InitArchievement();
        }

        [XAttribute]
        private void InitText()
        {
            string title = StaticData.self.GetCharacterTitle();
            AvatarAttributeLabel[TitleIndex].text = title;

            string formatStr = "{0:N0}";

            // The zero check keeps 150 from being divided by zero. If the check fails, the IQ
            // label keeps its previous text. Example: 275 completed levels and an average of 30
            // give 105 + round(12 + 5) = 122.
            if (profile.LevelPerSpentTime != 0)
            {
                int iq = 105 + Mathf.RoundToInt(profile.CompletedLevelCount * 1.0f / 1375 * 60 + 150 / profile.LevelPerSpentTime);
                AvatarAttributeLabel[IQIndex].text = string.Format(formatStr, iq);
            }

            if (profile.CompletedLevelCount != 0)
            {
                // Example: 275 completed levels give round(1000000 × 1100 / 1375 + 1) = 800001.
                // More than 1375 levels gives a negative rank.
                int worldRank = Mathf.RoundToInt((1000000 * (1375 - profile.CompletedLevelCount)) * 1.0f / 1375 + 1);
                AvatarAttributeLabel[WorldRankIndex].text = string.Format(formatStr, worldRank);
            }

            AvatarAttributeLabel[LevelCompleteIndex].text = string.Format(formatStr, profile.CompletedLevelCount);//已完成关卡
            AvatarAttributeLabel[LevelSpendIndex].text = string.Format(formatStr, profile.LevelPerSpentTime);//平均耗时
            AvatarAttributeLabel[WordFoundIndex].text = string.Format(formatStr, profile.FindedWord.Count);//已找单词数
            AvatarAttributeLabel[HiddenWordFoundIndex].text = string.Format(formatStr, profile.extra_words.Count);//已找隐藏单词数
            AvatarAttributeLabel[HintUsedIndex].text = string.Format(formatStr, profile.HintUsed);//使用hint数
        }

        [XAttribute]
        private void InitArchievement()
        {
            Transform p = ArchievementParent.transform;
            // Every call builds the arrays again for nine rows. ArchievementParent needs at least
            // nine children, and each child needs objects named description, Scrollbar (with a
            // numbers child), Button (with a Text child), achievement_completed and Image.
            // Otherwise GetChild throws or the lookup results are null.
            ArchievementText = new Text[9];
            ArchievementBar = new Scrollbar[9];
            ScrollbarLabel = new Text[9];
            rewardBtn = new Button[9];
            CompleteImg = new GameObject[9];

            AllKindofArchivImg = new Image[9];
            rewardLabel = new Text[9];

            // Cleared here, then set to true by UpdateArchievementEntry when any row has a reward
            // ready to claim.
            HasFinishArchievement = false;

            for (int i = 0; i < 9; i++)
            {
                Transform trans = p.GetChild(i);
                ArchievementText[i] = trans.Find("description").GetComponent<Text>();
                ArchievementBar[i] = trans.Find("Scrollbar").GetComponent<Scrollbar>();
                ArchievementBar[i].interactable = false;
                ArchievementBar[i].transition = Selectable.Transition.None;
                ScrollbarLabel[i] = ArchievementBar[i].transform.Find("numbers").GetComponent<Text>();
                rewardBtn[i] = trans.Find("Button").GetComponent<Button>();
                rewardLabel[i] = rewardBtn[i].transform.Find("Text").GetComponent<Text>();
                rewardLabel[i].text = DataTable.Inst.ArchievementReward.ToString();
                CompleteImg[i] = trans.Find("achievement_completed").gameObject;
                AllKindofArchivImg[i] = trans.Find("Image").GetComponent<Image>();
            }

            var dt = DataTable.Inst;
            // Each row gets its progress count, its threshold list, and the name of the Profile
            // field that counts rewards already claimed for it.
            UpdateArchievementEntry(LoginIndex, profile.LoginWithDayTimes, dt.LoginRewardTabel, "LoginReward");
            UpdateArchievementEntry(CompleteLevelIndex, profile.CompletedLevelCount, dt.CompleteRewardTable, "CompleteLevelReward");
            UpdateArchievementEntry(FindWordIndex, profile.FindedWord.Count, dt.FindWordsRewardTable, "FindWordReward");
            UpdateArchievementEntry(FindHiddenWordIndex, profile.extra_words.Count, dt.HiddenWordsRewardTable, "FindHiddenWordReward");
            UpdateArchievementEntry(UseHintIndex, profile.HintUsed, dt.UseHintRewardTable, "HintUsedReward");
            UpdateArchievementEntry(PlayPVPIndex, profile.PlayPVPTimes, dt.EnterPVPRewardTable, "EnterPVPReward");
            UpdateArchievementEntry(WinPVPIndex, profile.WinPVPTimes, dt.WinPVPRewardTable, "WinPVPReward");
            UpdateArchievementEntry(WatchRewardVedioIndex, profile.PlayAdsTimes, dt.WatchAdsRewardTable, "WatchVedioReward");
            UpdateArchievementEntry(PurchaseIndex, profile.PurchaseTimes, dt.PurchaseTimesRewardTable, "PurchaseReward");
        }

        private void UpdateArchievementEntry(int index, int value, List<int> rewardValue, string receivedName)
        {
            // GetField finds only a public field with this exact name, and the field must hold an
            // int or the cast fails. If the name matches no field, field is null and the next line
            // throws.
            FieldInfo field = profile.GetType().GetField(receivedName);
            int receivedValue = (int)field.GetValue(profile);
            int maxValue = rewardValue[rewardValue.Count - 1];
            string[] monitorText = LanguageSetting.Inst.ArchievementDesc;
            int growtoValue = 0;
            // Progress is capped at the last threshold. The target is the next unclaimed
            // threshold, or the last one once all are claimed. Example: with thresholds {10, 50,
            // 100}, one reward claimed and a value of 30, the label shows "30/50", the bar size is
            // 0.6, and the button is shown but disabled.
            value = value > maxValue ? maxValue : value;
            if (receivedValue < rewardValue.Count)
            {
                growtoValue = rewardValue[receivedValue];
            }
            else
            {
                growtoValue = maxValue;
            }

            string str = string.Format("{0}/{1}", value, growtoValue);
            ScrollbarLabel[index].text = str;

            float percent = value * 1.0f / growtoValue;
            ArchievementBar[index].size = percent;
            ArchievementText[index].text = string.Format(monitorText[index], growtoValue);

            // Clears the old handlers so that repeated refreshes don't stack several rewards on
            // one click.
            rewardBtn[index].onClick.RemoveAllListeners();
            rewardBtn[index].onClick.AddListener(() =>
            {
                Singleton<SFXManager>.self.PlayNormalClick();
                OverallScript.self.AddCoin(DataTable.Inst.ArchievementReward, false);
                OverallScript.self.DoCoinFX(rewardBtn[index].transform.position, DataTable.Inst.ArchievementReward);
                // The lambda works on the captured local count. It writes the new count back
                // through reflection, saves, and rebuilds the row, which binds a fresh handler.
                // The rebuild reuses the capped value captured when the button was bound, so the
                // row does not read the profile counter again.
                receivedValue++;
                field.SetValue(profile, receivedValue);
                profile.SaveGame();
                UpdateArchievementEntry(index, value, rewardValue, receivedName);
            });

            AllKindofArchivImg[index].sprite = ArchievementSprite[index];

            // Every threshold is claimed: the button is hidden and the completed mark is shown.
            if (receivedValue >= rewardValue.Count)
            {
                rewardBtn[index].gameObject.SetActive(false);
                CompleteImg[index].gameObject.SetActive(true);
            }
            else
            {
                // The next threshold is reached, so the button becomes clickable and the page is
                // flagged as having a reward ready.
                if (value >= rewardValue[receivedValue])
                {
                    CompleteImg[index].gameObject.SetActive(false);
                    rewardBtn[index].gameObject.SetActive(true);
                    rewardBtn[index].interactable = true;
                    HasFinishArchievement = true;
                }
                else
                {
                    CompleteImg[index].gameObject.SetActive(false);
                    rewardBtn[index].gameObject.SetActive(true);
                    rewardBtn[index].interactable = false;
                }
            }
        }
        #endregion
    }
}
