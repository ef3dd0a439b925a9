/*
 * Declares JFL, whose members take or return VAR and include bool and int results and two
 * parameterless methods.
 */
namespace A
{
 public interface JFL
 {
  bool J { get; }
  bool T(VAR R);
  void O(VAR R, int L);
  VAR K { get; }
  VAR G();
  void F(VAR R, int L);
  void D();
  int Z(VAR R);
  void Q();
 }
}
