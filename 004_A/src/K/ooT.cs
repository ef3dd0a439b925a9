/*
 * Holds layout settings, a layout stage that spreads nodes apart, and helpers for ordering and
 * group-node bookkeeping. okR keeps five okx settings: it registers them with a parameter list and
 * maps a single quality number to concrete values. okS runs an optional core layouter, then a Jk
 * stage, measures how far nodes drifted from their start centers, and scales those centers apart
 * around their mean until the drift is small. oEv compares by map and direction and offers two
 * static key functions. oEo stores graph maps and must be cleared with s() after use.
 */
using System;
using System.Collections;
using System.Reflection;

namespace K {

	internal class okR : oEg {
		/// <summary>
		/// E, J, P, cet and s are each built around their own okA object, two bounds and a starting
		/// value, and are read and written through the paired getter and setter methods below.
		/// </summary>
		internal okx E;

		internal okx J;

		internal okx P;

		internal okx s;

		internal okx cet;

        public okR() {
			// Pattern for each setting: the factory method supplies the object, a(...) picks the
			// okx.aUa mode and b(...) sets the starting value that e() later returns.
			E = new okx(bE(), okx.M, 0.0, 50.0);
			E.a(okx.cfl);
			E.b(1.0);
			J = new okx(bZ(), okx.M, 0.0, 50.0);
			J.a(okx.cfl);
			J.b(1.0);
			P = new okx(x(), okx.M, 0.0, 200.0);
			P.a(okx.X);
			P.b(0.3);
			cet = new okx(L(), okx.M, 0.0, 10000.0);
			cet.a(okx.cfl);
			cet.b(0.0);
			s = new okx(new oww(), okx.M, 0.0, 1.0);
			s.a(okx.N);
			s.b(0.01);
		}

		internal virtual owE.aUB x() {
			return new owE.aUB();
		}

		internal virtual okA bE() {
			return new owf();
		}

		internal virtual okA bZ() {
			return new owJ();
		}

		internal virtual okA L() {
			return new owg();
		}

        /// <summary>
        /// Appends the base parameters first, then the five settings in the order E, J, s, P, cet.
        /// </summary>
        public override void jC(oki parameters) {
			base.jC(parameters);
			parameters.a(E);
			parameters.a(J);
			parameters.a(s);
			parameters.a(P);
			parameters.a(cet);
		}

		public virtual double k() {
			return J.e();
		}

		public virtual void b(double value) {
			J.b(value);
		}

		public virtual okx.aUa c() {
			return J.c();
		}

		public virtual void d(okx.aUa value) {
			J.a(value);
		}

		public virtual double d() {
			return E.e();
		}

		public virtual void e(double value) {
			E.b(value);
		}

		public virtual okx.aUa h() {
			return E.c();
		}

		public virtual void a(okx.aUa value) {
			E.a(value);
		}

		public virtual double a() {
			return s.e();
		}

		public virtual void c(double value) {
			s.b(value);
		}

		public virtual okx.aUa e() {
			return s.c();
		}

		public virtual void b(okx.aUa value) {
			s.a(value);
		}

		public virtual double v() {
			return P.e();
		}

		public virtual double b() {
			return cet.e();
		}

		public virtual void a(double value) {
			cet.b(value);
		}

		public virtual void d(double value) {
			P.b(value);
		}

		public virtual okx.aUa j() {
			return P.c();
		}

		public virtual void c(okx.aUa value) {
			P.a(value);
		}

		/// <summary>
		/// Assumes J's object is an owJ, as bZ() returns by default; an override of bZ returning
		/// another type makes this cast throw.
		/// </summary>
		public virtual int ct() {
			return ((owJ)J.d()).a();
		}

		public virtual void cu(int value) {
			((owJ)J.d()).a(value);
		}

		/// <summary>
		/// Assumes E's object is an owf, as bE() returns by default; the cast throws otherwise.
		/// </summary>
		public virtual int cv() {
			return ((owf)E.d()).a();
		}

