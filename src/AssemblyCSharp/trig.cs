/// <summary>
/// Callback delegate that takes one object argument and returns nothing.
/// </summary>
public delegate void trig(object obj);
