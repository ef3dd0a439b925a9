/*
 * Extends KKH with one method returning an IComparer and two returning object.
 */
using System.Collections;

namespace A
{
  internal interface KFH : KKH
  {
    // methods
    IComparer SH();
    object HH();
    object CH();
  }
}
