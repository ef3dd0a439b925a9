/*
 * Declares KGR with an object property and three methods that each take an SGR plus two JGR.
 */
namespace A
{
 public interface KGR
 {
  object D { get; }
  MP Z(WP R, SGR L, JGR S, JGR U, object W);
  FXR Q(YGR R, SGR L, JGR S, JGR U);
  object P(MP R, SGR L, JGR S, JGR U);
 }
}
