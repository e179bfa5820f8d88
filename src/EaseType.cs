/// <summary>
/// The shape of the easing curve that the GameObject animation extensions use.
/// </summary>
public enum EaseType
{
    Exponential,
    Quartic
}
