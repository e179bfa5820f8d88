/// <summary>
/// Blade types, which decide a blade's ability and which training and tournament rules it meets.
/// </summary>
public class Ability
{
    public enum AbilityType
    {
        NONE = 0,
        ATTACK,
        DEFEND,
        STAMINA,
        BALANCED
    }

    /// <summary>
    /// The type's name as shown to the player.
    /// </summary>
    public static string GetAbilityString(AbilityType type)
    {
        switch (type)
        {
        case AbilityType.ATTACK:
            return "Attack";
        case AbilityType.DEFEND:
            return "Defense";
        case AbilityType.STAMINA:
            return "Stamina";
        case AbilityType.BALANCED:
            return "Balance";
        }

        return string.Empty;
    }
}
