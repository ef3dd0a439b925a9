namespace A
{
 /// <summary>
 /// Values 0 to 6 are consecutive. V = -1 lies outside that run.
 /// </summary>
 public enum LUR : sbyte
 {
  R = 0, L = 1, S = 2, U = 3, W = 4, M = 5, I = 6, V = -1
 }
}
