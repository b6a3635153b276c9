/*
 * Checks the main game's in-level features through GameRun: the coin hint and what is offered when
 * coins run short, donut and gingerbread rows, the butterfly that reveals letters and is saved
 * across restarts, free hints from a rewarded video or a notification, and shuffle. Most tests
 * first set the furthest completed level so that the wanted level is the next one played. Shown
 * joins a row's cell texts, and the assertions use its length as the count of revealed cells.
 */
using System.Collections.Generic;
using System.Linq;
using Mgr;
using UnityEngine;
using Xunit;

public class FeatureTests
{
    static string Shown(AnswerRow row)
    {
        return string.Concat(row.txts.Select(t => t.text));
    }

    [Fact]
    public void CoinHintRevealsALetterAndCostsTheHintCost()
    {
        var run = new GameRun();
        run.ContinuePlay();
        int coins = run.Profile.coins;

        // On the first level, the hint reveals the first letter of the first row's word.
        run.Overall.mainGame.Hint();

        Assert.Equal(coins - Data.DataTable.Inst.HintCost, run.Profile.coins);
        AnswerRow row = run.Overall.mainGame.answerGroup.answer_rows[0];
        Assert.Equal(1, row.hint_num);
        Assert.Equal("C", Shown(row));
    }

    [Fact]
    public void HintWithoutCoinsOffersTheStarterKitThenTheShop()
    {
        var run = new GameRun();
        run.ContinuePlay();
        // This leaves the player one coin short of a hint.
        run.Profile.coins = Data.DataTable.Inst.HintCost - 1;

        // The first unaffordable hint offers the starter kit and the second one opens the shop.
        // Neither takes coins or reveals a letter.
        run.Overall.mainGame.Hint();
        Assert.True(run.Showing((int)UIPopup.STARTER_KIT));
        run.Overall.mainGame.Hint();
        Assert.True(run.Showing((int)UIPopup.SHOP));
        Assert.Equal(Data.DataTable.Inst.HintCost - 1, run.Profile.coins);
        Assert.Equal(0, run.Overall.mainGame.answerGroup.answer_rows[0].hint_num);
    }

    [Fact]
    public void DonutWordAndCaughtGingerbreadPayTheirCoins()
    {
        var run = new GameRun();
        // With level 1 completed, the next level has a donut word in row 1, and finding it pays 3
        // coins.
        run.SetProgress(0, 0, 1);
        run.ContinuePlay();
        Assert.True(run.Overall.mainGame.answerGroup.answer_rows[1].isDontWord);
        int coins = run.Profile.coins;
        run.Swipe("TEN");
        Assert.Equal(coins + 3, run.Profile.coins);

        // With level 3 completed, the next level has a gingerbread on row 5.
        run.SetProgress(0, 0, 3);
        run.ContinuePlay();
        var rows = run.Overall.mainGame.answerGroup.answer_rows;
        Assert.True(rows[5].isFlyDonutWord);
        Assert.True(rows[5].breads[1].gameObject.activeSelf);
        // Finding another word and waiting a second lets the gingerbread eat a bread, which hides
        // bread 1.
        run.Swipe("NAP");
        run.Wait(1);
        Assert.False(rows[5].breads[1].gameObject.activeSelf);
        coins = run.Profile.coins;

        run.Swipe("SPAN");
        // The gingerbread word pays GingerManCoinPerBread for each bread still left, two here. A
        // different row then becomes the gingerbread word and is still unsolved.
        Assert.Equal(coins + ConstData.GingerManCoinPerBread * 2, run.Profile.coins);
        AnswerRow next = rows.Single(r => r.isFlyDonutWord && r != rows[5]);
        Assert.False(next.completed);
    }

    [Fact]
    public void ButterflyMovesToAnotherWordWhenItsWordIsSolvedAndComesBackAfterARestart()
    {
        var run = new GameRun();
        // With level 4 completed, the next level is a butterfly level. It opens with the butterfly
        // help popup, and only the butterfly's word shows a letter.
        run.SetProgress(0, 0, 4);
        run.ContinuePlay();
        Assert.True(run.Showing((int)UIPopup.ButterflyHelp));
        Assert.True(run.Overall.mainGame.butterfly.activeSelf);
        string first = run.Profile.butterfly_word;
        var rows = run.Overall.mainGame.answerGroup.answer_rows;
        Assert.Single(rows, r => Shown(r).Length > 0);

        // Solving the butterfly's word moves the butterfly to another word, which starts with one
        // revealed letter.
        run.Swipe(first);
        run.Wait(1);
        string second = run.Profile.butterfly_word;
        Assert.NotEqual(first, second);
        Assert.Equal(1, Shown(rows.Single(r => r.Content == second)).Length);

        // On a butterfly level, a hint reveals its letter in the butterfly's word, which brings it
        // to two letters.
        run.Overall.mainGame.Hint();
        run.Wait(1);
        Assert.Equal(2, Shown(rows.Single(r => r.Content == second)).Length);
        string status = run.Profile.butterfly_status;

        run.Restart();
        run.ContinuePlay();
        rows = run.Overall.mainGame.answerGroup.answer_rows;
        Assert.Equal(second, run.Profile.butterfly_word);
        // In butterfly_status, '?' marks an unrevealed cell. Taking out the '?' and the spaces
        // leaves exactly the letters the row shows again after the restart.
        Assert.Equal(status.Replace('?', ' ').Replace(" ", ""), Shown(rows.Single(r => r.Content == second)));
        Assert.True(rows.Single(r => r.Content == first).completed);
    }

