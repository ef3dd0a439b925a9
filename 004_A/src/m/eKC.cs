/*
 * Internal contract that accepts eKe items through ty and returns a Ws from g.
 */
namespace m
{
   internal interface eKC
   {
      void ty(eKe item);
      
      Ws g();
   }
}
