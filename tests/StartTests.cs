using Xunit;

public class StartTests
{
    [Fact]
    public void NewProfileStartsToMainMenuWithCoinsTitleAndDailyBonus()
    {
        var run = new GameRun();

        Assert.True(run.UI.panelMain.gameObject.activeInHierarchy);
        Assert.Same(run.UI.panelMain, run.UI.active_panel);
        Assert.Equal("200", run.UI.txt_coin.text);
        Assert.Equal("Apprentice", run.UI.panelMain.txt_userTitle.text);
        Assert.Contains(run.UI.popups[2], run.UI.list_active_popup);
        Assert.True(run.UI.popups[2].gameObject.activeInHierarchy);
    }
}
