using System;
using System.Collections;
namespace m {
	sealed class eWv : IComparer {
		protected WR m;
		protected sbyte t;
		// Initializes this instance.
		// <p>
		// <b>Pre: </b> 0 <= mode <= 4
		// </p>
		// 
		// @param coords
		// @param mode
		public eWv(WR coords,sbyte mode) {
			this.m = coords;
			t = mode;
		}
		/// <summary>
		/// Modes compare as follows: 2 by the coordinates of the objects themselves, 1 by source
		/// then target, 0 by target then source, 3 by source side only, 4 by target side only.
		/// </summary>
		public int Compare(object obj,object obj2) {
			switch (t) {
				case 2: {
					return WD.u(m.i(obj), m.i(obj2));
				}
				case 1: {
					Wv e1 = (Wv) obj;
					Wv e2 = (Wv) obj2;
					TK _graph = (TK)(object) e1.L;
					WC source1 = e1.c;
					WC source2 = e2.c;
					// Coordinates are compared first; the sides only break ties between equal
					// coordinates.
					int sourceDir = WD.u(m.i(source1), m.i(source2)); 
					// initially sort edges according to coordinates
					if (sourceDir != 0) {
						return sourceDir;
					}
					double sourceSide1 = H(xW.q(_graph, e1), _graph.ws(e1));
					double sourceSide2 = H(xW.q(_graph, e2), _graph.ws(e2));
					int sourceSide = WD.u(sourceSide1, sourceSide2);
					if (sourceSide != 0) {
						return sourceSide;
					}
					int targetDir = WD.u(m.i(e1.M), m.i(e2.M));
					if (targetDir != 0) {
						return targetDir;
					}
					double directionOfEdge1 = q(xW.N(_graph, e1), _graph.wa(e1));
					double directionOfEdge2 = q(xW.N(_graph, e2), _graph.wa(e2));
					return WD.u(directionOfEdge1, directionOfEdge2);
				}
				case 3: {
					Wv e1 = (Wv) obj;
					Wv e2 = (Wv) obj2;
					TK _graph = (TK)(object) e1.L;
					double directionOfEdge1a = H(xW.q(_graph, e1), _graph.ws(e1));
					double directionOfEdge2 = H(xW.q(_graph, e2), _graph.ws(e2));
					return WD.u(directionOfEdge1a, directionOfEdge2);
				}
				case 0: {
					Wv e1 = (Wv) obj;
					Wv e2 = (Wv) obj2;
					TK _graph = (TK)(object) e1.L;
					WC target1 = e1.M;
					WC target2 = e2.M;
					int targetDir = WD.u(m.i(target1), m.i(target2));
					// initially sort edges according to coordinates
					if (targetDir != 0) {
						return targetDir;
					}
					double directionOfEdge1 = q(xW.N(_graph, e1), _graph.wa(e1));
					double directionOfEdge2 = q(xW.N(_graph, e2), _graph.wa(e2));
					int targetSide = WD.u(directionOfEdge1, directionOfEdge2);
					if (targetSide != 0) {
						return targetSide;
					}
					int xdir = WD.u(m.i(e1.c), m.i(e2.c));
					if (xdir != 0) {
						return xdir;
					}
					double sourceSide1 = H(xW.q(_graph, e1), _graph.ws(e1));
					double sourceSide2 = H(xW.q(_graph, e2), _graph.ws(e2));
					return WD.u(sourceSide1, sourceSide2);
				}
				case 4: {
					Wv e1 = (Wv) obj;
					Wv e2 = (Wv) obj2;
					TK _graph = (TK)(object) e1.L;
					double directionOfEdge1 = q(xW.N(_graph, e1), _graph.wa(e1));
					double directionOfEdge2 = q(xW.N(_graph, e2), _graph.wa(e2));
					return WD.u(directionOfEdge1, directionOfEdge2);
				}
				default:
					throw new InvalidOperationException("Unknown mode " + t);
			
			}
		}
		
		// Maps a source side and point to a sort value.
		public static double H(xW dir,ex point) {
			// Ends with no direction sort as 0.0, together with a point at coordinate 0 on the
			// default side.
			if (dir == null) {
				return 0.0;
			}
			double x = point.y, y = point.w;
			// Dividing by 10000 keeps coordinates up to 1000 within ±0.1, so each side stays
			// within its own band; larger coordinates can cross into a neighbouring band.
			if (dir.M) {
				return 0.1 - y / 10000.0;
			}
			if (dir.K) {
				return -0.1 + y / 10000.0;
			}
			if (dir.L) {
				return -0.3 - x / 10000.0;
			}
			return x / 10000.0;
		}
		
		// Maps a target side and point to a sort value.
		public static double q(xW dir,ex point) {
			if (dir == null) {
				return 0.0;
			}
			double x = point.y, y = point.w;
			// Unlike H, the signs of y are reversed here, so target sides sort in the opposite
			// order along y.
			if (dir.M) {
				return 0.1 + y / 10000.0;
			}
			if (dir.K) {
				return -0.1 - y / 10000.0;
			}
			if (dir.s) {
				return -0.3 - x / 10000.0;
			}
			return x / 10000.0;
		}
		
		/// <summary> Indicates whether some other object is "equal to" this one.</summary>
		/// <param name="obj">the reference object with which to compare.
		/// 
		/// </param>
		/// <returns> true if this object is the same as the obj argument; 
		/// false otherwise.
		/// 
		/// </returns>
		public override bool Equals(System.Object obj) {
			return obj is eWv &&
				(this == obj ||
				(this.m == ((eWv) obj).m &&
				t == ((eWv) obj).t));
		}
		
		/// <summary> Returns a hashcode</summary>
		/// <returns> hashcode
		/// 
		/// </returns>
		public override int GetHashCode() {
			int result = this.m != null ? eev.RcW.q<object>(this.m, 'œ', 352) : 0;
			// Folds the mode into the hash so that comparers over the same map but with different
			// modes tend to differ.
			result = 31 * result + t;
			return result;
		}
	}
}