		public virtual void cw(int value) {
			((owf)E.d()).a(value);
		}
		/// <summary>
		/// Chooses appropriate values for the members of this provider
		/// depending on a "quality" number in the range [0,1].
		/// Higher numbers choose higher values leading to higher quality runs.
		/// </summary>
		/// <param name="quality">the quality number in the range [0,1]</param>
		public virtual void f(double quality) {
			// Exactly 0 gets the lowest integers, 1 and 1; a negative value falls into the next
			// branch. For example, 0.65 gives cet 0 and both integers 3, while 0.85 gives cet 0.3.
			// The 0.2–0.4 and 0.4–0.5 bands set the same values, and anything of 1 or above sets
			// cet to 2.
			if (quality == 0.0) {
				a(0.00);
				cw(1);
				cu(1);
			}
			else if (quality < 0.2) {
				a(0.00);
				cw(2);
				cu(1);
			}
			else if (quality < 0.4) {
				a(0.00);
				cw(2);
				cu(2);
			}
			else if (quality < 0.5) {
				a(0.00);
				cw(2);
				cu(2);
			}
			else if (quality < 0.6) {
				a(0.00);
				cw(3);
				cu(2);
			}
			else if (quality < 0.7) {
				a(0.00);
				cw(3);
				cu(3);
			}
			else if (quality < 0.8) {
				a(0.1);
				cw(3);
				cu(3);
			}
			else if (quality < 0.9) {
				a(0.3);
				cw(3);
				cu(3);
			}
			else if (quality < 1) {
				a(0.6);
				cw(3);
				cu(3);
			}
			else {
				a(2);
				cw(3);
				cu(3);
			}

		}

	}

	public class okS : Ex {
		private EC coreLayouter;

		protected kJ v;

		protected Jn F;

		protected double[] cfp;

		protected double[] i;

		protected double[] cfq;

		protected double[] P;

		protected YM[] cfr;

		private double spacing;

		/// <summary>
		/// A fixed seed of 42 makes repeated runs on the same input reproducible.
		/// </summary>
		public okS(double spacing) : this(new Jn(42L), spacing) {
		}

		public okS(Jn random, double spacing) {
			// A null generator is replaced by a default Jn, so F is never null after construction.
			if (random == null) {
				random = new Jn();
			}

			F = random;
			this.spacing = spacing;
		}

		public virtual bool wt(kJ graph) {
			// With no core layouter set, every graph is accepted.
			return coreLayouter == null || coreLayouter.wt(graph);
		}

