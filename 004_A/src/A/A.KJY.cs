/*
 * Declares ZXR, a QE with methods G and K taking an object, two int results and an object result.
 */
namespace A
{
 public interface ZXR : QE
 {
  void G(object R);
  bool Q { get; }
  int Z();
  object D();
  int F();
  void K(object R);
 }
}
