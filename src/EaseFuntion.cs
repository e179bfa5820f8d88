/// <summary>
/// An easing curve in the classic form: time so far, start value, total change and duration give
/// the value at that time.
/// </summary>
public delegate float EaseFuntion(float t, float b, float c, float d);
