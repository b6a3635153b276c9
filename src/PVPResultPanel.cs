/*
 * Shows a PVP match's results. It ranks players by score with ties sharing a rank, fills one UI
 * row per player, and pays the first-place reward when the local player ranks first. Show runs
 * Clear, SortPlayer, SortUI, PlaySFX and AnalyticsData in that order; SortUI sets isWin, which the
 * last two steps read. ExistPlayer, UserPhotos and BestScore must be filled before Show is called.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;
using wuxingogo.tools;

public class PVPResultPanel : PanelBase
{
    public List<ComputerPlayer> ExistPlayer;
    public List<Sprite> UserPhotos;
    public Text ResultLabel;
    public Transform FinishBtn;
    [XAttribute]
    public Dictionary<int, List<ComputerPlayer>> SortResultPlayers;
    public GameObject[] PlayerGroup;
    [System.NonSerialized]
    public bool isWin = false;
    public float BestScore;

    public PVPResultPanel()
    {
        ExistPlayer = new List<ComputerPlayer>();
        UserPhotos = new List<Sprite>();
        SortResultPlayers = new Dictionary<int, List<ComputerPlayer>>();
        SortResultPlayers.Add(1, new List<ComputerPlayer>());
        SortResultPlayers.Add(2, new List<ComputerPlayer>());
        SortResultPlayers.Add(3, new List<ComputerPlayer>());
        SortResultPlayers.Add(4, new List<ComputerPlayer>());
    }

    /// <summary>
    /// Empties each rank list but keeps the four keys.
    /// </summary>
    void Clear()
    {
        foreach (var player in SortResultPlayers)
        {
            player.Value.Clear();
        }
    }
    [XAttribute]
    public override void Show()
    {
        Clear();
        gameObject.SetActive(true);
        // Reset before SortUI, which sets it only when the local player is first.
        isWin = false;
        SortPlayer();
        SortUI();
        PlaySFX();
        AnalyticsData();
    }

    void SortPlayer()
    {
        // Sorts in descending order of score.
        ExistPlayer.Sort((f, v) => {
                if (f.Score > v.Score)
                {
                    return -1;
                }
                else
                {
                    return f.Score < v.Score ? 1 : 0;
                }
            });
        int Rank = 1;
        // Reads ExistPlayer[0], so at least one player is required.
        SortResultPlayers[Rank].Add(ExistPlayer[0]);
        for (int i = 1; i < ExistPlayer.Count; i++)
        {
            var p = ExistPlayer[i];
            var t = ExistPlayer[i - 1];
            // A tie keeps the current rank and a new score advances it by one. Scores 50, 50, 30,
            // 20 rank as 1, 1, 2, 3.
            if (p.Score == t.Score)
            {
                
            }
            else
            {
                Rank++;
            }
            SortResultPlayers[Rank].Add(p);
        }
    }
   
    void SortUI()
    {
        // Counts UI rows across all buckets, so rows follow the sorted order whatever the ties.
        int Ranking = 0;
        ResultLabel.text = LanguageSetting.Inst.PVPFail;
        foreach (var player in SortResultPlayers)
        {
            var sortPlayer = player.Value;
            var Key = player.Key;
            for (int i = 0; i < sortPlayer.Count; i++)
            {
                var p = sortPlayer[i];
                var player_go = PlayerGroup[Ranking].transform;
                player_go.FindByName("Header").GetComponent<Image>().sprite = UserPhotos[p.UserPhoto];
                player_go.FindByName("Name").GetComponent<Text>().text = p.Name;
                player_go.FindByName("RankingText").GetComponent<Text>().text = Key.ToString();
                // Fill is Score / BestScore; a score of 30 against 50 fills 0.6.
                player_go.FindByName("Scrollbar").GetComponent<Scrollbar>().size = p.Score * 1f / BestScore;
                player_go.FindByName("numbers").GetComponent<Text>().text = string.Format("{0}/{1}", p.Score, BestScore);

                if (Key == 1)
                {
                    player_go.FindByName("bonus").gameObject.SetActive(true);
                    var crown = player_go.FindByName("crown");
                    crown.gameObject.SetActive(true);
                    Vector3 newScale = new Vector3(1, 1, 1);
                    crown.localScale = Vector3.zero;
                    crown.DOBlendableScaleBy(newScale, 1f).SetEase(Ease.OutElastic).SetDelay(0.5f);
                    // The total reward is split evenly among first-place ties; two tied winners
                    // each get half.
                    var reward = Data.DataTable.Inst.PVPTotalReward / sortPlayer.Count;
                    player_go.FindByName("bonus").GetComponent<Text>().text = reward.ToString();
                    // The local player is recognized by the localized "You" name PVPPanel gave it.
                    if (p.Name == LanguageSetting.Inst.You)
                    {
                        OverallScript.self.profile.WinPVPTimes++;
                        OverallScript.self.AddCoin(reward, true);
                        ResultLabel.text = LanguageSetting.Inst.PVPSuccess;
                        isWin = true;
                    }
                }
                else
                {
                    player_go.FindByName("crown").gameObject.SetActive(false);
                    player_go.FindByName("bonus").gameObject.SetActive(false);
                }

                if (p.Name == LanguageSetting.Inst.You)
                {
                    player_go.FindByName("Name").GetComponent<Text>().color = Data.DataTable.Inst.PVPResultYourNameFont;
                }
                else
                {
                    player_go.FindByName("Name").GetComponent<Text>().color = Data.DataTable.Inst.PVPResultNormalNameFont;
                }
                Ranking++;
            }
        }
        // The finish button and label pop in at 1.5 seconds, after the crown's 0.5-second delay.
        FinishBtn.localScale = Vector3.zero;
        FinishBtn.DOBlendableScaleBy(Vector3.one, 1f).SetEase(Ease.OutElastic).SetDelay(1.5f);
        ResultLabel.transform.localScale = Vector3.zero;
        ResultLabel.transform.DOBlendableScaleBy(Vector3.one, 1f).SetEase(Ease.OutElastic).SetDelay(1.5f);
    }

    public void PlaySFX()
    {
        // Relies on isWin having been set by SortUI first.
        if (isWin)
        {
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID31_pvp_win);
        }
        else
        {
            Singleton<SFXManager>.self.PlaySFX(SFXManager.SID32_pvp_lose);
        }
    }

    public void AnalyticsData()
    {
        AnalyticManager.self.RecordPVPResult(isWin);
    }

    public void ShowAds()
    {
        OverallScript.self.ads.ShowPic(string.Empty);
    }
}
