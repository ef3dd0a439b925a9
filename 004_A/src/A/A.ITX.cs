/*
 * Declares MGR with read-only OP and MP properties plus a settable object property I.
 */
namespace A
{
 public interface MGR
 {
  OP W { get; }
  MP M { get; }
  object I { get; set; }
 }
}