		public virtual void wV(kJ graph) {
			// The core layouter runs first, so the spreading below starts from its output.
			if (coreLayouter != null) {
				coreLayouter.wV(graph);
			}
			// An empty graph is left as the core layouter placed it, and the arrays are not
			// allocated.
			if (graph.K < 1) {
				return ;
			}
			v = graph;
			cfr = graph.wd();
			cfp = new double[cfr.Length];
			i = new double[cfr.Length];
			cfq = new double[cfr.Length];
			P = new double[cfr.Length];
			double sumX = 0.0;
			double sumY = 0.0;
			double minX;
			double minY;
			minX = minY =  double.MaxValue;
			double maxX;
			double maxY;
			maxX = maxY =  double.MinValue;
			int index;
			// Records each node's box center in cfp and i and accumulates their sums. It stores
			// box size plus spacing in cfq and P, with spacing added only when positive. It also
			// tracks the bounding box of all boxes to get area.
			for(index = cfr.Length - 1; index >= 0; --index) {
				ER box = graph.pC(cfr[index]);
				if (spacing > 0.0) {
					cfq[index] = box.c + spacing;
					P[index] = box.U + spacing;
				} else {
					cfq[index] = box.c;
					P[index] = box.U;
				}

				double centerX = box.A + box.c / 2;
				double centerY = box.H + box.U / 2;
				sumX += cfp[index] = centerX;
				sumY += i[index] = centerY;
				double halfWidth = 0.5 * box.c;
				double halfHeight = 0.5 * box.U;
				if (centerX + halfWidth > maxX) {
					maxX = centerX + halfWidth;
				}
				if (centerX - halfWidth < minX) {
					minX = centerX - halfWidth;
				}
				if (centerY + halfHeight > maxY) {
					maxY = centerY + halfHeight;
				}
				if (centerY - halfHeight < minY) {
					minY = centerY - halfHeight;
				}
			}
			double area = (maxX - minX) * (maxY - minY);
			area = YM.M(area, 1, 'ļ', 279);
			Jk stage = new Jk();
			stage.a = spacing;
			stage.F = false;
			stage.B = true;
			stage.i = pw.y;
			// Caps repeats: the counter drops only when ratio exceeds 1.01, and the post-decrement
			// allows at most 10 spreading rounds.
			int remainingRounds = 10;
			bool repeat;
			do {
				stage.wV(graph);
				repeat = false;
				double meanSquare = 0.0;
				double maxSquare = 0.0;
				for(int node = cfr.Length - 1; node >= 0; --node) {
					// Drift is the distance between a node's stored center and the coordinates the
					// stage left in the graph; the loop keeps its sum and its largest squared
					// value.
					double dx = cfp[node] - graph.n(cfr[node]);
					double dy = i[node] - graph.P(cfr[node]);
					meanSquare += dx * dx + dy * dy;
					maxSquare = YM.M(maxSquare, dx * dx + dy * dy, '͵', 862);
				}
				meanSquare /= cfr.Length;
				// The mean-derived value is set against 2.5 percent of an area-derived value.
				// Spreading repeats only if ratio passes 1.01 and the largest drift also reaches
				// spacing.
				double ratio = YM.a(meanSquare, 'ͱ', 858) / (YM.a(area, '϶', 989) * 0.025);
				if (ratio > 1.01 && remainingRounds-- > 0) {
					repeat = YM.a(maxSquare, '̟', 820) >= spacing;
				}
				if (repeat) {
					double meanX = sumX / cfr.Length;
					double meanY = sumY / cfr.Length;
					sumX = sumY = 0.0;
					// Each center moves away from the mean by factor, and area grows by factor
					// squared to match. For example, with mean 0 and factor 1.1, a center at 10
					// becomes 11. The scaled centers are written back to the graph, so the next
					// stage run starts from them.
					double factor = dC.X(2, 1.05 + YM.a(ratio, 'ɮ', 581) * 0.05, 534, 541);
					area *= factor * factor;
					for(int node = cfr.Length - 1; node >= 0; --node) {
						sumX += cfp[node] = meanX + (cfp[node] - meanX) * factor;
						sumY += i[node] = meanY + (i[node] - meanY) * factor;
						graph.n(cfr[node], cfp[node], i[node]);
					}
				}
			} while (repeat);
		}

		/// <summary>
		/// Reloads the stored centers from the graph last passed to wV; it needs wV to have filled
		/// v and cfr first.
		/// </summary>
		protected virtual void q() {
			for(int index = cfr.Length - 1; index >= 0; --index) {
				cfp[index] = v.n(cfr[index]);
				i[index] = v.P(cfr[index]);
			}
		}

		public virtual EC H {
			get {
				return coreLayouter;
			}
			set {
				coreLayouter = value;
			}
		}

		internal static Type m<T0>(T0 value, short key, char check) {
			IReflect result = null;
			int[] table = tM.G;
			char[] chars = tY.P;
			int state = 1;
			while (true) {
				switch (state) {
					case 0:
					case 1:
						state = ((check ^ key) - 77) == 0 ? 3 : chars[211] - 7672;
						break;
					case 2:
					case 4:
					case 9:
						state = 1;
						break;
					case 3:
						result = value.GetType();
						state = table[337] - 5454;
						break;
					case 6:
						result = typeof(onl.aSx);
						state = 5;
						break;
					case 5:
					case 8:
					case 10:
					case 11:
						return result as Type;
					default:
						state = table[174] - 50533;
						break;
				}
			}
		}
	}

