/*
 * Holds the level data parsed from JSON: pickers hold packs, packs hold levels, and each level has
 * its letter set, its answer words and an optional common letter. TestLevel checks a level's
 * answers against its letters and logs warnings, and SD_DailyLevel holds one daily challenge.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SD_Picker
{
    public string name;
    public string color;
    public List<SD_Pack> packs;
}

[System.Serializable]
public class SD_Pack
{
    public string name;
    public string pack_suffix;
    public List<SD_Level> levels;
}

[System.Serializable]
public class SD_Level
{
    public string all_letters;
    public List<string> answers;
    public int globalInd;
    public string common_letter;

    /// <summary>
    /// Logs data problems in this level without throwing; the names and index are used only in the
    /// messages. Answers must be spellable from all_letters and unique. When a common letter is
    /// set, every answer must contain it and all_letters must hold it once.
    /// </summary>
    public void TestLevel(string pickername, string packname, int ind)
    {
        foreach (string word in answers)
        {
            string lstr = all_letters;
            for (int i = 0; i < word.Length; ++i)
            {
                int index = lstr.IndexOf(word[i]);
                if (index == -1)
                {
                    Debug.LogWarning("关卡数据错误: impossible answer (" + word + ") in level: " + pickername + " = " + packname + " = " + ind);
                    // The first unspellable answer ends the whole test, so the later checks are
                    // skipped for this level.
                    return;
                }
                // Each letter used is taken out, so a letter counts as often as the level has it.
                lstr = lstr.Remove(index, 1);
            }
        }

        // Used as a set: the second and each later copy of a word logs a warning.
        Dictionary<string, int> dic = new Dictionary<string, int>();
        foreach (string word in answers)
        {
            if (dic.ContainsKey(word))
            {
                Debug.LogWarning("关卡数据错误: same answer (" + word + ") in level: " + pickername + " = " + packname + " = " + ind);
            }
            else
            {
                dic.Add(word, 1);
            }
        }

        // common test
        if (common_letter != string.Empty)
        {
            foreach (string word in answers)
            {
                if (!word.Contains(common_letter))
                {
                    string msg = "关卡数据错误:  Common Letter{0} is not in answer {1} in level: " + pickername + " = " + packname + " = " + ind;
                    Debug.LogWarning(string.Format(msg, common_letter, word));
                }
            }

            // The first and last positions differ only when the letter occurs at least twice; for
            // example, "A" in "ABCA" gives 0 and 3.
            if (all_letters.IndexOf(common_letter) != all_letters.LastIndexOf(common_letter))
            {
                string msg = "关卡数据错误:  Multiple CommonLetter({0}) Detected in Level:" + pickername + " = " + packname + " = " + ind;
                Debug.LogWarning(string.Format(msg, common_letter));
            }
        }
    }
}

/// <summary>
/// Index is the entry's position in the daily JSON array.
/// </summary>
public class SD_DailyLevel
{
    public int Index;
    public string letters;
    public List<string> answers;
    public int matrix;
    public string hint;
}
