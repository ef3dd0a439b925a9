/*
 * A read-only object property plus three methods, each of which takes a WGN.
 */
namespace A
{
  public interface KGN
  {
    object U
    { get; }
    YR Z(IR W, WGN S, object H);
    KJ M(VEN W, WGN S);
    object L(YR W, WGN S);
  }
}