	internal sealed class okC : okA {
		/// <summary>
		/// A plain holder of a number, 50 by default, and a flag, each read and written through the
		/// overloaded a/b methods.
		/// </summary>
		private double limit = 50;

		private bool enabled;

		public bool b() {
			return enabled;
		}

		public void a(bool value) {
			enabled = value;
		}

		public double a() {
			return limit;
		}

		public void a(double value) {
			limit = value;
		}

		internal static int F<T0>(T0 value, char key, char check) {
			byte[] first = oYA.ui;
			byte[] second = fQ.uQ;
			byte[] third = olz.ud;
			char[] fourth = owE.uc;
			byte[] fifth = ofg.uh;
			int state = first[114] - 226;
			while (true) {
				switch (state) {
					case 0:
					case 9:
						olz.ud[364] = (byte)(olz.ud[364] * olz.ud[427] & 191);
						state = ((check ^ key) - 8) == 0 ? third[77] / 7 : second[158] - 3;
						break;
					case 1:
						state = fourth[3] - 35800;
						break;
					case 2:
					case 5:
					case 6:
						return 15;
					case 4:
						return value.GetHashCode();
					case 7:
					case 11:
						return 0;
					case 8:
						state = first[114] - 226;
						break;
					case 10:
						state = fifth[105] - 44;
						break;
					default:
						state = 8;
						break;
				}
			}
		}
	}

	internal sealed partial class oEv : System.Collections.IComparer {
		/// <summary>
		/// Equality and hashing depend only on this map reference and the direction value.
		/// </summary>
		protected YB t;

		protected sbyte cfs;

		public oEv(YB map, sbyte direction) {
			t = map;
			cfs = direction;
		}

		/// <summary>
		/// Null data gives 0. Otherwise the first matching flag wins, in the order a, g, y; for
		/// example, a set with y 500 returns 0.05. v() uses the same scheme with mirrored y terms
		/// and tests N instead of y, so the same input gives 0.15 there.
		/// </summary>
		public static double k(wR data, of bounds) {
			if (data != null) {
				double x = bounds.A;
				double y = bounds.t;
				if (data.a) {
					return 0.1 - y / 10000;
				}
				if (data.g) {
					return -0.1 + y / 10000;
				}
				if (data.y) {
					return -0.3 - x / 10000;
				}
				return x / 10000;
			}
			return 0;
		}

		public static double v(wR data, of bounds) {
			if (data != null) {
				double x = bounds.A;
				double y = bounds.t;
				if (data.a) {
					return 0.1 + y / 10000;
				}
				if (data.g) {
					return -0.1 - y / 10000;
				}
				if (data.N) {
					return -0.3 - x / 10000;
				}
				return x / 10000;
			}
			return 0;
		}

		public override bool Equals(object obj) {
			// Two comparers are equal when they hold the same map instance and the same direction.
			if (obj is oEv) {
				if (this == obj) {
					return true;
				}
				if (t != ((oEv)obj).t) {
					return false;
				}
				return cfs == ((oEv)obj).cfs;
			}
			return false;
		}

		public override int GetHashCode() {
			// Combines the map's hash with the direction by the usual multiply-by-31 step; a null
			// map contributes 0.
			int hash = ((t != null) ? okC.F<object>(t, 'Ʌ', 'ɍ') : 0);
			hash = 31 * hash + cfs;
			return hash;
		}

	}

	internal sealed partial class oEo {
		private YB R;

		private YB S;

		private Yk W;

		private Yk U;

		private Yw M;

		private Yw cft;

		private kJ cfu;

		private kB J;

		private kB cfy;

		private kS I;

		private kS T;

		private Yw O;

		private An cfz;

		private YB C;

