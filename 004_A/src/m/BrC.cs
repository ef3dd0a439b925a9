/*
 * Computes a force on one node from every other node of the graph, skipping nodes whose data
 * reports hx(). Each contribution runs along the offset from the other node to this one and goes
 * to result.Mw. Its strength is built from context.b(), the pI.B distance and a gap. The gap is
 * rF.ur.ux.M of that distance minus both ia() values, with 0.001. exponent, 2 unless set through
 * a(int), selects the formula.
 */
namespace M
{
   internal sealed class BrC : Baj
   {
      private int exponent = 2;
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
         BBp layoutData = context.d();
         double radius = node.ia();
         rG nodes = layoutData.@do().Mg();
         while ( nodes.I )
         {
            rF other = nodes.a;
            if ( (object) other != (object) source )
            {
               Baq otherData = layoutData.Xl( other );
               if ( !otherData.hx() )
               {
                  Bad otherPosition = otherData.h0();
                  double dx = position.ex() - otherPosition.ex();
                  double dy = position.ez() - otherPosition.ez();
                  double dz = position.e1() - otherPosition.e1();
                  double distance = pI.B( dx * dx + dy * dy + dz * dz, '\u031B', 873 );
                  // A distance of 0 is skipped so that no formula divides by it.
                  if ( distance != 0.0 )
                  {
                     double otherRadius = otherData.ia();
                     double gap = rF.ur.ux.M( distance - ( radius + otherRadius ),
                                              0.001,
                                              558,
                                              'ɼ' );
                     double preferred = context.b();
                     double strength;
                     // Cases 1 and 2 equal (preferred/gap)^k / distance. For example, exponent 2,
                     // preferred 40, gap 20 and distance 30 give 1600 / (400 × 30) ≈ 0.133, so
                     // result.Mw receives about 4 for a dx of 30.
                     switch ( exponent )
                     {
                     case 1:
                        strength = preferred / ( gap * distance );
                        break;
                     case 2:
                        strength = preferred * preferred / ( gap * gap * distance );
                        break;
                     default:
                        strength = BBH.U( preferred / gap, exponent ) / distance;
                        break;
                     }
                     result.Mw( dx * strength, dy * strength, dz * strength );
                  }
               }
            }
            nodes.X();
         }
         return result;
      }
      public BrC()
      {
      }
   }
}
