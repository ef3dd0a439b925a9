/*
 * Holds the limits that EP and EX test against: F for dp(), q for df(), R for context.c() and w
 * for BrG.V(). EP reports true for a graph whose l is below 2, past the w or R limit, or once dp()
 * is under F and df() under q. EX gives 1.0 in that case. Otherwise it combines a movement score
 * with iteration and time fractions through rF.ur.ux.M, and keeps the result at or above 0 and at
 * most 1.
 */
namespace M
{
   internal class Brr : BaW
   {
      public Brr() : this( 0.05, 0.03 )
      {
      }
      protected double F;
      protected double q;
      /// <summary>
      /// MaxValue means no limit; the int and long setters turn 0 into MaxValue as well.
      /// </summary>
      protected int R = int.MaxValue;
      protected long w = long.MaxValue;
      public Brr( double f, double g )
      {
         F = f;
         q = g;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double e()
      {
         return F;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void c( double value )
      {
         F = value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual double b()
      {
         return q;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void d( double value )
      {
         q = value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual int c()
      {
         return R;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void a( int value )
      {
         if ( value == 0 )
         {
            R = int.MaxValue;
            return;
         }
         R = value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual long d()
      {
         return w;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public virtual void a( long value )
      {
         if ( value == 0L )
         {
            w = long.MaxValue;
            return;
         }
         w = value;
      }
      public virtual double EX( BaM context )
      {
         double span, movementScore, iterationScore, progress, timeScore;

         if ( EP( context ) )
            return 1.0;
         span = 1.0 - F;
         // Example: F 0.05 and dp() 0.5 give span 0.95 and 1 − 0.45 / 0.95 ≈ 0.53; dp() equal to F
         // gives 1.
         movementScore = 1.0 - ( context.d().dp() - F ) / span;
         iterationScore = 0.0;
         // Only a finite positive R counts; for example, 50 out of R 200 gives 0.25. w is treated
         // the same way below.
         if ( R > 0 && R < int.MaxValue )
            iterationScore = (double) context.c() / (double) R;
         progress = rF.ur.ux.M( movementScore, iterationScore, 54, 'd' );
         timeScore = 0.0;
         if ( w > 0L && w < long.MaxValue )
            timeScore = (double) ( (BrG) context.W() ).V() / (double) w;
         progress = rF.ur.ux.M( progress, timeScore, 146, 'À' );
         if ( progress < 0.0 )
            progress = 0.0;
         if ( progress > 1.0 )
            progress = 0.9999999;
         return progress;
      }
      public virtual bool EP( BaM context )
      {
         if ( ( (zaldaNia.jalsaTro.Algorithms.Graph) context.d().@do() ).l < 2 )
            return true;
         // context.W() must be a BrG here. EP casts it on every call, while EX does so only for a
         // finite w.
         if ( ( (BrG) context.W() ).V() > w )
            return true;
         if ( context.c() >= R )
            return true;
         if ( context.d().dp() >= F )
            return false;
         return context.d().df() < q;
      }
   }
}
