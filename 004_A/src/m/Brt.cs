/*
 * Turns the change in a node's h7() direction between calls into an amount for h6(). Each Baq gets
 * a WsI in cache holding its last two directions and a ratio between them. That ratio is the sum
 * of products of their ex, ez and e1 values over the product of their oB() values, and the WsI
 * also keeps the previous ratio. Y scales the new ratio by D or X when its sign differs from the
 * previous one, and by c or B otherwise, choosing by whether it is positive. ow adds that amount
 * to h6(), passes it through BGB.v and never returns below 0.
 */
namespace M
{
   using System;

   internal sealed class Brt : BBU
   {
      internal double c;
      internal double D;
      internal double B;
      internal double X;
      private rx cache;
      /// <summary>
      /// Defaults: D 0.009 and X 0.01 apply on a sign change, c 0.039 and B 0.04 otherwise. The
      /// parameters a, b, d, e land in D, c, X, B.
      /// </summary>
      internal Brt() : this( 0.009000000000000001, 0.039, 0.01, 0.04 )
      {
      }
      internal Brt( double a, double b, double d, double e )
      {
         cache = new Ga();
         X = d;
         c = b;
         D = a;
         B = e;
      }
      public double ow( Baq node, BaM context )
      {
         // An h9() of exactly 1 returns 0 without updating the node's history.
         if ( node.h9() == 1 )
            return 0.0;
         double change = Y( node );
         double heat = node.h6() + change;
         return System.Math.Max( 0d, BGB.v( heat, 1d, 270, 265 ) );
      }
      internal double Y( Baq node )
      {
         Brt.WsI history = U( node );
         history.a( node.h7() );
         double cosine = history.e();
         double previousCosine = history.c();
         // Examples: ratio 0.5 after −0.2 gives 0.009 × 0.5 = 0.0045; 0.5 after 0.3 gives 0.039 ×
         // 0.5 = 0.0195; −0.5 after −0.5 gives 0.04 × −0.5 = −0.02. A 0 on either side is not a
         // sign change.
         if ( previousCosine * cosine < 0d )
         {
            if ( cosine > 0d )
               return D * cosine;
            return X * cosine;
         }
         if ( cosine > 0d )
            return c * cosine;
         return B * cosine;
      }
      internal Brt.WsI U( Baq node )
      {
         Brt.WsI history = (Brt.WsI) cache.gn( node );
         if ( history == null )
         {
            history = new Brt.WsI();
            cache.u( node, history );
         }
         return history;
      }
      internal sealed class WsI
      {
         private BaI current;
         private BaI previous;
         private double cosine;
         private double previousCosine;
         [System.Runtime.CompilerServices.SpecialName]
         public double f()
         {
            return previousCosine;
         }
         [System.Runtime.CompilerServices.SpecialName]
         public Bad b()
         {
            return previous;
         }
         [System.Runtime.CompilerServices.SpecialName]
         public Bad d()
         {
            return current;
         }
         [System.Runtime.CompilerServices.SpecialName]
         public void a( Bad direction )
         {
            // Components are copied, so the caller's direction object is not held.
            previous.ey( current.ex() );
            previous.e0( current.ez() );
            previous.e2( current.e1() );
            current.ey( direction.ex() );
            current.e0( direction.ez() );
            current.e2( direction.e1() );
            UpdateCosine();
         }
         private void UpdateCosine()
         {
            // On a node's first update, previousCosine takes the initial 0, so Y uses c or B.
            previousCosine = cosine;
            double currentLength = current.oB();
            double previousLength = previous.oB();
            if ( currentLength == 0d || previousLength == 0d )
            {
               cosine = 0.0;
               return;
            }
            cosine = ( current.ex() * previous.ex() +
                       current.ez() * previous.ez() +
                       current.e1() * previous.e1() ) / ( currentLength * previousLength );
         }
         [System.Runtime.CompilerServices.SpecialName]
         public double e()
         {
            return cosine;
         }
         [System.Runtime.CompilerServices.SpecialName]
         public double c()
         {
            return previousCosine;
         }
         public WsI()
         {
            current = new Bax();
            previous = new Bax();
         }
      }
   }
}
