/*
 * Internal contract exposing two double values and two eeJ values.
 */
namespace m
{
   internal interface eTe
   {
      double al();
      double am();
      eeJ an();
      eeJ ao();
   }
}
