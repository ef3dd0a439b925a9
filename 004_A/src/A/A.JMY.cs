/*
 * Declares ROR with a single settable int property O.
 */
namespace A
{
 public interface ROR { int O { get; set; } }
}
