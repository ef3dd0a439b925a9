/*
 * Declares YTR with read-only YIR, VAR, OXR, IQR, DRA, object, bool and ZIR properties; LR is the
 * only settable one.
 */
namespace A
{
 public interface YTR
 {
  YIR XR { get; }
  VAR K { get; }
  OXR O { get; }
  IQR F { get; }
  IQR Q { get; }
  DRA D { get; }
  DRA P { get; }
  object Z { get; }
  object H { get; }
  object G { get; }
  bool RR { get; }
  bool AR { get; }
  ZIR T { get; }
  bool LR { get; set; }
 }
}
