/*
 * Computes a force for a node from its offset to center, nonzero only when the pI.B distance
 * reaches innerRadius = radiusX − borderWidth. The y offset is divided by aspect (radiusY /
 * radiusX) before the distance is taken, and multiplied by it again afterwards. strength rises
 * linearly from 0 at innerRadius to 1 at radiusX.
 */
namespace M
{
   internal sealed class Bra : Baj
   {
      public Bra()
      {
         center = new Bax();
      }
      private double borderWidth;
      [System.Runtime.CompilerServices.SpecialName]
      public double b()
      {
         return borderWidth;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void b( double value )
      {
         borderWidth = value;
      }
      private double radiusX;
      [System.Runtime.CompilerServices.SpecialName]
      public double c()
      {
         return radiusX;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void c( double value )
      {
         radiusX = value;
      }
      private double radiusY;
      [System.Runtime.CompilerServices.SpecialName]
      public double a()
      {
         return radiusY;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void a( double value )
      {
         radiusY = value;
      }
      private Bad center;
      [System.Runtime.CompilerServices.SpecialName]
      public Bad d()
      {
         return center;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void a( Bad value )
      {
         center = value;
      }
      public Bad MM( Baq node, BaM context, BaI result )
      {
         Bad position = node.h0();
         double aspect = radiusY / radiusX;
         double dx = center.ex() - position.ex();
         double dy = center.ez() - position.ez();
         dy /= aspect;
         double distance = pI.B( dx * dx + dy * dy, 'A', 51 );
         double innerRadius = radiusX - borderWidth;
         // There is no force when borderWidth or innerRadius is not positive, or when the distance
         // is inside innerRadius. result is then returned with no calls made on it.
         if ( borderWidth <= 0d )
            return result;
         if ( innerRadius <= 0d )
            return result;
         if ( distance < innerRadius )
            return result;
         // Example: radiusX 100 and borderWidth 20 give innerRadius 80, so distance 90 gives
         // strength 0.5 and distance 100 gives 1.
         double strength = ( distance - innerRadius ) / borderWidth;
         double forceX = dx / distance * strength;
         double forceY = dy / distance * strength;
         forceY *= aspect;
         result.ey( forceX );
         result.e0( forceY );
         result.e2( 0.0 );
         return result;
      }
   }
}
