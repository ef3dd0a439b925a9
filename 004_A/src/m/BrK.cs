/*
 * Supplies BrF's force list for a node by passing its h8() to the Bx that a subclass returns from
 * kM. A missing Bx or entry yields Ge.jd instead of null.
 */
namespace M
{
   internal abstract class BrK : BrF
   {
      protected abstract Bx kM( rH p0 );
      protected override rI on( Baq node, BaM context )
      {
         rH graph = context.d().@do();
         Bx map = kM( graph );
         if ( map == null )
            return Ge.jd;
         rI forces = (rI) map.I( node.h8() );
         if ( forces == null )
            return Ge.jd;
         return forces;
      }
      protected BrK()
      {
      }
   }
}
