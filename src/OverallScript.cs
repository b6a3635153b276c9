/*
 * Central scene object that builds the game's data and managers at startup and then routes level
 * play, daily levels, coins, music and ads. Start sets the static self reference, parses level
 * data and loads the profile before it initialises notifications, achievements, purchases, ads,
 * the game modes and the UI, since those read the profile. StartGame records the current picker,
 * pack and level. CompleteLevel, OnLevelCompleteExit and DoStartNextLevel later read these to
 * reward progress and choose what plays next. Coin changes save the profile immediately, and
 * quitting saves it again.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using wuxingogo.Runtime;
using Mgr;


public class OverallScript : XMonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so any script reading it before this object's Start has run sees null.
    /// </summary>
    public static OverallScript self;

    public UIScript uis;

    public MainGame mainGame;
    public GridGame gridGame;
    public PVEGame pvpGame;

    public AudioSource ass_musicA;
    public AudioSource ass_musicB;
    public AudioSource ass_musicC;

    public StaticData sdata;
    public Profile profile;
    
    public IAPManager iap;

    public AdsManager_Adincube ads;

    public Mgr.NotificationMgr NoticeManager;
    public Mgr.AchievementManager AchievementMgr;
    public DebugSetting debug;
    public BlackCover cover;

    public ParticleSystem ps_cele;
    public ParticleSystem ps_answer;
    public ParticleSystem ps_bottle;
    public ParticleSystem ps_bread;
    public ParticleSystem ps_cele2;
    public GameObject pb_fx_unlocked;
    public GameObject pb_fx_coin;
    public UniShare share;
    [HideInInspector]
    public int cur_picker;
    [HideInInspector]
    public int cur_pack;
    [HideInInspector]
    public int cur_level;
    [HideInInspector]
    public SD_Level comp_sdLevel;

    [HideInInspector]
    public bool mute_sound;
    [HideInInspector]
    public bool mute_music;
    public string language = "en";

    public List<Color> letter_colors;
    public List<Color> line_colors;
    public System.DateTime today;

    public bool isAmazon;
    void Start()
    {
        XLogger.Log("Overall Script ====== 1");
        self = this;
        today = System.DateTime.Today;
        debug = GetComponent<DebugSetting>();
        if (debug != null)
        {
            debug.Init();
        }
        else
        {
            // Without a DebugSetting on the object, one with every switch off takes its place, so
            // the switches read below and in the other scripts are off rather than missing.
            debug = gameObject.AddComponent<DebugSetting>();
        }

        XLogger.Log("Overall Script ====== 2");


        LanguageSetting.SetLanguage(language);

        sdata = XScriptableObject.Create<StaticData>();
        profile = XScriptableObject.Create<Profile>();
        // The levels are parsed before the profile loads, since an old packed save looks its level
        // up in them; a purchased profile then switches to its own word file.
        sdata.Init();
        profile.TryLoadGame_Merge();
        if (profile.HasPurchased) sdata.ParseLevelJson();



        XLogger.Log("Overall Script ====== 4");
        // Makes 20 random draws from the level data's extra words and adds the ones the profile
        // lacks. Repeated draws are skipped, so up to 20 words are added and the session count
        // rises once per word added.
        if (debug.completeSomeHiddenWord)
        {
            List<string> keys = new List<string>(StaticData.self.extra_words.Keys);
            for (int i = 0; i < 20; i++)
            {
                int ran0 = UnityEngine.Random.Range(0, StaticData.self.extra_words.Count);
                string key = keys[ran0];
                if (!profile.extra_words.Contains(key))
                {
                    profile.extra_words.Add(key);
                    profile.extra_sessionCount++;
                }
            }
        }

        XLogger.Log("Overall Script ====== 5");


        // The notification and achievement managers run after the profile loads and the language
        // is set, because they read its flags and localized text.
        NoticeManager.Init();
        AchievementMgr.InitManager();
        
        iap = new IAPManager();

        XLogger.Log("Overall Script ====== 6");

        ads = new AdsManager_Adincube();
        ads.Init();

        mainGame.Init();
        gridGame.Init();
        pvpGame.Init();
        SetMuteSound(profile.mute_sound);
        SetMuteMusic(profile.mute_music);
        uis.Init();

        XLogger.Log("Overall Script ====== 7");

        // These debug overrides are applied after every manager and the UI were initialised from
        // the loaded profile.
        if (debug.forceNewProfile)
        {
            profile.NewGame();
        }

        if (debug.hintFree)
        {
            Data.DataTable.Inst.HintCost = 0;
        }

        if (debug.hasNoAds)
        {
            profile.has_noAds = true;
        }

        XLogger.Log("Overall Script ====== 8");

        // Caches the level data of the highest completed level. CompleteLevel refreshes it when
        // that level changes.
        comp_sdLevel = StaticData.self.TryGetLevel(profile.comp_picker, profile.comp_pack, profile.comp_level);

        share.callback += OnShareCallback;

        ads.HideBanner();

    }

    void OnShareCallback()
    {
        uis.ShowPopup(UIPopup.SHARE);
    }

    void Update()
    {
        if (ads != null)
        {
            ads.Update();
        }

        if (profile != null )
        {
            profile.Update();
        }
        // Escape also fires for the Android back button in Unity, so both go through the UI's back
        // handling.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            uis.OnBackBtn();
        }
    }

    /// <summary>
    /// The stored cur_picker, cur_pack and cur_level are what the level completion methods below
    /// read.
    /// </summary>
    public void StartGame(int picker,int pack,int level)
    {
        cur_picker = picker;
        cur_pack = pack;
        cur_level = level;
        mainGame.PrepareForLevel(picker,pack,level);
        uis.panelLevelGroup.gameObject.SetActive(false);
        uis.panelMain.gameObject.SetActive(false);
        uis.bg_bottom_tittle.SetActive(false);
        uis.bg_bottom_play.SetActive(true);
        self.SwitchMusicB();
    }

    public void StartPVP()
    {
        uis.bg_bottom_tittle.SetActive(false);
    }

    /// <summary>
    /// Starts the level after the highest completed one. When GetNextLevel finds none, it replays
    /// the highest completed level.
    /// </summary>
    public void QuickStartLevel()
    {
        uis.ReplaceGamingBg(true);
        int target_picker,target_pack,target_level;
        bool bfind = MainGame.GetNextLevel(profile.comp_picker, profile.comp_pack,profile.comp_level,out target_picker,out target_pack, out target_level);
        if (bfind)
        {
            StartGame(target_picker, target_pack, target_level);
        }
        else{
            StartGame(profile.comp_picker, profile.comp_pack, profile.comp_level);
        }
    }

    /// <summary>
    /// Daily levels come in groups of three, one group per day, and the groups repeat in a cycle.
    /// For example, with 30 daily levels there are 10 groups. Day 23 with progress 1 gives 23 % 10
    /// = 3, and index 3 × 3 + 1 = 10. It returns without starting anything when today's three are
    /// done or fewer than three levels exist.
    /// </summary>
    public void ContinueDailyLevel()
    {
        if (self.profile.inday_progess >= 3)
        {
            return;
        }
        System.TimeSpan timeSpan = self.profile.inday_date - self.profile.dc_firstDay;

        int totalRound = StaticData.self.daily_levels.Count / 3;
        if (totalRound <= 0)
        {
            return;
        }


        // The day count is truncated to whole days between the first daily day and the stored
        // in-day date.
        int hasPlayedDays = (int)timeSpan.TotalDays;
        int realHasPlayedDays = hasPlayedDays % totalRound;
        int todayProgress = self.profile.inday_progess;

        int srcData = realHasPlayedDays * 3 + todayProgress;

        if (srcData >= StaticData.self.daily_levels.Count)
        {
            return;
        }

        print("USE LEVEL:" + srcData);

        SD_DailyLevel level = StaticData.self.daily_levels[srcData];

        uis.SwitchPanel(gridGame);
        gridGame.PrepareForDailyLevel(level, self.profile.inday_progess);
        uis.bg_bottom_tittle.SetActive(false);
        uis.bg_bottom_play.SetActive(true);
        self.SwitchMusicB();
    }

    /// <summary>
    /// The last level of the last pack, when it is the latest, shows the level-up popup and plays
    /// the group animation once that popup closes. The last level of any other pack plays the
    /// animation directly. Both branches return before DoStartNextLevel, so no next level starts
    /// there.
    /// </summary>
    public void OnLevelCompleteExit(bool isLatestLevel)
    {
        SD_Pack sdpack = StaticData.self.TryGetPack(cur_picker, cur_pack);
        bool b_endofpack = (cur_level == sdpack.levels.Count - 1);
        SD_Picker sdpicker = StaticData.self.TryGetPicker(cur_picker);
        bool b_endofpicker = (cur_pack == sdpicker.packs.Count - 1);
        if (b_endofpicker && b_endofpack && isLatestLevel)
        {
            (uis.popups[(int)(UIPopup.LEVEL_UP)] as PopupLevelUp).ShowLevelUp(cur_picker);
            (uis.popups[(int)(UIPopup.LEVEL_UP)] as PopupLevelUp).close_action = () =>
            {
                StartLevelGroupCompleteAnimation();
            };

            return;
        }
        else if (b_endofpack && isLatestLevel)
        {
            StartLevelGroupCompleteAnimation();

            return;
        }
        // The rate popup appears on the first level of a pack outside picker 0 until rating is
        // done. Otherwise an interstitial shows from picker 1 onward.
        if (!profile.rate_done && cur_level == 0 && cur_picker > 0)
        {
            uis.ShowPopup(UIPopup.RATE);
        }
        else if (cur_picker >= 1)
        {
            ads.ShowPic(string.Empty);
        }

        DoStartNextLevel();
    }

    void StartLevelGroupCompleteAnimation()
    {
        mainGame.gameObject.SetActive(false);
        uis.panelLevelGroup.gameObject.SetActive(true);
        uis.panelLevelGroup.Render_LevelGroups();
        uis.panelLevelGroup.SwitchBackInstant();
        uis.panelLevelGroup.PlayCompleteUnlockAni(cur_picker, cur_pack, cur_level);
    }

    public void DoStartNextLevel()
    {
        int target_picker, target_pack, target_level;
        bool bfind = MainGame.GetNextLevel(cur_picker, cur_pack, cur_level, out target_picker, out target_pack, out target_level);
        if (bfind)
        {
            StartGame(target_picker, target_pack, target_level);
        }
        else
        {
            StartGame(cur_picker, cur_pack, cur_level);
        }

    }

    /// <summary>
    /// Returns true and gives rewards only when the current level is beyond the highest completed
    /// one.
    /// </summary>
    public bool CompleteLevel()
    {
        // Packs the position into one comparable number, for example picker 1, pack 2, level 5
        // gives 10205. The order holds only while pack and level stay below 100.
        int new_id = cur_picker * 10000 + cur_pack * 100 + cur_level;
        int comp_id = profile.comp_picker * 10000 + profile.comp_pack * 100 + profile.comp_level;

        if (new_id > comp_id)
        {
            profile.comp_picker = cur_picker;
            profile.comp_pack = cur_pack;
            profile.comp_level = cur_level;
            comp_sdLevel = StaticData.self.TryGetLevel(profile.comp_picker, profile.comp_pack, profile.comp_level);

            Debug.Log("CompleteLevel NEW" + cur_picker + " - " + cur_pack + " - " + cur_level);

            // The coin and XP amounts come from the same call, so both rewards are equal.
            int reward = ConstData.Get_Level_RewardCoin(cur_level);
            int newReward = ConstData.Get_Level_RewardCoin(cur_level);
            AddCoin(reward);
            profile.xp += newReward;

            profile.SaveGame();
            return true;
        }
        Debug.Log("CompleteLevel OLD" + cur_picker + " - " + cur_pack + " - " + cur_level);

        return false;
    }

    public void FaceBook_login()
    {
    }

    [XAttribute]
    public void AddCoin(int diff,bool updateCoins = true )
    {
        if(diff <= 0)
        {
            return;
        }
        profile.coins += diff;
        if(updateCoins) uis.UpdateCoins();
        profile.SaveGame();
    }

    /// <summary>
    /// Does not compare the amount with the balance, so callers check that the player can afford it
    /// first.
    /// </summary>
    public void CostCoin(int diff)
    {
        if (diff <= 0)
        {
            return;
        }


        profile.coins -= diff;
        uis.UpdateCoins();
        profile.SaveGame();
    }

    public void BuyNoAds()
    {
        profile.has_noAds = true;
        profile.SaveGame();
    }

    /// <summary>
    /// Updates the profile field without calling SaveGame, so the value is written the next time
    /// something saves.
    /// </summary>
    public void SetMuteSound(bool value)
    {
        mute_sound = value;
        Singleton<SFXManager>.self.mute = value;
        profile.mute_sound = value;
    }

    /// <summary>
    /// Disables the three music sources instead of changing their volume, so crossfade tweens can
    /// still change volume while muted.
    /// </summary>
    public void SetMuteMusic(bool value)
    {
        mute_music = value;
        ass_musicA.enabled = !value;
        ass_musicB.enabled = !value;
        ass_musicC.enabled = !value;
        profile.mute_music = value;
    }

    /// <summary>
    /// DOKill stops any running fades on both sources so they do not fight the new ones. The
    /// incoming track rises over 3 seconds while the outgoing one falls over 1.
    /// </summary>
    public void SwitchMusicA()
    {
        ass_musicA.DOKill();
        ass_musicB.DOKill();
        ass_musicA.DOFade(1f, 3f);
        ass_musicB.DOFade(0f, 1f);
    }

    public void SwitchMusicB()
    {
        ass_musicA.DOKill();
        ass_musicB.DOKill();
        ass_musicB.DOFade(1f, 3f);
        ass_musicA.DOFade(0f, 1f);
    }

    /// <summary>
    /// Crossfades from track A to track C and leaves track B untouched. SwitchMusicCOff reverses
    /// the fade.
    /// </summary>
    [XAttribute]
    public void SwitchMusicC()
    {
        ass_musicA.DOKill();
        ass_musicA.DOFade(0f, 1f);
        ass_musicC.DOKill();
        ass_musicC.DOFade(1f, 3f);
    }

    [XAttribute]
    public void SwitchMusicCOff()
    {
        ass_musicC.DOKill();
        ass_musicC.DOFade(0f, 1f);
        ass_musicA.DOKill();
        ass_musicA.DOFade(1f, 3f);
    }

    /// <summary>
    /// Spawns the effect under parent at its local origin with unit scale, replays its Animator if
    /// one is present, and destroys it after time seconds. The returned object stops existing once
    /// that time has passed.
    /// </summary>
    public GameObject GenFX_FX1(GameObject go,Transform parent, float time)
    {
        GameObject go_fx = Instantiate(go,parent);
        go_fx.transform.localScale = Vector3.one;
        go_fx.transform.localPosition = Vector2.zero;
        if (go_fx.GetComponent<Animator>() != null)
        {
            go_fx.GetComponent<Animator>().Play(0);
        }
        Destroy(go_fx, time);
        return go_fx;
    }

    /// <summary>
    /// Clears the free-hint flag and grants the hint at once, before the ad is shown. With
    /// OnRewardVedioFinish cleared, finishing the ad triggers nothing further here.
    /// </summary>
    public void ShowRewardVedio(int id)
    {
        NotificationMgr.HasFreeHint = false;
        ads.OnRewardVedioFinish = null;
        RewardVedioFinish();
        ads.ShowReward();
    }

    [XAttribute]
    void RewardVedioFinish()
    {
        if (mainGame.CanHint()) mainGame.DoHint();
        AnalyticManager.self.RecordPlayFreeHintTimes();
    }
    

    /// <summary>
    /// Uses startPos as a world position, not a local one, under the UI transform.
    /// </summary>
    public void DoCoinFX(Vector3 startPos, int count)
    {
        GameObject go = Instantiate(pb_fx_coin, uis.transform);
        go.SetActive(true);
        go.transform.localScale = Vector3.one;
        go.transform.position = startPos;
        go.GetComponent<FX_FlyCoin>().Fly(count);
    }

    public void RecoverPurchase()
    {
        iap.RecoverPurchase();
    }

    /// <summary>
    /// Runs with false when the app resumes, and the return ad shows then once ads exist.
    /// </summary>
    void OnApplicationPause(bool value)
    {
        if (!value && ads != null )
        {
            ads.ShowAppBackPic();
        }
    }

    void OnApplicationQuit()
    {
        profile.SaveGameNew();
        
    }

}
