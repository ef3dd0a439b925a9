/*
 * Loads the node's h7() components into result with Mn and calls oP. It then passes (1 − h9()) ×
 * length × strength (100 by default) to EM, where length is what pI.B gives for h6(), and hands
 * result to the node's b.
 */
namespace M
{
   internal sealed class BrI : BBv
   {
      private double strength;
      internal BrI() : this( 100d )
      {
      }
      internal BrI( double value )
      {
         strength = value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public double a()
      {
         return strength;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void a( double value )
      {
         strength = value;
      }
      public void Mu( Bae.WVT node, BaM context, BaI result )
      {
         if ( node.h6() == 0d )
            return;
         if ( node.h9() == 1 )
            return;
         double length = pI.B( node.h6(), '|', 14 );
         if ( length == 0d )
            return;
         Bad direction = node.h7();
         if ( direction.eu() )
            return;
         result.Mn( direction.ex(), direction.ez(), direction.e1() );
         result.oP();
         // Example: h9() 0.25, length 2 and strength 100 give 0.75 × 2 × 100 = 150.
         result.EM( ( 1d - node.h9() ) * length * strength );
         node.b( result );
      }
   }
}
