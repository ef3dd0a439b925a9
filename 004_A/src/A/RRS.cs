/*
 * One method that maps an NJ to another NJ.
 */
namespace A
{
  internal interface RRS
  {
    NJ S(NJ W);
  }
}
