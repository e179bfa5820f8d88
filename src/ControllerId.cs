/// <summary>
/// Who drives a blade; the value is also the blade's id in a battle.
/// </summary>
public enum ControllerId
{
    USER = 0,
    AI_A = 1
}
