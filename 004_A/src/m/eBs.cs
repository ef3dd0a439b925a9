/*
 * Layout stage that moves every node through a chain of coordinate distortions. Each distortion
 * maps a point's distance from a center through a three-part profile: scaled by factor inside
 * innerRadius, eased between the radii, and shifted by a constant beyond outerRadius. Functions
 * added with E (radial) or Y (per axis) run in insertion order during gR, and each sees the
 * previous one's output. The static H and J apply one distortion to a graph without building an
 * instance.
 */
namespace m
{
   public class eBs : Dv
   {
      private sealed class RadialDistortion : RUc
      {
         private ex center;
         
         private double innerRadius;
         
         private double outerRadius;
         
         private double factor;
         
         private double coefficient;
         
         private double offset;
         
         private double aspectRatio;

         public RadialDistortion(ex center, double innerRadius, double outerRadius, double factor) : this(center, innerRadius, outerRadius, 1, factor)
         {
         }

         public RadialDistortion(ex center, double innerRadius, double outerRadius, double aspectRatio, double factor)
         {
            this.center = center;
            this.innerRadius = innerRadius;
            this.outerRadius = outerRadius;
            this.factor = factor;
            this.aspectRatio = aspectRatio;
            // coefficient and offset make the profile continuous with slope 1 at outerRadius. At d
            // = R the middle branch gives factor*R - coefficient*(R-r)^2, which equals offset, and
            // its slope factor - 2*coefficient*(R-r) equals 1. Example: r = 10, R = 30, factor = 2
            // give coefficient 0.025 and offset 50, so d = 5 maps to 10, d = 20 to 37.5 and d = 40
            // to 60.
            this.coefficient = (factor - 1) / (2 * (outerRadius - innerRadius));
            this.offset = factor * outerRadius - (this.coefficient * (outerRadius - innerRadius) * (outerRadius - innerRadius));
         }

         public void Mt(TW.Tc point)
         {
            double dx = point.q - this.center.y;
            // The vertical offset is divided by aspectRatio before the distance is taken and
            // multiplied by it again at the end, so the profile acts on a vertically rescaled
            // offset.
            double dy = (point.r - this.center.w) / this.aspectRatio;
            double distance = vU.x(dx * dx + dy * dy, 'Ϲ', 998);
            // A point exactly at the center is left unchanged, which also avoids dividing by zero
            // below.
            if (distance == 0.0)
            {
               return;
            }
            double newDistance;
            if (distance < this.innerRadius)
            {
               newDistance = distance * this.factor;
            }
            else if (distance < this.outerRadius)
            {
               newDistance = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.coefficient;
            }
            else
            {
               newDistance = this.offset + distance - this.outerRadius;
            }
            // The point keeps its direction from the center; only its distance changes, by the
            // ratio newDistance / distance.
            point.q = this.center.y + dx * newDistance / distance;
            point.r = this.center.w + this.aspectRatio * dy * newDistance / distance;
         }
      }
      
      /// <summary>
      /// Applies the same three-part profile separately to the horizontal and vertical offsets, so
      /// each axis is moved according to its own offset alone.
      /// </summary>
      private sealed class RectangularDistortion : RUc
      {
         private ex center;
         
         private double yScale;
         
         private double innerRadius;
         
         private double outerRadius;
         
         private double factor;
         
         private double coefficient;
         
         private double offset;

         public RectangularDistortion(ex center, double innerRadius, double outerRadius, double yScale, double factor)
         {
            this.center = center;
            this.innerRadius = innerRadius;
            this.outerRadius = outerRadius;
            this.yScale = yScale;
            this.factor = factor;
            this.coefficient = (factor - 1) / (2 * (outerRadius - innerRadius));
            this.offset = factor * outerRadius - (this.coefficient * (outerRadius - innerRadius) * (outerRadius - innerRadius));
         }

         public void Mt(TW.Tc point)
         {
            double dx = point.q - this.center.y;
            double dy = point.r - this.center.w;
            double distance = iB.Wj.W(dx, 'ŷ', 286);
            double newDistance;
            if (distance < this.innerRadius)
            {
               newDistance = distance * this.factor;
            }
            else if (distance < this.outerRadius)
            {
               newDistance = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.coefficient;
            }
            else
            {
               newDistance = this.offset + distance - this.outerRadius;
            }
            // The sign of dx decides on which side of the center the new distance is measured.
            if (dx > 0.0)
            {
               point.q = this.center.y + newDistance;
            }
            else
            {
               point.q = this.center.y - newDistance;
            }
            // The vertical distance is scaled by yScale before the profile is applied, and the
            // result is scaled back.
            distance = iB.Wj.W(dy, 'Υ', 972) * this.yScale;
            if (distance < this.innerRadius)
            {
               newDistance = distance * this.factor;
            }
            else if (distance < this.outerRadius)
            {
               newDistance = distance * this.factor - (distance - this.innerRadius) * (distance - this.innerRadius) * this.coefficient;
            }
            else
            {
               newDistance = this.offset + distance - this.outerRadius;
            }
            if (dy > 0.0)
            {
               point.r = this.center.w + newDistance / this.yScale;
            }
            else
            {
               point.r = this.center.w - newDistance / this.yScale;
            }
         }
      }
      
      public interface RUc
      {
         void Mt(TW.Tc point);
      }
      
      /// <summary>
      /// Distortions in the order they were added; gR applies them by index.
      /// </summary>
      private WU functions;
      
      public eBs()
      {
         functions = new Wz();
      }
      
      public virtual void E(ex center, double innerRadius, double outerRadius, double factor)
      {
         functions.Add(new RadialDistortion(center, innerRadius, outerRadius, factor));
      }
      
      public virtual void Y(ex center, double innerRadius, double outerRadius, double yScale, double factor)
      {
         functions.Add(new RectangularDistortion(center, innerRadius, outerRadius, yScale, factor));
      }
      
      public virtual bool gd(TK graph)
      {
         return true;
      }
      
      public virtual void gR(TK graph)
      {
         // One point object is reused for all nodes; its q and r are overwritten before each node
         // is processed.
         TW.Tc point = new TW.Tc();
         for (WB cursor = graph.VD(); cursor.Q; cursor.L())
         {
            point.q = graph.w(cursor.f);
            point.r = graph.m(cursor.f);
            // Each function transforms the output of the one before it, so the order of the E and
            // Y calls matters.
            for (int index = 0; index < this.functions.u; index++)
            {
               ((RUc) this.functions.I(index)).Mt(point);
            }
            // Coordinates are written back only after the whole chain has run for this node.
            graph.H(cursor.f, point.q, point.r);
         }
      }
      
      public static void H(TK graph, double x, double y, double innerRadius, double outerRadius, double factor)
      {
         eBs.H(graph, new RadialDistortion(new ex(x, y), innerRadius, outerRadius, factor));
      }
      
      public static void J(TK graph, double x, double y, double innerRadius, double outerRadius, double yScale, double factor)
      {
         ex center = new ex(x, y);
         eBs.H(graph, new RectangularDistortion(center, innerRadius, outerRadius, yScale, factor));
      }
      
      /// <summary>
      /// Applies a single function once per node: it reads graph.w and graph.m into the point and
      /// writes the result back with graph.H.
      /// </summary>
      public static void H(TK graph, RUc function)
      {
         TW.Tc point = new TW.Tc();
         for (WB cursor = graph.VD(); cursor.Q; cursor.L())
         {
            point.q = graph.w(cursor.f);
            point.r = graph.m(cursor.f);
            function.Mt(point);
            graph.H(cursor.f, point.q, point.r);
         }
      }
   }
}
