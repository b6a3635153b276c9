/*
 * Holds the game's tuning data as a ScriptableObject asset: PVP name colours, per-language word
 * files, the reward threshold lists, PVP and AI timing, costs, and coin amounts. Code reads it
 * through Inst, which loads the asset named "DataTable" from a Resources folder the first time and
 * caches it.
 */
using System.Collections.Generic;
using UnityEngine;
using wuxingogo.Runtime;

namespace Data
{
    [CreateAssetMenu(fileName = "DataTable")]
    public class DataTable : XScriptableObject
    {
        /// <summary>
        /// Cache for Inst. It stays null until the first successful load.
        /// </summary>
        private static DataTable instance = null;

        public Color PVPNameNormalFont;
        public Color PVPNameYouFont;
        public Color PVPResultNormalNameFont;
        public Color PVPResultYourNameFont;


        [Language("Assets/WordData/daily_challenge_en.json")] public TextAsset DailyChallenge;
        [Language]public TextAsset ExtraWord;
        [Language]public TextAsset HardWord;
        [Language]public TextAsset MainWord;
        [Language]public TextAsset PVPWord;
        [Language]public LanguageSetting language;

        public int InitCoinCount = 0;

        /// <summary>
        /// AchievementManager reads each of these lists as rising thresholds, and it takes the last
        /// entry as the top goal. A list used there must not be empty.
        /// </summary>
        public List<int> LoginRewardTabel = new List<int>();
        public List<int> FindWordsRewardTable = new List<int>();
        public List<int> CompleteRewardTable = new List<int>();
        public List<int> HiddenWordsRewardTable = new List<int>();
        public List<int> UseHintRewardTable = new List<int>();
        public List<int> EnterPVPRewardTable = new List<int>();
        public List<int> WinPVPRewardTable = new List<int>();
        public List<int> WatchAdsRewardTable = new List<int>();
        public List<int> PurchaseTimesRewardTable = new List<int>();

        public float PVPPlayerEnterTimeBase = 0.5f;
        public float PVPPlayerEnterTimeRandom = 3.0f;

        public int UnLockPVPLevel = 15;
        public int PVPTotalReward = 100;


        /// <summary>
        /// The header reads "AI appearance probability". The next two headers read "AI base time to
        /// finish a word" and "AI extra random time to finish a word".
        /// </summary>
        [Header("AI出现概率")]
        public List<int> ComputerAIAppearProbability = new List<int>();
        [Header("AI完成单词基础时间")]
        public List<float> ComputerFinishTimeBase = new List<float>();
        [Header("AI完成单词额外随机时间")]
        public List<float> ComputerFinishTimeRandom = new List<float>();

        public string NeedSmallerFont = "áàâäãæçéèêëíîïñóôöõœßúùûüÿâçğİîöşüûÁÀÂÄÃÆÇÉÈÊËÍÎÏÑÓÔÖÕŒßÚÙÛÜŸÂÇĞÂÇĞ";

        public float InterstitialAds_DeltaTime = 80f;

        public int HintCost = 50;
        public int PVPCost = 10;

        public int VedioReward = 5;
        public int VedioRewardMaxTimes = 5;

        public int ArchievementReward = 30;

        /// <summary>
        /// Seven entries, one coin amount per day.
        /// </summary>
        public int[] DailyLoginCoin = { 25, 35, 45, 55, 65, 85, 100 };

        public int NovicesPackageCoin = 500;
        public int NovicesPackageWorth = 5;

        public static DataTable Inst
        {
            get
            {
                // If no asset named "DataTable" is found, instance stays null and every later
                // access tries the load again.
                if (instance == null)
                {
                    instance = Resources.Load<DataTable>("DataTable");
                }
                return instance;
            }

        }

    }





}
