/*
 * Declares XOR with a settable int property S and a bool method U.
 */
namespace A
{
 public interface XOR
 {
  int S { get; set; }
  bool U();
 }
}
