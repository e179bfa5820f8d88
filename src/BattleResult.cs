/// <summary>
/// The outcome of one battle as a blade's history records it (stored as one byte).
/// </summary>
public static class BattleResult
{
    public const int Win = 0;
    public const int Lose = 1;
    public const int Draw = 2;
    public const int WinBurst = 3;
    public const int LoseBurst = 4;
}
