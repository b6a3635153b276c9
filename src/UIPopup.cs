/// <summary>
/// Indices into UIScript.popups. UIScript also opens some slots by number: 2 daily bonus,
/// 3 settings, 5 info, 6 intro, 9 help, 10 hidden words, 12 hidden-word help, 20 daily pause.
/// </summary>
public enum UIPopup
{
    LEVEL_COMPLETE = 0,
    SHOP = 1,
    STARTER_KIT = 4,
    LEVEL_UP = 7,
    PAUSED = 8,
    ExtraWordBook = 11,
    RATE = 13,
    SHARE = 14,
    Quit = 15,
    ButterflyHelp = 16,
    RewardAdDone = 17,
    DAILY_HELP = 19
}
