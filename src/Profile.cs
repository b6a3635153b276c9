/*
 * Holds one player's saved progress, settings, counters and reward tallies in public fields, and
 * moves them between memory and PlayerPrefs. TryLoadGame_Merge is the entry point: NewGame fills
 * defaults, then LoadGame_OLD tries a single Base64 blob stored under the key
 * savePrefix*saveVersion. If that blob reads fully, its key is deleted and a save is scheduled;
 * otherwise LoadGameNew reads every field back under its own key and ends in PostLoad. Writes are
 * deferred: SaveGame only arms a counter, and Update counts it down before SaveGameNew writes
 * every field and flushes PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Data;

public class Profile : GameSave
{
    /// <summary>
    /// Together these form the key of the single-blob save, "WORD*5". Once its data has been read,
    /// TryLoadGame_Merge deletes the key, after which LoadGame_OLD returns -1 and the per-field
    /// keys are used.
    /// </summary>
    public const string savePrefix = "WORD";
	public const int saveVersion = 5;
    
    /// <summary>
    /// The PlayerPrefs keys in SaveGameNew and LoadGameNew are string literals equal to the field
    /// names, so renaming a field does not change its key.
    /// </summary>
    public int coins;
	public int xp;
	public bool has_noAds;
	public bool mute_sound;
	public bool mute_music;
	public bool rate_done;
	public bool hide_rate;
	public bool show_intro;

    public int dailyBonus_lastDay;
	public int dailyBonus_gotCount;
	public int comp_picker;
	public int comp_pack;
	public int comp_level;

	/// <summary>
	/// Index of a suspended level within StaticData.global_levels, or -1 for none; the legacy load
	/// sets it from that level's globalInd.
	/// </summary>
	public int suspen_globalId;
	public List<string> suspen_words;
	public List<string> suspen_hints;
	public List<string> donut_words;
	public string gingerWord;
	public int gingerStep;

	public List<string> extra_words;
	public int extra_sessionCount;
	public int watchAd_lastDay;
	public int watchAd_count;
	public bool startKit_anyPurchased;
	public DateTime startKit_triggerTime;
	public bool startKitPurchased;
	public string butterfly_word;
	public string butterfly_status;
	public int butterfly_step;
	public bool butterfly_firstTime;
	public DateTime dc_firstDay;
	public List<DateTime> dc_days;
	public int dc_rewardGetTimes;
	public int inday_progess;
	public DateTime inday_date;
	public DateTime last_AdsTime;

    /// <summary>
    /// StaticData.ParseLevelJson reads this to choose its word file and the "A_" or "B_" prefix.
    /// </summary>
    public bool HasPurchased;
    public bool HasFreeHint;
    public bool HasNotice;
    public int UserPhoto;

    public int LevelSpentTime;  
    public int LevelPerSpentTime;
    public int CompletedLevelCount;
    public int HintUsed;

    public DateTime LastLoginTime;
    public int LoginWithDayTimes;

    public int PlayPVPTimes;
    public int WinPVPTimes;
    public int PlayAdsTimes;
    public int PurchaseTimes;

    public int LoginReward;
    public int CompleteLevelReward;
    public int FindWordReward;
    public int FindHiddenWordReward;
    public int HintUsedReward;
    public int EnterPVPReward;
    public int WinPVPReward;
    public int WatchVedioReward;
    public int PurchaseReward;

    public List<String> FindedWord;
    /// <summary>
    /// Starts true both here and in NewGame, so a new profile has PVP locked until some code clears
    /// it.
    /// </summary>
    public bool isLockPVP = true;
    public String UserName = "DefaultName";
    public DateTime PVPEndTime;
    public bool isReceiveTiroPkg;
    public DateTime TrioPkgTime;
    /// <summary>
    /// Puts each saved field to its starting value and gives each list a new empty instance.
    /// TryLoadGame_Merge calls it first, so fields hold these values before any stored data is
    /// read. LoadGame_OLD relies on the lists created here when it clears and fills suspen_words.
    /// </summary>
    public void NewGame()
	{
        // Starting coins come from DataTable, not a constant, so DataTable.Inst must be ready
        // before a new profile is made.
        coins = DataTable.Inst.InitCoinCount;
        xp = 0;
        has_noAds = false;
        mute_sound = false;
        mute_music = false;
        rate_done = false;
        hide_rate = false;
        show_intro = true;
        dailyBonus_lastDay = 0;
        dailyBonus_gotCount = 0;
        comp_picker = 0;
        comp_pack = 0;
        comp_level = -1; // 还没开始玩
        suspen_globalId = -1;
        suspen_words = new List<string>();
        suspen_hints = new List<string>();
        donut_words = new List<string>();
        gingerWord = string.Empty;
        gingerStep = 0;
        extra_words = new List<string>();
        extra_sessionCount = 0;
        watchAd_lastDay = 0;
        watchAd_count = 0;
        startKit_anyPurchased = false;
        startKit_triggerTime = DateTime.MinValue;
        startKitPurchased = false;
        butterfly_word = string.Empty;
        butterfly_status = string.Empty;
        butterfly_step = 0;
        butterfly_firstTime = true;
        dc_firstDay = DateTime.MinValue;
        dc_days = new List<DateTime>();
        dc_rewardGetTimes = 0;
        inday_progess = 0;
        inday_date = DateTime.MinValue;
        last_AdsTime = DateTime.MinValue;

        HasPurchased = false;
        HasNotice = true;
        UserPhoto = 0;

        LevelSpentTime = 0;
        LevelPerSpentTime = 0;
        CompletedLevelCount = 0;
        HintUsed = 0;

        LastLoginTime = DateTime.MinValue; ;
        LoginWithDayTimes = 0;
        PVPEndTime = DateTime.MinValue;
        PlayPVPTimes = 0;
        WinPVPTimes = 0;
        PlayAdsTimes = 0;
        PurchaseTimes = 0;

        FindedWord = new List<string>();
        LoginReward = 0;
        CompleteLevelReward = 0;
        FindWordReward = 0;
        FindHiddenWordReward = 0;
        HintUsedReward = 0;
        EnterPVPReward = 0;
        WinPVPReward = 0;
        WatchVedioReward = 0;
        PurchaseReward = 0;

        isLockPVP = true;
        UserName = "DefaultName";

        isReceiveTiroPkg = false;
        // Unlike the other times, this is set from the current local clock: one day after the
        // profile is created. For example, a profile made at 09:00 gets 09:00 on the next day.
        TrioPkgTime = DateTime.Now.AddDays(1);
    }

    /// <summary>
    /// Writes every field and then flushes PlayerPrefs. It runs through the countdown in Update,
    /// never straight from SaveGame, and at once on quit, which no frame follows.
    /// </summary>
    public void SaveGameNew()
    {
        Debug.Log("SaveGameNew");
        // LoadGameNew must read with the same key strings, or a value written here is not found
        // again.
        SaveValue(coins, "coins");
        SaveValue(xp, "xp");
        SaveValue(has_noAds, "has_noAds");
        SaveValue(mute_sound, "mute_sound");
        SaveValue(mute_music, "mute_music");
        SaveValue(rate_done, "rate_done");
        SaveValue(hide_rate, "hide_rate");
        SaveValue(show_intro, "show_intro");
        SaveValue(dailyBonus_lastDay, "dailyBonus_lastDay");
        SaveValue(dailyBonus_gotCount, "dailyBonus_gotCount");
        SaveValue(comp_picker, "comp_picker");
        SaveValue(comp_pack, "comp_pack");
        SaveValue(comp_level, "comp_level");
        SaveValue(suspen_globalId, "suspen_globalId");
        SaveValue(suspen_words, "suspen_words");
        SaveValue(suspen_hints, "suspen_hints");
        SaveValue(donut_words, "donut_words");
        SaveValue(gingerWord, "gingerWord");
        SaveValue(gingerStep, "gingerStep");
        SaveValue(extra_words, "extra_words");
        SaveValue(extra_sessionCount, "extra_sessionCount");
        SaveValue(watchAd_lastDay, "watchAd_lastDay");
        SaveValue(watchAd_count, "watchAd_count");
        SaveValue(startKit_anyPurchased, "startKit_anyPurchased");
        SaveValue(startKit_triggerTime, "startKit_triggerTime");
        SaveValue(startKitPurchased, "startKitPurchased");
        SaveValue(butterfly_word, "butterfly_word");
        SaveValue(butterfly_status, "butterfly_status");
        SaveValue(butterfly_step, "butterfly_step");
        SaveValue(butterfly_firstTime, "butterfly_firstTime");
        SaveValue(dc_days, "dc_days");
        SaveValue(dc_rewardGetTimes, "dc_rewardGetTimes");
        SaveValue(inday_progess, "inday_progess");
        SaveValue(inday_date, "inday_date");

        SaveValue(dc_firstDay, "dc_firstDay");
        SaveValue(last_AdsTime, "last_AdsTime");


        SaveValue(HasPurchased, "HasPurchased");
        SaveValue(HasNotice, "HasNotice");
        SaveValue(UserPhoto, "UserPhoto");

        SaveValue(LevelSpentTime, "LevelSpentTime");
        SaveValue(LevelPerSpentTime, "LevelPerSpentTime");
        SaveValue(CompletedLevelCount, "CompletedLevelCount");
        SaveValue(HintUsed, "HintUsed");

        SaveValue(PVPEndTime, "PVPEndTime");
        SaveValue(LastLoginTime, "LastLoginTime");
        SaveValue(LoginWithDayTimes, "LoginWithDayTimes");//连续登录次数

        SaveValue(FindedWord, "FindedWord");
        SaveValue(PlayPVPTimes, "PlayPVPTimes");
        SaveValue(WinPVPTimes, "WinPVPTimes");
        SaveValue(PlayAdsTimes, "PlayAdsTimes");
        SaveValue(PurchaseTimes, "PurchaseTimes");

        SaveValue(LoginReward, "LoginReward");
        SaveValue(CompleteLevelReward, "CompleteLevelReward");
        SaveValue(FindWordReward, "FindWordReward");
        SaveValue(FindHiddenWordReward, "FindHiddenWordReward");
        SaveValue(HintUsedReward, "HintUsedReward");
        SaveValue(EnterPVPReward, "EnterPVPReward");
        SaveValue(WinPVPReward, "WinPVPReward");
        SaveValue(WatchVedioReward, "WatchVedioReward");
        SaveValue(PurchaseReward, "PurchaseReward");

        SaveValue(isLockPVP, "isLockPVP");
        SaveValue(UserName, "UserName");

        SaveValue(isReceiveTiroPkg, "isReceiveTiroPkg");
        SaveValue(TrioPkgTime, "TrioPkgTime");

        // Writes the values set above to disk at once, instead of waiting for Unity to write them
        // on quit.
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Reads each field back under the key SaveGameNew wrote. The order differs a little from the
    /// save order, which does not matter because each key stands alone. It ends with PostLoad to
    /// repair values.
    /// </summary>
    public void LoadGameNew()
    {
        LoadValue(ref coins, "coins");
        LoadValue(ref xp, "xp");
        LoadValue(ref has_noAds, "has_noAds");
        LoadValue(ref mute_sound, "mute_sound");
        LoadValue(ref mute_music, "mute_music");
        LoadValue(ref rate_done, "rate_done");
        LoadValue(ref hide_rate, "hide_rate");
        LoadValue(ref show_intro, "show_intro");
        LoadValue(ref dailyBonus_lastDay, "dailyBonus_lastDay");
        LoadValue(ref dailyBonus_gotCount, "dailyBonus_gotCount");
        LoadValue(ref comp_picker, "comp_picker");
        LoadValue(ref comp_pack, "comp_pack");
        LoadValue(ref comp_level, "comp_level");
        LoadValue(ref suspen_globalId, "suspen_globalId");
        LoadValue(ref suspen_words, "suspen_words");
        LoadValue(ref suspen_hints, "suspen_hints");
        LoadValue(ref donut_words, "donut_words");
        LoadValue(ref gingerWord, "gingerWord");
        LoadValue(ref gingerStep, "gingerStep");
        LoadValue(ref extra_words, "extra_words");
        LoadValue(ref extra_sessionCount, "extra_sessionCount");
        LoadValue(ref watchAd_lastDay, "watchAd_lastDay");
        LoadValue(ref watchAd_count, "watchAd_count");
        LoadValue(ref startKit_anyPurchased, "startKit_anyPurchased");
        LoadValue(ref startKit_triggerTime, "startKit_triggerTime");
        LoadValue(ref startKitPurchased, "startKitPurchased");
        LoadValue(ref butterfly_word, "butterfly_word");
        LoadValue(ref butterfly_status, "butterfly_status");
        LoadValue(ref butterfly_step, "butterfly_step");
        LoadValue(ref butterfly_firstTime, "butterfly_firstTime");
        LoadValue(ref dc_days, "dc_days");
        LoadValue(ref dc_rewardGetTimes, "dc_rewardGetTimes");
        LoadValue(ref inday_progess, "inday_progess");
        LoadValue(ref inday_date, "inday_date");

        LoadValue(ref dc_firstDay, "dc_firstDay");
        LoadValue(ref last_AdsTime, "last_AdsTime");

        LoadValue(ref HasPurchased, "HasPurchased");
        LoadValue(ref HasNotice, "HasNotice");
        LoadValue(ref UserPhoto, "UserPhoto");

        LoadValue(ref PVPEndTime, "PVPEndTime");
        LoadValue(ref LevelSpentTime, "LevelSpentTime");
        LoadValue(ref LevelPerSpentTime, "LevelPerSpentTime");
        LoadValue(ref CompletedLevelCount, "CompletedLevelCount");
        LoadValue(ref HintUsed, "HintUsed");
        LoadValue(ref LastLoginTime, "LastLoginTime");
        LoadValue(ref LoginWithDayTimes, "LoginWithDayTimes");
        LoadValue(ref FindedWord, "FindedWord");

        LoadValue(ref PlayPVPTimes, "PlayPVPTimes");
        LoadValue(ref WinPVPTimes, "WinPVPTimes");
        LoadValue(ref PlayAdsTimes, "PlayAdsTimes");
        LoadValue(ref PurchaseTimes, "PurchaseTimes");

        LoadValue(ref LoginReward, "LoginReward");
        LoadValue(ref CompleteLevelReward, "CompleteLevelReward");
        LoadValue(ref FindWordReward, "FindWordReward");
        LoadValue(ref FindHiddenWordReward, "FindHiddenWordReward");
        LoadValue(ref HintUsedReward, "HintUsedReward");
        LoadValue(ref EnterPVPReward, "EnterPVPReward");
        LoadValue(ref WinPVPReward, "WinPVPReward");
        LoadValue(ref WatchVedioReward, "WatchVedioReward");
        LoadValue(ref PurchaseReward, "PurchaseReward");
        LoadValue(ref isLockPVP, "isLockPVP");
        LoadValue(ref UserName, "UserName");

        LoadValue(ref isReceiveTiroPkg, "isReceiveTiroPkg");
        LoadValue(ref TrioPkgTime, "TrioPkgTime");

        PostLoad();
    }

    /// <summary>
    /// Repairs a loaded profile: a negative coin balance, such as -15, is reset to 200, while zero
    /// and positive balances are kept.
    /// </summary>
    public void PostLoad()
    {
        if (coins < 0)
        {
            coins = 200;
        }
    }

    /// <summary>
    /// Loads the profile at startup, choosing between the single-blob save and the per-field keys.
    /// It begins with NewGame, so any values set on the profile before this call are lost.
    /// </summary>
    public void TryLoadGame_Merge()
    {
        // 1. 首先看看旧存档是不是还在(小于2.0版本的存档都存在旧存档) 看看有木有数据
        NewGame();
        // 0 means the whole blob was read. Any other code (-1 for no key or bad Base64, -2 to -4
        // for a read error at a later stage) falls through to the per-field keys.
        int loadOld = LoadGame_OLD();
        if (loadOld == 0)
        {
            // 2.0时代,有旧存档,写进新存档,删掉旧存档
            string save_str = savePrefix + '*' + saveVersion;
            // Deleting the blob key makes LoadGame_OLD return -1 on later launches, so data is
            // taken from the blob only once.
            PlayerPrefs.DeleteKey(save_str);
            // SaveGame only arms the countdown; the converted data reaches the per-field keys when
            // Update has run enough times to call SaveGameNew.
            SaveGame();
        }
        else
        {
            LoadGameNew();
        }
    }

    /// <summary>
    /// Reads the single-blob save into the fields: the stored string is Base64-decoded and then
    /// read as ints, bools and strings in a fixed order. Returns 0 on success and a negative code
    /// for the stage that failed.
    /// </summary>
    int LoadGame_OLD()
    {
        string save_str = savePrefix + '*' + saveVersion;
        if (!PlayerPrefs.HasKey(save_str)) return -1;

        string profile = PlayerPrefs.GetString(save_str);

        // A null result means the string could not be decoded; this returns the same code as a
        // missing key.
        byte[] bs = ProfileUtils.GetBytesFromBase64(profile);
        if (bs == null)
        {
            return -1;
        }

        LittleStreamReader mr = new LittleStreamReader(ref bs);

        // The reads must follow the order the blob was written in; the stream holds no field
        // names, so one extra or missing read shifts every later value.
        coins = mr.ReadInt();
        xp = mr.ReadInt();
        has_noAds = mr.ReadBool();
        mute_sound = mr.ReadBool();
        mute_music = mr.ReadBool();
        rate_done = mr.ReadBool();
        hide_rate = mr.ReadBool();
        show_intro = mr.ReadBool();
        dailyBonus_lastDay = mr.ReadInt();
        dailyBonus_gotCount = mr.ReadInt();
        comp_picker = mr.ReadInt();
        comp_pack = mr.ReadInt();
        comp_level = mr.ReadInt();

        // hasError is checked once for the whole group, so a short stream is detected here rather
        // than at the first read that failed.
        if (mr.hasError) return -2;

        //挂起的3个字段
        {
            string suspen_words_str = mr.ReadString();
            if (mr.hasError)
            {
                return -3;
            }
            // The words were stored joined by '*', so "CAT*DOG" gives CAT and DOG; as with
            // String.Split, an empty string gives one empty entry.
            string[] wordlist = suspen_words_str.Split('*');
            // Clear works on the list that NewGame created.
            suspen_words.Clear();

            for (int i = 0; i < wordlist.Length; i++)
            {
                suspen_words.Add(wordlist[i]);
            }

            // The hints string is read to move past it in the stream; suspen_hints is left empty.
            string suspen_hints_str = mr.ReadString();
            if (mr.hasError)
            {
                return -3;
            }
            suspen_hints.Clear();

            // These locals shadow the fields of the same names. They identify the suspended level
            // only to look up its global index, and the fields keep the values read earlier.
            int comp_picker = mr.ReadInt();
            int comp_pack = mr.ReadInt();
            int comp_level = mr.ReadInt();
            suspen_globalId = -1;
            // TryGetLevel returns null for indices outside the parsed data, which leaves
            // suspen_globalId at -1. StaticData.self must already be set by StaticData.Init.
            SD_Level level = StaticData.self.TryGetLevel(comp_picker, comp_pack, comp_level);
            if (level != null)
            {
                suspen_globalId = level.globalInd;
            }

            if (mr.hasError)
            {
                return -4;
            }
        }

        return 0; // 读取成功
    }

    /// <summary>
    /// Turns a DateTime into a whole day number counted from DateTime.MinValue. Two times on the
    /// same date get the same value, and consecutive dates differ by one.
    /// </summary>
    public static int GetDay(DateTime dat)
    {
        // Ticks per day are built in a long: 3600 × 24 × 10,000,000 = 864,000,000,000, far beyond
        // int range. For example, a time 36 hours past MinValue has 1,296,000,000,000 ticks and
        // gives day 1.
        long OneDayStamp = 3600;
        OneDayStamp *= 24;
        OneDayStamp *= 10000000;

        // The quotient fits an int, since the latest DateTime is about 3.65 million days after
        // MinValue.
        return (int)(dat.Ticks / OneDayStamp);
    }

    /// <summary>
    /// Number of Update calls between the last SaveGame and the write.
    /// </summary>
    const int SAVE_COUNT_MXA = 5;
    /// <summary>
    /// Pending countdown; 0 means no save is waiting.
    /// </summary>
    int saveCount;

    /// <summary>
    /// Deferred saves happen only while this is being called. After SaveGame sets 5, the calls
    /// count down 4, 3, 2, 1, 0, and the fifth call writes.
    /// </summary>
    public void Update()
    {
        if (saveCount > 0)
        {
            --saveCount;
            if (saveCount <= 0)
            {
                SaveGameNew();
                saveCount = 0;
            }
        }
    }

    /// <summary>
    /// Restarts the countdown on every call, so many changes in a row lead to a single SaveGameNew,
    /// once SAVE_COUNT_MXA Updates pass with no further call.
    /// </summary>
    public void SaveGame()
    {
        saveCount = SAVE_COUNT_MXA;
    }
}
