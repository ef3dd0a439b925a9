/*
 * Computes a force on one node over the edges that h() lists for its h8(). For each rF that edge.e
 * gives back other than the source itself, the offset from this node to it is scaled by a strength
 * built from the edge's am() and the pI.B distance, and passed to result.Mw. result.oq() runs
 * first, distances under 0.001 are skipped, and exponent (1 by default) picks the formula.
 */
namespace M
{
   internal sealed class Bre : Baj
   {
      private int exponent = 1;
      [System.Runtime.CompilerServices.SpecialName]
      public int a()
      {
         return exponent;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void a( int value )
      {
         exponent = value;
      }
      public Bad MM( Baq node, BaM context, BaI result )
      {
         rF source = node.h8();
         Bad position = node.h0();
         result.oq();
         rB edges = source.h();
         while ( edges.I )
         {
            Bz edge = edges.x;
            rF target = edge.e( source );
            if ( (object) target != (object) source )
            {
               BBp layoutData = context.d();
               Baq targetData = layoutData.Xl( target );
               double length = layoutData.XI( edge ).am();
               Bad targetPosition = targetData.h0();
               double dx = targetPosition.ex() - position.ex();
               double dy = targetPosition.ez() - position.ez();
               double dz = targetPosition.e1() - position.e1();
               double distance = pI.B( dx * dx + dy * dy + dz * dz, 'Ʈ', 476 );
               if ( distance >= 0.001 )
               {
                  // A zero am() is replaced by 0.001 so that none of the formulas divides by zero.
                  if ( length == 0.0 )
                     length = 0.001;
                  double strength;
                  // Cases 1 and 2 equal (distance/length)^k / distance, that is 1/length and
                  // distance/length². For example, exponent 2, length 50 and distance 100 give
                  // 0.04, so result.Mw gets 4 for a dx of 100.
                  switch ( exponent )
                  {
                  case 1:
                     strength = 1.0 / length;
                     break;
                  case 2:
                     strength = distance / ( length * length );
                     break;
                  default:
                     strength = BBH.U( distance / length, exponent ) / distance;
                     break;
                  }
                  result.Mw( dx * strength, dy * strength, dz * strength );
               }
            }
            edges.X();
         }
         return result;
      }
      public Bre()
      {
      }
   }
}
