/*
 * Passes three values from context.j().U(-1.0, 1.0) to result.Mn and returns result.
 */
namespace M
{
   internal sealed class BrM : Baj
   {
      public Bad MM( Baq node, BaM context, BaI result )
      {
         result.Mn( context.j().U( -1.0, 1.0 ), context.j().U( -1.0, 1.0 ), context.j().U( -1.0, 1.0 ) );
         return result;
      }
      public BrM()
      {
      }
   }
}
