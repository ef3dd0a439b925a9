/*
 * Declares NTR, which groups VAR and OXR methods with FXR, TAR, BIR, int and OLR properties.
 */
namespace A
{
 public interface NTR
 {
  void J(VAR R);
  void D(OXR R);
  FXR F { get; }
  void I(VAR R);
  void I();
  TAR O { get; }
  void G(FXR R);
  BIR K { get; }
  int T { get; }
  OLR V { get; set; }
 }
}
