/*
 * Declares SGR: U returns an int and W returns an IP for an int, alongside two double-taking
 * methods, V, and the settable IP properties J and T.
 */
namespace A
{
 public interface SGR
 {
  int U();
  IP W(int R);
  void M(int R, double L, double S);
  void I(double R, double L);
  void V();
  IP J { get; set; }
  IP T { get; set; }
 }
}
