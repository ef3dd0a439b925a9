/*
 * Declares internal OBA, whose W takes one VEA and two VBA arguments.
 */
namespace A
{
 internal interface OBA
 {
  void W(VEA R, VBA L, VBA S);
 }
}
