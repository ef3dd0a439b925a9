/*
 * Brr variant whose F and q thresholds both follow one quality value. The constructor sets w to
 * long.MaxValue and quality to 1.0.
 */
namespace M
{
   using zaldaNia.jalsaTro.Algorithms;

   internal sealed class BrS : Brr
   {
      public BrS()
      {
         this.a( long.MaxValue );
         this.b( 1.0 );
      }
      private double quality;
      [System.Runtime.CompilerServices.SpecialName]
      public double a()
      {
         return quality;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void b( double value )
      {
         quality = value;
         UpdateThresholds( value );
      }
      private void UpdateThresholds( double value )
      {
         double minMovement = 0.02;
         double maxMovement = 0.5;
         double movementRange = maxMovement - minMovement;
         // F = 0.5 − 0.48·value and q = 0.2 − 0.18·value, so 1.0 gives 0.02 for both and 0.5 gives
         // 0.26 and 0.11. Values outside 0 to 1 are not clamped.
         c( maxMovement - movementRange * value );
         double minChange = 0.02;
         double maxChange = 0.2;
         double changeRange = maxChange - minChange;
         d( maxChange - changeRange * value );
      }
   }
}