		private Yk cga;

		private Yw D;

		private Yk cgb;

		/// <summary>
		/// Fixed names, kept alongside the maps and keys this class holds.
		/// </summary>
		internal static readonly string cgc = "SourceGroupNodeLayer";

		internal static readonly string cgd = "TargetGroupNodeLayer";

		internal static readonly string X = "SourceGroupNode";

		internal static readonly string L = "TargetGroupNode";

		internal static readonly string B = "GroupNodeConnectorEdge";

		internal static readonly string E = "SourceGroupNodeConnector";

		internal static readonly string K = "TargetGroupNodeConnector";

		internal static readonly string cge = "SimpleSourceGroupNodeConnector";

		internal static readonly string Y = "SimpleTargetGroupNodeConnector";

		internal sealed partial class aUw {
			/// <summary>
			/// Each entry holds the object it stands for in t, and receives its own list and
			/// collections when created.
			/// </summary>
			public object t;

			public kS F;

			public YM j;

			public YE m;

			public YE y;

			public oEo.aUw cgg;

			public oEo.aUw cgh;

			public kB cgi;

			public aUw(object value) {
				cgf = new oM();
				F = new kC();
				cgi = new kR();
				t = value;
			}
		}

		/// <summary>
		/// Only stores the references given. An extra node map, O, and its An helper are created
		/// only when the graph has data under Jg.l.
		/// </summary>
		public oEo(kJ graph, YB firstMap, oM items, YB secondMap, Yk firstKeys, Yk secondKeys, Yw firstValues, Yw secondValues) {
			A = items;
			cfu = graph;
			W = firstKeys;
			U = secondKeys;
			R = firstMap;
			S = secondMap;
			M = firstValues;
			cft = secondValues;
			Yk provider = graph.py(Jg.l);
			if (provider != null) {
				O = graph.wu();
				cfz = new An(O, graph, Jg.l);
			}
		}

		public void F(YB map, Yk firstKeys, Yw values, Yk secondKeys) {
			C = map;
			D = values;
			cga = firstKeys;
			cgb = secondKeys;
		}

		public bool d() {
			return true;
		}

		public bool jE(YM node) {
			// True when either J or cfy reports the node through pZ.
			return J.pZ(node) || cfy.pZ(node);
		}

		public object jZ(YM node) {
			// J is checked before cfy, so if a node is found in both, J's entry wins; null comes
			// back when neither has it.
			oEo.aUw entry = (oEo.aUw)J.wp(node);
			if (entry != null) {
				return entry.t;
			}
			entry = (oEo.aUw)cfy.wp(node);
			if (entry != null) {
				return entry.t;
			}
			return null;
		}

		public void jE(oM list) {
			I = new kC();
			oB cell = cfv.J;
			while (cell != null) {
				oEo.aUw entry = (oEo.aUw)cell.C;
				I.Add(R.s(entry.j));
				cell = cell.P();
			}
			T = new kC();
			oB otherCell = cfw.J;
			while (otherCell != null) {
				oEo.aUw otherEntry = (oEo.aUw)otherCell.C;
				T.Add(R.s(otherEntry.j));
				otherCell = otherCell.P();
			}
		}

		public void s() {
			// The extra node map exists only if the constructor created it; it is handed back to
			// the graph via ch before the references are dropped.
			if (cfz != null) {
				cfz.k();
				cfu.ch(O);
				O = null;
				cfz = null;
			}
			// Every reference is cleared, so calling any other member afterwards fails on null
			// fields; call this last.
			S = null;
			R = null;
			cfu = null;
			M = null;
			W = null;
			Q = null;
			cfv = null;
			J = null;
			cft = null;
			U = null;
			cfx = null;
			cfw = null;
			cfy = null;
			I = null;
			T = null;
			C = null;
			cga = null;
			D = null;
			cgb = null;
		}

		internal kS P() {
			return T;
		}

		internal kS x() {
			return I;
		}
	}

}
