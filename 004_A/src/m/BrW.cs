/*
 * Assigns a length to each edge's data in a Bae whose al() is still 0 or 50, and leaves other
 * values as they are.
 */
namespace M
{
   internal sealed class BrW : Ban
   {
      private Bat layouter;
      internal BrW( Bat layouter )
      {
         this.layouter = layouter;
      }
      public void Fy( BaM context, Bae data )
      {
         Bx lengths = data.@do().gJ( Bat.R );
         rB edges = data.@do().Me();

         while ( edges.I )
         {
            Bz edge = edges.x;
            Bae.WVy edgeData = (Bae.WVy) data.XI( edge );
            if ( edgeData.al() == 0d || edgeData.al() == 50d )
            {
               double length = layouter.q();
               // A positive entry from the Bx that gJ returned for Bat.R overrides layouter.q().
               // No Bx, or an entry of 0 or less, keeps q().
               if ( lengths != null )
               {
                  int preferred = lengths.r( edge );
                  if ( preferred > 0 )
                     length = preferred;
               }
               edgeData.a( length );
            }
            edges.X();
         }
      }
   }
}
