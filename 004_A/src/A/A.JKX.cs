/*
 * Declares QTR with many read-only properties. XR and RR both return a GY from an int, and RR also
 * takes a JGR.
 */
namespace A
{
 public interface QTR
 {
  VAR Q { get; }
  GY XR(int R);
  GY RR(int R, JGR L);
  GRR P { get; }
  int H();
  EIR AR { get; }
  object Z { get; }
  VAR O { get; }
  OXR T { get; }
  int K { get; }
  int F { get; }
  VAR G { get; }
  HTR D { get; }
  DTR.YVR I { get; }
  IOR J { get; }
  VKR V { get; }
 }
}
