/*
 * Declares ZTR with five methods, R through W, each mapping one object to another.
 */
namespace A
{
 public interface ZTR { object R(object R); object L(object R); object S(object R); object U(object R); object W(object R); }
}
