/*
 * Loads and holds the game's word data from DataTable text assets: level JSON into pickers, packs
 * and a flat global_levels list, a word list into extra-word lookups, daily challenge JSON, and
 * PVP level JSON. Init sets the static self and runs the four parsers. Lookups then go through the
 * TryGet methods, which return null for indices past the end. The loaded profile's HasPurchased
 * flag decides which level file is parsed and sets GameModePrefix.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class StaticData : wuxingogo.Runtime.XScriptableObject
{
    /// <summary>
    /// Set by Init; other code, such as Profile's legacy load, reaches the data through it.
    /// </summary>
    [wuxingogo.Runtime.XAttribute]
    public static StaticData self;
    public List<SD_Picker> pickers;
    public List<SD_Level> global_levels;
    /// <summary>
    /// Created here rather than in Init, and ParsePVELevel adds to it without clearing, so each
    /// ParsePVELevel call appends another copy of the PVP levels.
    /// </summary>
    public List<SD_Level> PVPLevels = new List<SD_Level>();
    /// <summary>
    /// Each word is stored with the value false; the lookup only tracks which words are present.
    /// </summary>
    public Dictionary<string, bool> extra_words;
    /// <summary>
    /// The same words grouped by first letter, for example CAT and COW under 'C'.
    /// </summary>
    public Dictionary<char, List<string>> extra_wordByIndex;
    public List<SD_DailyLevel> daily_levels;
    /// <summary>
    /// "A_" or "B_" after ParseLevelJson, matching the word file it read.
    /// </summary>
    public string GameModePrefix;

    public StaticData()
    {
        GameModePrefix = "A_";
    }

    /// <summary>
    /// ParseLevelJson reads the profile's purchase flag; OverallScript parses again once a purchased
    /// profile has loaded.
    /// </summary>
    public void Init()
    {
        // self is set before parsing so it is valid as soon as Init returns. The collections are
        // replaced, so a second Init drops the earlier extra and daily words.
        self = this;
        pickers = new List<SD_Picker>();
        global_levels = new List<SD_Level>();
        extra_words = new Dictionary<string, bool>();
        extra_wordByIndex = new Dictionary<char, List<string>>();
        daily_levels = new List<SD_DailyLevel>();
        ParseLevelJson();
        ParseExtraWord();
        ParseDailyLevels();
        ParsePVELevel();
    }

    /// <summary>
    /// Builds pickers, packs and levels from the chosen file. A picker, pack or level missing a
    /// required key is logged and skipped, and levels get globalInd in reading order.
    /// </summary>
    public void ParseLevelJson()
    {
        TextAsset ta = null;

        // A player who has purchased gets the other word file and prefix "B_". The choice is made
        // each time the levels are parsed: when Init runs, and again once a purchased profile
        // has loaded.
        if (OverallScript.self.profile.HasPurchased)
        {
            ta = Data.DataTable.Inst.HardWord;
            GameModePrefix = "B_";
        }
        else
        {
            ta = Data.DataTable.Inst.MainWord;
            GameModePrefix = "A_";
        }

        // The top level of the parsed text is expected to be an array of pickers.
        JsonData data = JsonMapper.ToObject(ta.text);
        if (data == null)
        {
            Debug.LogError("关卡数据错误 Parse failed!");
            return;
        }

        JsonData array = data as JsonData;
        if (array == null)
        {
            Debug.LogError("关卡数据错误 top element is not array!");
            return;
        }

        // Cleared so that a second parse replaces the levels from the first instead of adding to
        // them.
        pickers.Clear();
        global_levels.Clear();

        for (int pickerInd = 0; pickerInd < array.Count; ++pickerInd)
        {
            JsonData item = array[pickerInd];

            if (item["picker_name"] == null || item["picker_color"] == null || item["packs"] == null)
            {
                Debug.LogError("关卡数据错误 PICKER element error! picker = " + pickerInd);
                continue;
            }

            SD_Picker picker = new SD_Picker();
            picker.name = item["picker_name"].OutString;
            picker.color = item["picker_color"].OutString;
            pickers.Add(picker);

            picker.packs = new List<SD_Pack>();

            for (int packInd = 0; packInd < item["packs"].Count; ++packInd)
            {
                JsonData packItem = item["packs"][packInd];
                if (packItem["pack_name"] == null || packItem["pack_suffix"] == null || packItem["levels"] == null)
                {
                    Debug.LogError("关卡数据错误 PACK element error! picker = " + pickerInd + "  pack = " + packInd);
                    continue;
                }

                SD_Pack pack = new SD_Pack();
                pack.name = packItem["pack_name"].OutString;
                pack.pack_suffix = packItem["pack_suffix"].OutString;
                picker.packs.Add(pack);

                pack.levels = new List<SD_Level>();

                for (int levelInd = 0; levelInd < packItem["levels"].Count; ++levelInd)
                {
                    JsonData levelData = packItem["levels"][levelInd];
                    if (levelData["letter"] == null || levelData["word"] == null)
                    {
                        Debug.LogError("关卡数据错误 LEVEL element error! picker = " + pickerInd + "  pack = " + packInd + " level = " + levelInd);
                        continue;
                    }

                    SD_Level level = new SD_Level();
                    level.all_letters = levelData["letter"].OutString;
                    // Letters, the common letter and answers are all uppercased, so the
                    // comparisons in TestLevel match.
                    level.all_letters = level.all_letters.ToUpper();
                    // common_letter is optional: a null value becomes empty, which TestLevel
                    // treats as no common letter.
                    level.common_letter = levelData["common_letter"].OutString;
                    if (level.common_letter == null)
                        level.common_letter = string.Empty;
                    level.common_letter = level.common_letter.ToUpper();
                    level.answers = new List<string>();
                    pack.levels.Add(level);

                    for (int wordInd = 0; wordInd < levelData["word"].Count; ++wordInd)
                    {
                        string word = levelData["word"][wordInd].OutString;
                        level.answers.Add(word.ToUpper());
                    }


                    // globalInd is the level's position in global_levels across all pickers and
                    // packs. If the first pack holds 3 levels, the second pack's first level gets
                    // 3. Skipped levels take no index.
                    level.globalInd = global_levels.Count;
                    global_levels.Add(level);

                    // The data check runs only in the editor, so builds skip its cost.
                    if (Application.isEditor)
                    {
                        level.TestLevel(picker.name, pack.name, levelInd);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the PVP levels, which have no pickers or packs and get no globalInd; unlike the other
    /// parsers, it does not check for missing keys.
    /// </summary>
    public void ParsePVELevel()
    {
        
        TextAsset ta = Data.DataTable.Inst.PVPWord;

        JsonData data = JsonMapper.ToObject(ta.text);

        JsonData array = data as JsonData;
        if (array == null)
        {
            Debug.LogError("关卡数据错误 top element is not array!");
            return;
        }

        for (int levelInd = 0; levelInd < array.Count; ++levelInd)
        {
            JsonData levelData = array[levelInd];
            
            SD_Level level = new SD_Level();
            level.all_letters = levelData["letter"].OutString;
            level.all_letters = level.all_letters.ToUpper();
            level.common_letter = levelData["common_letter"].OutString;
            if (level.common_letter == null)
                level.common_letter = string.Empty;
            level.common_letter = level.common_letter.ToUpper();
            level.answers = new List<string>();

            for (int wordInd = 0; wordInd < levelData["word"].Count; ++wordInd)
            {
                string word = levelData["word"][wordInd].OutString;
                level.answers.Add(word.ToUpper());
            }

            PVPLevels.Add(level);
        }
    }

    /// <summary>
    /// Returns the name of the picker holding the level after the last completed one, as
    /// MainGame.GetNextLevel computes it. Returns an empty string when that picker index is past
    /// the end.
    /// </summary>
    public string GetCharacterTitle()
    {
        int picker = 0, pack = 0, level = 0;

        Profile Profile = OverallScript.self.profile;

        MainGame.GetNextLevel(Profile.comp_picker, Profile.comp_pack, Profile.comp_level, out picker, out pack, out level);

        SD_Picker p = self.TryGetPicker(picker);
        if (p != null)
        {
            return p.name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Only indices below the count are checked; TryGetLevel rejects negative level indices itself.
    /// </summary>
    public SD_Picker TryGetPicker(int pickerInd)
    {
        if (pickers.Count > pickerInd)
            return pickers[pickerInd];
        return null;
    }

    public SD_Pack TryGetPack(int pickerInd, int packInd)
    {
        SD_Picker picker = TryGetPicker(pickerInd);
        if (picker == null)
            return null;

        if (picker.packs.Count > packInd)
            return picker.packs[packInd];
        return null;
    }

    public SD_Level TryGetLevel(int pickerInd, int packInd, int levelInd)
    {
        // A negative level index, such as the comp_level of -1 set by NewGame, gives null.
        if (levelInd < 0) return null;

        SD_Pack pack = TryGetPack(pickerInd, packInd);
        if (pack == null)
            return null;

        if (pack.levels.Count > levelInd)
            return pack.levels[levelInd];
        return null;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper one, so any PVP level can be picked and none
    /// past the end; the list must not be empty.
    /// </summary>
    public SD_Level TryGetPVELevel()
    {
        int index = Random.Range(0, PVPLevels.Count);
        SD_Level curLevel = PVPLevels[index];
        return curLevel;
    }

    /// <summary>
    /// Reads one word per line. Words are uppercased, duplicates after uppercasing are skipped, and
    /// lines of one character or fewer are dropped, so "cat" and "CAT" give one entry.
    /// </summary>
    public void ParseExtraWord()
    {
        int extraWordCount = 0;

        TextAsset ta = Data.DataTable.Inst.ExtraWord;
        if (ta != null)
        {
            string s = ta.text;
            string[] arr = s.Split('\n');
            for (int i = 0; i < arr.Length; ++i)
            {
                string w = arr[i];
                w = w.ToUpper();
                if (extra_words.ContainsKey(w)) continue;
                if (w.Length > 1)
                {
                    extra_words.Add(w, false);
                    ++extraWordCount;
                    char idx = w[0];
                    if (!extra_wordByIndex.ContainsKey(idx))
                        extra_wordByIndex.Add(idx, new List<string>());
                    extra_wordByIndex[idx].Add(w);
                }
            }
        }
    }

    /// <summary>
    /// A missing file leaves daily_levels empty; an entry without matrix, letters or hint is logged
    /// and skipped.
    /// </summary>
    public void ParseDailyLevels()
    {
        TextAsset ta = Data.DataTable.Inst.DailyChallenge;
        if (ta == null) return;

        JsonData data = JsonMapper.ToObject(ta.text);
        if (data == null)
        {
            Debug.LogError("Daily JSON Parse failed!");
            return;
        }

        JsonData array = data as JsonData;
        if (array == null)
        {
            Debug.LogError("Daily JSON top element is not array!");
            return;
        }

        for (int levelInd = 0; levelInd < array.Count; ++levelInd)
        {
            JsonData levelData = array[levelInd];

            if (levelData["matrix"] == null || levelData["letters"] == null || levelData["hint"] == null)
            {
                Debug.LogError("关卡数据错误 DAILY CHALLENGE Level error! ind = " + levelInd + " hint = " + levelData["hint"] + "letters = " + levelData["letters"]);
                continue;
            }

            SD_DailyLevel level = new SD_DailyLevel();
            // Index is the position in the JSON array counted before skipping, so a skipped entry
            // leaves a gap in the indices.
            level.Index = levelInd;
            level.matrix = levelData["matrix"].OutInt;
            level.letters = levelData["letters"].OutString;
            level.letters = level.letters.ToUpper();
            level.hint = levelData["hint"].OutString;

            level.answers = new List<string>();
            for (int wordInd = 0; wordInd < levelData["answers"].Count; ++wordInd)
            {
                string word = levelData["answers"][wordInd].OutString;
                level.answers.Add(word.ToUpper());
            }

            daily_levels.Add(level);
        }
    }
}
