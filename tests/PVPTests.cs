/*
 * Drives PVP mode end to end through a GameRun: entering from the main menu, the lobby's emote
 * bubble, a four-seat match, and the three ways a match ends. The player can swipe every answer, a
 * computer player can finish first, or the countdown can run out. The helpers share one sequence.
 * EnterMatch puts the profile at the unlock level before calling GotoPVPMode. WaitForMatch polls
 * until the match object is active and returns the lobby's player list. Computer, FinishWords and
 * TimeRunsOut then act on that live match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PVPTests
{
    static PVPPanel Lobby(GameRun run)
    {
        return run.UI.panelMain.PVPPanel.GetComponent<PVPPanel>();
    }

    /// <summary>Enters PVP from the main menu and waits through the lobby into the match.</summary>
    static List<ComputerPlayer> EnterMatch(GameRun run)
    {
        // Setting the suspended level to the unlock level passes the level check that refuses a
        // fresh profile in the entry test.
        run.Profile.suspen_globalId = Data.DataTable.Inst.UnLockPVPLevel;
        run.UI.panelMain.GotoPVPMode();
        return WaitForMatch(run);
    }

    static List<ComputerPlayer> WaitForMatch(GameRun run)
    {
        // Polls once per simulated second for up to 40 seconds and stops early once the match
        // object is active. The assert after the extra 3-second wait fails if the lobby never
        // hands over.
        for (int i = 0; i < 40 && !run.Overall.pvpGame.gameObject.activeInHierarchy; i++) run.Wait(1);
        run.Wait(3);
        Assert.True(run.Overall.pvpGame.gameObject.activeInHierarchy);
        return Lobby(run).existPlayer;
    }

    static ComputerPlayer Computer(List<ComputerPlayer> players)
    {
        // The human is the player named with the localized "you" label. First throws if no other
        // player is in the list.
        return players.First(p => p.Name != LanguageSetting.Inst.You);
    }

    static void FinishWords(ComputerPlayer player, int count)
    {
        // Backdating the first count finish times by a second marks that many words as already
        // found by this player.
        for (int i = 0; i < count; i++) player.FinishDateTimes[i] = DateTime.Now.AddSeconds(-1);
    }

    static void TimeRunsOut(GameRun run)
    {
        // An end time of now expires the countdown, and the 2-second wait gives the match time to
        // rank players and show the result.
        run.Overall.pvpGame.EndTime = DateTime.Now;
        run.Wait(2);
    }

    [Fact]
    public void MatchFromTheMainMenuThroughTheLobbyWonBySwipingEveryAnswer()
    {
        var run = new GameRun();
        int coins = run.Profile.coins;
        run.Profile.suspen_globalId = Data.DataTable.Inst.UnLockPVPLevel;
        run.UI.panelMain.GotoPVPMode();
        PVPPanel lobby = Lobby(run);
        Assert.True(lobby.gameObject.activeInHierarchy);
        // The cost is charged at entry, before any match is played, and the play is counted at
        // once.
        Assert.Equal(coins - Data.DataTable.Inst.PVPCost, run.Profile.coins);
        Assert.Equal(1, run.Profile.PlayPVPTimes);
        // Two emotes queued before sending become two children of the player's bubble, which stays
        // fully visible until the 3.5-second wait fades it out.
        lobby.PlayerAddPhiz(2);
        lobby.PlayerAddPhiz(3);
        lobby.OnClickSendBtn();
        Transform bubble = lobby.playerInfo[lobby.PlayerIndex].transform.Find("Bubble");
        Assert.Equal(2, bubble.childCount);
        Assert.Equal(1, bubble.GetComponent<CanvasGroup>().alpha);
        run.Wait(3.5f);
        Assert.Equal(0, bubble.GetComponent<CanvasGroup>().alpha);

        List<ComputerPlayer> players = WaitForMatch(run);
        Assert.Equal(4, players.Count);
        // Three seats get generated names and the fourth is the player; the seat indexes must
        // cover 0 to 3 with no gaps or repeats.
        Assert.Equal(3, players.Count(p => p.Name.StartsWith("Player_")));
        Assert.Equal(Enumerable.Range(0, 4), players.Select(p => p.SeatIndex).OrderBy(i => i));
        Assert.StartsWith("02:5", run.Overall.pvpGame.CountdownLabel.text);

        // The level is matched by comparing sorted letters, so board order does not matter: board
        // letters T, A, C and level letters CAT both sort to ACT.
        SD_Level level = StaticData.self.PVPLevels.First(l => string.Concat(l.all_letters.OrderBy(c => c)) == string.Concat(run.Letters().Select(x => x.letter).OrderBy(c => c)));
        foreach (string word in level.answers) run.Swipe(word);
        run.Wait(1);

        PVPResultPanel result = run.Overall.pvpGame.resultPanel;
        Assert.True(result.gameObject.activeInHierarchy);
        Assert.Equal(LanguageSetting.Inst.PVPSuccess, result.ResultLabel.text);
        // The winner gets the whole PVPTotalReward on top of the cost already paid.
        Assert.Equal(coins - Data.DataTable.Inst.PVPCost + Data.DataTable.Inst.PVPTotalReward, run.Profile.coins);
        // comp_level stays at -1, so a PVP win does not advance regular play.
        Assert.Equal(-1, run.Profile.comp_level);
        Assert.Equal(1, run.Profile.WinPVPTimes);
    }

    [Fact]
    public void EntryIsRefusedBelowTheUnlockLevelWithoutNetworkAndWithoutCoins()
    {
        var run = new GameRun();
        // The info popup is fetched once, and each later assert reads the message left by the
        // latest refused attempt.
        var info = (PopupInfo)run.Popup(5);
        run.UI.panelMain.GotoPVPMode();
        Assert.Equal(LanguageSetting.Inst.LevelNotEnought, info.txt.text);

        run.Profile.suspen_globalId = Data.DataTable.Inst.UnLockPVPLevel;
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            run.UI.panelMain.GotoPVPMode();
        }
        finally
        {
            // Reachability is static, so it is restored in finally to keep it from leaking into
            // later tests if entry throws.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        Assert.Equal(LanguageSetting.Inst.NetworkNotReachable, info.txt.text);

        // One coin short of the cost sends the player to the shop instead of the lobby, and
        // nothing is charged or counted.
        run.Profile.coins = Data.DataTable.Inst.PVPCost - 1;
        run.UI.panelMain.GotoPVPMode();
        Assert.True(run.Showing((int)UIPopup.SHOP));
        Assert.False(Lobby(run).gameObject.activeInHierarchy);
        Assert.Equal(0, run.Profile.PlayPVPTimes);
    }

    [Fact]
    public void MatchIsLostToAComputerPlayerWhoFinishesFirst()
    {
        var run = new GameRun();
        List<ComputerPlayer> players = EnterMatch(run);
        // Coins are read after entry, so the cost is already paid and a loss must leave them
        // unchanged.
        int coins = run.Profile.coins;
        ComputerPlayer rival = Computer(players);

        FinishWords(rival, rival.FinishDateTimes.Count);
        run.Wait(1);

        PVPResultPanel result = run.Overall.pvpGame.resultPanel;
        Assert.True(result.gameObject.activeInHierarchy);
        Assert.Equal(LanguageSetting.Inst.PVPFail, result.ResultLabel.text);
        Assert.Equal(coins, run.Profile.coins);

        // Shown again through a PanelBase reference, as UIScript shows panels, it ranks again.
        result.gameObject.SetActive(false);
        // Clearing the label first proves that Show fills it in again, rather than the old text
        // surviving.
        result.ResultLabel.text = string.Empty;
        ((PanelBase)result).Show();
        Assert.Equal(LanguageSetting.Inst.PVPFail, result.ResultLabel.text);
    }

    [Fact]
    public void WhenTimeRunsOutTheLeaderWinsAndTiedLeadersSplitTheReward()
    {
        var run = new GameRun();
        List<ComputerPlayer> players = EnterMatch(run);
        // One word for a computer against none for the player leaves the computer as sole leader.
        FinishWords(Computer(players), 1);
        TimeRunsOut(run);
        Assert.Equal(LanguageSetting.Inst.PVPFail, run.Overall.pvpGame.resultPanel.ResultLabel.text);

        run.Restart();
        players = EnterMatch(run);
        int coins = run.Profile.coins;
        SD_Level level = StaticData.self.PVPLevels.First(l => string.Concat(l.all_letters.OrderBy(c => c)) == string.Concat(run.Letters().Select(x => x.letter).OrderBy(c => c)));
        // The player and one computer then have one word each, a tie for first.
        run.Swipe(level.answers[0]);
        FinishWords(Computer(players), 1);
        TimeRunsOut(run);

        PVPResultPanel result = run.Overall.pvpGame.resultPanel;
        Assert.Equal(LanguageSetting.Inst.PVPSuccess, result.ResultLabel.text);
        // Tied leaders split by integer division, so a total of 101 would pay 50 each.
        int split = Data.DataTable.Inst.PVPTotalReward / 2;
        Assert.Equal(coins + split, run.Profile.coins);
        // The group at index 1 holds both tied players.
        Assert.Equal(2, result.SortResultPlayers[1].Count);
    }
}
