/*
 * Pulls node centers toward the center of an ellipse by one shared factor so that the corners of
 * the processed nodes end up inside it. Fy passes the nodes whose h9() equals 1.0 to hider.Mg,
 * runs Shrink and then calls hider.S. Shrink takes the smallest factor that l returns over the
 * four corners of each node and, if it is below 1, scales each center's offset from the ellipse
 * center by it.
 */
using System;

namespace M {

  /// <summary>
  /// Constraint to place node centers within an ellipse.
  /// </summary>
  sealed class Brv : Ban {
    private readonly double centerX, centerY, radiusX, radiusY;
    
    public Brv(double centerX, double centerY, double radiusX, double radiusY) {
      this.centerX = centerX;
      this.centerY = centerY;
      this.radiusX = radiusX;
      this.radiusY = radiusY;
    }
    
    public void Fy(BaM G, Bae F) {
      rH graph = F.@do();
      GI hider = new GI(graph);
      rr fixedNodes = new rr();
      for (rG i = graph.Mg(); i.I; i.X()) {
        if (F.XH(i.a).h9() == 1.0) {
          fixedNodes.Add(i.a);
        }
      }
      hider.Mg(fixedNodes);
      Shrink(G, F);
      hider.S();
    }
    
    private void Shrink(BaM g, Bae G) {
      double factor = 1.0;
      rH graph = G.@do();
      for (rG i = graph.Mg(); i.I; i.X()) {
        Baq node = G.Xl(i.a);
        double halfWidth = node.h5()*0.5, x = node.h1(),
          halfHeight = node.h4()*0.5, y = node.h2();
        // l returns 1, 0 or a value in (0, 1], so factor can only fall, and once it is 0 nothing
        // smaller can follow.
        factor = Math.Min(factor, l(centerX, centerY, radiusX, radiusY, x, y, halfWidth, halfHeight));
        factor = Math.Min(factor, l(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, halfHeight));
        factor = Math.Min(factor, l(centerX, centerY, radiusX, radiusY, x, y, halfWidth, -halfHeight));
        factor = Math.Min(factor, l(centerX, centerY, radiusX, radiusY, x, y, -halfWidth, -halfHeight));
        if (factor == 0.0) {
          break;
        }
      }
      if (factor < 1.0) {
        for (rG i = graph.Mg(); i.I; i.X()) {
          Bae.WVT K = G.XH(i.a);
          double p = K.h1(), z = K.h2();
          // Example: ellipse center (0, 0) and factor 0.5 move a node at (100, 40) to (50, 20).
          double x = centerX + (p - centerX)*factor, y = centerY + (z - centerY)*factor;
          K.g(x);
          K.f(y);
        }
      }
    }
    
    // Returns 1 if the corner of the node lies within the ellipse, otherwise the factor by which the node center
    // has to be moved towards the ellipse center, or 0 if no such factor is found.
    internal static double l(double centerX, double centerY, double radiusX, double radiusY, double x, double y, double offsetX, double offsetY) {
      // Dividing by the radii turns the ellipse into the unit circle, so the inside test is a
      // squared distance of at most 1.
      double cornerX = (x + offsetX - centerX)/radiusX, cornerY = (y + offsetY - centerY)/radiusY;
      double cornerDistance = cornerX*cornerX + cornerY*cornerY;
      if (cornerDistance <= 1) {
        return 1;
      }
      {
        double nodeX = (x - centerX)/radiusX, nodeY = (y - centerY)/radiusY;
        double nodeDistance = Math.Sqrt(nodeX*nodeX + nodeY*nodeY);
        double dx = cornerX - nodeX, dy = cornerY - nodeY;
        // By these subtractions px, py equal nodeX, nodeY and qx, qy equal cornerX, cornerY.
        double px = cornerX - dx, py = cornerY - dy;
        double qx = dx + px, qy = dy + py;
        double radius = 1.0, lengthSquared = px*px + py*py, cross = dx*qy - qx*dy;
        double discriminant = radius*radius*lengthSquared - cross*cross;
        if (discriminant < 0) {
          return 0;
        }
        {
          double root = Math.Sqrt(discriminant);
          double ix = (cross*py + px*root)/lengthSquared, iy = (-cross*px + py*root)/lengthSquared;
          double ex = ix - cornerX, ey = -1 + radius + iy - cornerY;
          double distance = Math.Sqrt(ex*ex + ey*ey);
          if (distance < nodeDistance) {
            // Example: nodeDistance 2 and distance 0.5 return 0.75.
            return (nodeDistance - distance)/nodeDistance;
          }
          return 0;
        }
      }
    }
    
  }

}
