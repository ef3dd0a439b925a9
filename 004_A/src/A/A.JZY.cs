/*
 * Declares WHR with a single read-only object property S.
 */
namespace A
{
 public interface WHR { object S { get; } }
}
