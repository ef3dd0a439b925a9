/*
 * Internal contract extending TB with an IComparer and two object accessors.
 */
namespace m
{
   using System.Collections;
   
   internal interface evG : TB
   {
      IComparer RQ();
      object Ra();
      object RI();
   }
}
