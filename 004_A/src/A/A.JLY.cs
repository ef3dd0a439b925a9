/*
 * Declares RHR with read-only object, EER and OXR properties.
 */
namespace A
{
 public interface RHR
 {
  object M { get; }
  EER I { get; }
  OXR V { get; }
 }
}
