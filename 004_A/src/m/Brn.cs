/*
 * MM writes only through result.e2: the node's h0().e1() value, negated and multiplied by
 * BBH.U(context.h(), exponent), with exponent 1 by default. The nested Wsg then passes factor to
 * result.EM for nodes whose hw() is true.
 */
namespace M
{
   internal class Brn : Baj
   {
      private int exponent = 1;
      public virtual Bad MM( Baq node, BaM context, BaI result )
      {
         Bad position = node.h0();
         result.e2( -position.e1() * BBH.U( context.h(), exponent ) );
         return result;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual int b()
      {
         return exponent;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void a( int value )
      {
         exponent = value;
      }
      public Brn()
      {
      }
      public sealed class Wsg : Brn
      {
         private double factor = 1.0;
         [System.Runtime.CompilerServices.SpecialName]
         public double a()
         {
            return factor;
         }
         [System.Runtime.CompilerServices.SpecialName]
         public void a( double value )
         {
            factor = value;
         }
         public override Bad MM( Baq node, BaM context, BaI result )
         {
            base.MM( node, context, result );
            // factor defaults to 1.0; when hw() is false, the base result is returned as it is.
            if ( node.hw() )
               result.EM( factor );
            return result;
         }
         public Wsg()
         {
         }
      }
   }
}
