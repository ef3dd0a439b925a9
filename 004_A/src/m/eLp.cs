/*
 * Internal contract whose three combining methods each take and return eLp values.
 */
namespace m
{
   internal interface eLp
   {
      eLp Jc(eLp other);

      eLp Jx(eLp other);

      eLp JS(eLp other);

      int RB();

      eLp Ry();

      int Jz(object obj);

      double RJ();
   }
}
