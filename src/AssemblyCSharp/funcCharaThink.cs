/// <summary>
/// Delegate that takes two ints and returns a two-dimensional int array.
/// </summary>
public delegate int[,] funcCharaThink(int a, int b);
