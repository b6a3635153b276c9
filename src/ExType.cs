/// <summary>
/// Encouragement messages: sprite indices of GamePlayBase.msp_encourage.
/// </summary>
public static class ExType
{
    public const int LONG_WORD = 0;
    public const int LAST_WORD = 1;
    public const int DELICOUS = 2;
    public const int SWEET = 3;
    public const int GENIUS = 4;
}
