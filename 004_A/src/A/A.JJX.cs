namespace A
{
 public enum QIR : sbyte
 {
  R = 0, L = 1, S = 18, U = 34, W = 66, M = 19, I = 35,
  V = 67
 }
}
