/*
 * Internal contract returning another exO, an eU, two flags and an int.
 */
namespace m
{
   internal interface exO
   {
      exO iv();

      eU it();

      bool ix();

      bool iw();

      int iu();
   }
}
