/*
 * Builds a convex hull incrementally. The input is copied into `sorted`, which is reordered with
 * XE and then consumed point by point. Each new point is joined to the `hull` cell list, replacing
 * the run of cells between the two cells found by the MU.L and MU.P walks.
 */
using System;
using System.Collections;

namespace A {
   internal class ConvexHull {
      public ConvexHull() {}

      public static MBE Calculate(MBE points)
      {
         MBE sorted = new MBE(points.JE());
         MBE hull = new MBE();
         sorted.XE();
         if (sorted.G) {
            return hull;
         }
         RY last = (RY) sorted.BE();
         hull.I(last);
         // Equal points in a row are dropped here and in the loop below, so duplicates collapse
         // only when adjacent; input where all points are equal yields a one-point hull.
         while (!sorted.G && last.Equals(sorted.W)) {
            sorted.BE();
         }
         if (sorted.G) {
            return hull;
         }
         last = (RY) sorted.BE();
         QEE lastCell = hull.I(last);
         for (JU cursor = sorted.JE(); cursor.O; cursor.G()) {
            RY point = (RY) cursor.SE;
            if (point.Equals(last)) {
               continue;
            }
            last = point;
            // While the hull holds just two points and MU.T holds for them and the new point, the
            // second cell's value is overwritten instead of a third cell being added.
            if (hull.Count == 2 && MU.T((RY) hull.W, (RY) hull.CE, point)) {
               lastCell.K = point;
               continue;
            }
            QEE lower = lastCell;
            while (!MU.L((RY) hull.VE(lower).K, (RY) lower.K, point)) {
               lower = hull.VE(lower);
            }
            QEE upper = lastCell;
            while (!MU.P((RY) hull.FE(upper).K, (RY) upper.K, point)) {
               upper = hull.FE(upper);
            }
            // Deletes every cell strictly between lower and upper, then inserts the point after
            // lower; the new cell is where the next iteration's walks start.
            while ((object) upper != (object) hull.FE(lower)) {
               hull.ME(hull.FE(lower));
            }
            lastCell = hull.O(point, lower);
         }
         return hull;
      }

      internal class PointComparer : IComparer
      {
         /// <summary>
         /// Orders by T and uses R only to break ties, so 0 means both coordinates are equal.
         /// </summary>
         public virtual int Compare(object o1, object o2)
         {
            RY a = (RY) o1;
            RY b = (RY) o2;
            if (a.T < b.T) {
               return -1;
            }
            if (a.T > b.T) {
               return 1;
            }
            if (a.R < b.R) {
               return -1;
            }
            if (a.R > b.R) {
               return 1;
            }
            return 0;
         }
      }
   }
}
