/*
 * Orders the edges at one node by the shape of their paths near that node. For each edge, the path
 * is read from the end at the node. The comparer takes the direction of the first segment and, if
 * the path bends, whether the next point turns toward lower coordinates. Two straight edges
 * compare by their coordinate across the segment. A straight edge is placed by the bent edge's
 * turn. Two bent edges compare by turn, then by how far the first bend lies from the node's
 * center.
 */
using System;

namespace Y.util {

	internal sealed class EdgePathComparator : System.Collections.IComparer {
		
		internal LayoutGraph layout;
		internal Node node;
		
		public EdgePathComparator(LayoutGraph a, Node b) {
			layout = a;
			node = b;
		}
		
		public int Compare(object a, object b) {
			Edge e1 = (Edge)a;
			Edge e2 = (Edge)b;
			bool atSource1 = node == e1.Source;
			bool atSource2 = node == e2.Source;
			
			PointList path1 = layout.GetPath(e1);
			int count1 = path1.Count;
			bool straight1 = count1 == 2;
			// Reads from the end at the node: index 0 when the node is the source, otherwise the
			// last index. For a four-point path seen from the target, indices 3, 2 and 1 are read.
			int index = atSource1 ? 0 : count1 - 1;
			Point2D first1 = (Point2D)path1.Get(index);
			index += atSource1 ? 1 : -1;
			Point2D second1 = (Point2D)path1.Get(index);
			bool vertical1 = IsVertical(first1, second1);
			bool turns1 = false;
			if (!straight1) {
				index += atSource1 ? 1 : -1;
				turns1 = TurnsToLowerSide(first1, second1, (Point2D)path1.Get(index));
			}
			
			PointList path2 = layout.GetPath(e2);
			int count2 = path2.Count;
			bool straight2 = count2 == 2;
			index = atSource2 ? 0 : count2 - 1;
			Point2D first2 = (Point2D)path2.Get(index);
			index += atSource2 ? 1 : -1;
			Point2D second2 = (Point2D)path2.Get(index);
			bool vertical2 = IsVertical(first2, second2);
			bool turns2 = false;
			if (!straight2) {
				index += atSource2 ? 1 : -1;
				turns2 = TurnsToLowerSide(first2, second2, (Point2D)path2.Get(index));
			}
			
			if (straight1 && straight2) {
				// Straight edges running in different directions compare equal.
				if (vertical1 != vertical2) {
					return 0;
				}
				double c1 = vertical1 ? first1.X : first1.Y;
				double c2 = vertical2 ? first2.X : first2.Y;
				if (c1 < c2) {
					return -1;
				}
				if (c1 > c2) {
					return 1;
				}
				return 0;
			}
			if (straight1) {
				return turns2 ? 1 : -1;
			}
			if (straight2) {
				return turns1 ? -1 : 1;
			}
			if (turns1 && !turns2) {
				return -1;
			}
			if (!turns1 && turns2) {
				return 1;
			}
			// Distance along the first segment from the node's center to the first bend.
			double d1 = Distance(second1, vertical1);
			double d2 = Distance(second2, vertical2);
			if (turns1) {
				if (d1 < d2) {
					return -1;
				}
				if (d1 > d2) {
					return 1;
				}
				return 0;
			}
			// Edges that do not turn low are sorted by descending distance, the reverse of the
			// order for turning edges.
			if (d2 < d1) {
				return -1;
			}
			if (d2 > d1) {
				return 1;
			}
			return 0;
		}
		
		private double Distance(Point2D p, bool vertical) {
			if (vertical) {
				return Math.Abs(p.Y - layout.GetCenterY(node));
			}
			return Math.Abs(p.X - layout.GetCenterX(node));
		}
		
		private bool TurnsToLowerSide(Point2D a, Point2D b, Point2D c) {
			// The dominant direction of a to b decides the test. For a vertical segment, c turns
			// low when its X is at most b's; otherwise when its Y is at most b's.
			if (Math.Abs(a.X - b.X) < Math.Abs(a.Y - b.Y)) {
				return c.X <= b.X;
			}
			return c.Y <= b.Y;
		}
		
		private bool IsVertical(Point2D a, Point2D b) {
			return Math.Abs(a.X - b.X) < Math.Abs(a.Y - b.Y);
		}
		
	}

}