    [Fact]
    public void AHintOnAButterflyLevelCountsOnceAndTheButterflysOwnRevealNot()
    {
        var run = new GameRun();
        run.SetProgress(0, 0, 4);
        run.ContinuePlay();
        // The butterfly's own reveal at the start is not counted as a hint.
        Assert.Equal(0, run.Profile.HintUsed);

        run.Overall.mainGame.Hint();
        Assert.Equal(1, run.Profile.HintUsed);
    }

    [Fact]
    public void FreeHintAfterTheButterflysWordIsRevealedRevealsACellOfAnotherWord()
    {
        var run = new GameRun();
        run.SetProgress(0, 0, 4);
        run.ContinuePlay();
        // This gives enough coins for the loop to hint until every cell of the butterfly's word is
        // revealed.
        run.Profile.coins = 1000;
        var rows = run.Overall.mainGame.answerGroup.answer_rows;
        AnswerRow butterflyRow = rows.Single(r => r.Content == run.Profile.butterfly_word);
        while (Shown(butterflyRow).Length < butterflyRow.Content.Length)
        {
            run.Overall.mainGame.Hint();
            run.Wait(1);
        }
        int shown = rows.Sum(r => Shown(r).Length);

        // A free hint from the rewarded video then reveals exactly one cell, and it moves the
        // butterfly off the fully revealed word.
        run.Overall.ShowRewardVedio(0);
        run.Wait(1);

        Assert.Equal(shown + 1, rows.Sum(r => Shown(r).Length));
        Assert.NotEqual(butterflyRow.Content, run.Profile.butterfly_word);
    }

    [Fact]
    public void GingerbreadCaughtWhileEatingLeavesNoDelayedStep()
    {
        var run = new GameRun();
        // This seeds a suspended level: its global id, the words already found and the
        // gingerbread's word. That state is loaded when the level is continued.
        run.Profile.suspen_globalId = 4;
        run.Profile.suspen_words = new List<string> { "PAN", "SPA", "SNAP", "PANS" };
        run.Profile.gingerWord = "SPAN";
        run.SetProgress(0, 0, 3);
        run.ContinuePlay();

        run.Swipe("NAP");
        // SPAN is swiped straight after NAP, with no wait, while the gingerbread is still eating a
        // bread. The level-complete popup must still appear within 3 seconds.
        run.Swipe("SPAN");
        run.Wait(3);

        Assert.True(run.Showing((int)UIPopup.LEVEL_COMPLETE));
    }

    [Fact]
    public void ShuffleMovesTheLettersAndBlocksSwipesForAMoment()
    {
        var run = new GameRun();
        run.ContinuePlay();
        var before = run.Letters().Select(l => l.transform.localPosition).ToList();

        run.Overall.mainGame.Shuffle();
        // A swipe straight after Shuffle is ignored. One second later, the letters have moved and
        // the same swipe is accepted.
        run.Swipe("CAT");
        Assert.False(run.Overall.mainGame.answerGroup.answer_rows[0].completed);

        run.Wait(1);
        Assert.NotEqual(before, run.Letters().Select(l => l.transform.localPosition).ToList());
        run.Swipe("CAT");
        Assert.True(run.Overall.mainGame.answerGroup.answer_rows[0].completed);
    }

    [Fact]
    public void NotificationGivesAFreeHintOnTheNextLevel()
    {
        var run = new GameRun();
        // Starting the game schedules two notifications. Receiving one sets the free-hint flag.
        Assert.Equal(2, UTNotifications.Manager.Instance.scheduled.Count);
        Assert.False(NotificationMgr.HasFreeHint);

        UTNotifications.Manager.Instance.Receive(1);
        Assert.True(NotificationMgr.HasFreeHint);
        run.ContinuePlay();
        Assert.True(run.Overall.mainGame.freeHintBtn.activeSelf);
        int coins = run.Profile.coins;

        // The free hint granted by the notification reveals a letter without taking coins, and it
        // clears the flag.
        run.Overall.ShowRewardVedio(0);

        Assert.Equal(coins, run.Profile.coins);
        Assert.Equal(1, run.Overall.mainGame.answerGroup.answer_rows[0].hint_num);
        Assert.False(NotificationMgr.HasFreeHint);
    }
}
