/*
 * Combines the Baj forces that a subclass lists through on for one node. Each force writes into
 * one reused scratch BaI, and that outcome is passed to result.Es.
 */
namespace M
{
   internal abstract class BrF : Baj
   {
      private BaI scratch;
      protected abstract rI on( Baq p0, BaM p1 );
      public virtual Bad MM( Baq node, BaM context, BaI result )
      {
         rI forces = on( node, context );
         if ( forces == null )
            return result;
         if ( forces.m )
            return result;
         int index;

         for ( index = 0; index < forces.l; index++ )
         {
            Baj force = (Baj) forces.B( index );
            // scratch.oq() runs before every force because one instance serves all forces and all
            // calls.
            scratch.oq();
            result.Es( force.MM( node, context, scratch ) );
         }
         return result;
      }
      public BrF()
      {
         scratch = new Bax();
      }
   }
}
