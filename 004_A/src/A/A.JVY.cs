/*
 * Declares UHR with read-only VAR, int, XHR, object and VAR properties.
 */
namespace A
{
 public interface UHR
 {
  VAR O { get; }
  int K { get; }
  XHR G { get; }
  object F { get; }
  VAR D { get; }
 }
}
