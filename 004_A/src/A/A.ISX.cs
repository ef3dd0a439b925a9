namespace A
{
 /// <summary>
 /// Consecutive values 0 to 6 with no negative member.
 /// </summary>
 public enum LYR : sbyte
 {
  R = 0, L = 1, S = 2, U = 3, W = 4, M = 5, I = 6
 }
}
