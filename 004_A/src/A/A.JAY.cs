/*
 * Declares OUR: EG and the settable HG return objects, while XF and NG take an MUR.
 */
namespace A
{
 public interface OUR
 {
  object EG();
  object HG { get; set; }
  void XF(MUR R, bool L);
  bool NG(MUR R);
 }
}
