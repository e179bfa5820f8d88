/// <summary>
/// Which end of an easing curve is slow: the start (In), the end (Out) or both (InOut).
/// </summary>
public enum EaseMode
{
    In,
    Out,
    InOut
}
