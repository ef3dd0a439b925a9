/*
 * Holds several layout helpers. PNS is a stopwatch that adds up spans of MAC.T() readings. LNS is
 * a node that links to neighbours in both directions. RNS places graph nodes on evenly bisected
 * sample points around a circle. KNS combines and measures pairs of AY boxes. VNS joins nodes that
 * share a key with temporary edges, runs its wrapped layouter, then removes those edges.
 */
using System;
using System.Runtime.CompilerServices;

namespace A
{
	internal class PNS
	{
		public PNS() : this(true)
		{
		}

		/// <summary>
		/// Starts in the stopped state so that P() can record startTime; without start the
		/// stopwatch stays paused with zero elapsed.
		/// </summary>
		public PNS(bool start)
		{
			stopped = true;

			if (start)
			{
				P();
			}
		}

		public virtual void P()
		{
			if (stopped)
			{
				startTime = Now();
				stopped = false;
			}
		}

		/// <summary>
		/// Adds only the running span since the last P(); a second call while stopped changes
		/// nothing, so spans are never counted twice.
		/// </summary>
		public virtual void T()
		{
			if (!stopped)
			{
				elapsed += Now() - startTime;
				stopped = true;
			}
		}

		/// <summary>
		/// Toggles the state: a stopped watch resumes and a running one pauses.
		/// </summary>
		public virtual void R()
		{
			if (stopped)
			{
				P();
			}
			else
			{
				T();
			}
		}

		[SpecialName]
		public virtual long L()
		{
			if (stopped)
			{
				return elapsed;
			}
			// While running, the open span is added on the fly without changing elapsed.
			return elapsed + Now() - startTime;
		}

		[SpecialName]
		public virtual bool K()
		{
			return !stopped;
		}

		[SpecialName]
		public virtual bool F()
		{
			return stopped;
		}

		/// <summary>
		/// Clears the total and restarts the span, but leaves the stopped flag as it is, so a
		/// stopped watch then reports 0.
		/// </summary>
		public void V()
		{
			elapsed = 0L;
			startTime = Now();
		}

		/// <summary>
		/// Treats the total as milliseconds, e.g. 125250 gives "2 Minutes 5 Seconds 250 Millisec.".
		/// </summary>
		public sealed override string ToString()
		{
			long l = L();
			long minutes = l / 60000L;
			l -= 60000L * minutes;
			long seconds = l / 1000L;
			l -= 1000L * seconds;
			long milliseconds = l;
			string result = string.Empty;
			result = result + minutes + " Minutes ";
			result = result + seconds + " Seconds ";
			return result + milliseconds + " Millisec.";
		}

		private long Now()
		{
			return MAC.T();
		}

		private long startTime;

		private long elapsed;

		private bool stopped;
	}

	internal class LNS
	{
		public LNS(object value)
		{
			T = value;
		}

		/// <summary>
		/// Sets zp and makes next point back here through zo; null clears zp without touching any
		/// back link.
		/// </summary>
		internal virtual void S(LNS next)
		{
			zp = next;
			if (next != null)
			{
				next.zo = this;
			}
		}

		internal virtual void P(LNS next)
		{
			L = next;
			if (next != null)
			{
				next.zo = this;
			}
		}

		/// <summary>
		/// Returns zp, the link set by S(LNS), while S() returns L, set by P(LNS).
		/// </summary>
		public virtual LNS P()
		{
			return zp;
		}

		public virtual LNS S()
		{
			return L;
		}

		public override string ToString()
		{
			return T.ToString() + " / " + R;
		}

		internal object T;

		internal LNS zo;

		internal LNS zp;

		internal LNS L;

		internal sbyte R;
	}

	internal class RNS : YCE
	{
		private IEE placedNodeMarker;

		private RY center;

		internal bool zs = true;

		internal bool zt;

		internal double zu;

		private double fixedRadius;

		private VSE placedNodes;

		internal double I;

		public RNS()
		{
			center = new RY();
		}

		[SpecialName]
		public virtual RY P()
		{
			return center;
		}

		[SpecialName]
		public virtual void S(RY ry)
		{
			center = ry;
		}

		internal virtual bool T()
		{
			return zs;
		}

		internal virtual void S(bool flag)
		{
			zs = flag;
		}

		[SpecialName]
		public virtual double L()
		{
			return zu;
		}

		[SpecialName]
		public virtual void S(double d)
		{
			zu = d;
		}

		internal virtual void P(double d)
		{
			fixedRadius = d;
		}

		[SpecialName]
		public virtual VSE S()
		{
			return placedNodes;
		}

		[SpecialName]
		public virtual void S(IEE marker)
		{
			placedNodeMarker = marker;
		}

		/// <summary>
		/// Starts with angle 0, then for i = 1, 2, 4, … adds the odd multiples step·π/i, so each
		/// round bisects the gaps left before. With 3 nodes, i runs 1, 2, 4 (4 &lt; 6), giving
		/// 1+1+2+4 = 8 points: 0, π, π/2, 3π/2 and the four odd quarter-π angles.
		/// </summary>
		private MBE CreateSamplePoints(FZE graph, double radius, double centerX, double centerY)
		{
			MBE list = new MBE();
			list.M(PointOnCircle(centerX, centerY, radius, 0, 0));
			KSE[] nodes = graph.VS();
			int i = 1;
			for (; i < 2 * nodes.Length; i <<= 1)
			{
				int step = 1;
				while (step < 2 * i)
				{
					RY point = PointOnCircle(centerX, centerY, radius, step, i);
					list.M(point);
					step += 2;
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the angle at (d, d2) between the rays to (d3, d4) and (d5, d6), from 0 to π; a
		/// zero-length ray gives 0 instead of dividing by zero.
		/// </summary>
		private double Angle(double d, double d2, double d3, double d4, double d5, double d6)
		{
			double n = d3 - d;
			double n2 = d4 - d2;
			double n3 = d5 - d;
			double n4 = d6 - d2;
			double dot = n * n3 + n2 * n4;
			double lengths = Math.Sqrt(n * n + n2 * n2) * Math.Sqrt(n3 * n3 + n4 * n4);
			double angle;
			if (lengths == 0.0)
			{
				angle = 0.0;
			}
			else
			{
				angle = Math.Acos(dot / lengths);
			}
			return angle;
		}

		/// <summary>
		/// The cost of each node is its distance to the sample point, weighted by how far it lies
		/// off the line from the point toward the center. Only a strictly lower cost replaces the
		/// best, so on a tie the earlier node in the array wins.
		/// </summary>
		private KSE FindClosestNode(RY ry, FZE graph, KSE[] nodes, IEE assigned, double d, double d2)
		{
			KSE result = null;
			double best = double.MaxValue;
			for (int i = 0; i < nodes.Length; i++)
			{
				KSE kse = nodes[i];
				double d3 = graph.YC(kse);
				double d4 = graph.OC(kse);
				double d5 = Angle(ry.S, ry.P, d3, d4, d, d2);
				double d6 = S(ry.S, ry.P, d3, d4, d5);
				if (assigned.M(kse) || d6 >= best)
				{
					continue;
				}
				result = kse;
				best = d6;
			}
			return result;
		}

		private double DistanceTo(FZE graph, KSE kse, RY ry)
		{
			return ry.K(graph.YC(kse), graph.OC(kse));
		}

		/// <summary>
		/// Raises the penalty to the 8th power, so small angles barely count: angle π/4 doubles the
		/// distance, while π/2 multiplies it by 257.
		/// </summary>
		internal virtual double S(double d, double d2, double d3, double d4, double d5)
		{
			double distance = RY.F(d, d2, d3, d4);
			if (distance == 0.0)
			{
				return distance;
			}
			return distance * (1.0 + Math.Pow(4.0 * d5 / 3.1415926535897931, 8.0));
		}

		/// <summary>
		/// Index 0 is treated on its own so that n is never used as a divisor in that case.
		/// </summary>
		private RY PointOnCircle(double d, double d2, double d3, int i, int n)
		{
			double angle;
			if (i == 0)
			{
				angle = 0.0;
			}
			else
			{
				angle = 3.1415926535897931 * i / n;
			}
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			return new RY(d + cos * d3, d2 + sin * d3);
		}

		/// <summary>
		/// Compares each pair once (j &gt; i), so the cost grows with the square of the node count.
		/// </summary>
		private double HalfMaximumNodeDistance(FZE graph)
		{
			double max = 0.0;
			KSE[] nodes = graph.VS();
			for (int i = 0; i < nodes.Length; i++)
			{
				RY position = graph.WC(nodes[i]);
				for (int j = i + 1; j < nodes.Length; j++)
				{
					max = Math.Max(max, DistanceTo(graph, nodes[j], position));
				}
			}
			return max / 2.0;
		}

		private double MaximumDistance(FZE graph, double x, double y)
		{
			double max = 0.0;
			REE ree = graph.IS();
			while (ree.O)
			{
				RY position = graph.WC(ree.RE);
				max = Math.Max(max, position.K(x, y));
				ree.G();
			}
			return max;
		}

		public virtual bool RF(FZE graph)
		{
			return true;
		}

		[SpecialName]
		public virtual double K()
		{
			return I;
		}

		[SpecialName]
		public virtual bool R()
		{
			return zt;
		}

		[SpecialName]
		public virtual void P(bool flag)
		{
			zt = flag;
		}

		/// <summary>
		/// Radius is either the farthest node from the center (zs) or the fixed radius, plus the
		/// extra margin zu. Sample points are walked in bisection order, and each takes the best
		/// node that does not yet have a point. Node positions change only when zt is false;
		/// otherwise the matches stay in positions and placedNodes.
		/// </summary>
		public virtual void PF(FZE graph)
		{
			double d = center.T;
			double d2 = center.R;
			if (zs)
			{
				I = MaximumDistance(graph, d, d2);
			}
			else
			{
				I = fixedRadius;
			}
			MBE mbe = CreateSamplePoints(graph, I + zu, d, d2);
			IEE assigned = graph.XS();
			IEE positions = graph.XS();
			KSE[] array = graph.VS();
			int count = 0;
			placedNodes = new VSE();
			QX monitor = QX.EE(graph);
			JU ju = mbe.JE();
			while (ju.O)
			{
				monitor.O();
				// Each point assigns at most one node, so count stays within the node count.
				if (count > array.Length)
				{
					break;
				}
				RY point = (RY) ju.SE;
				KSE kse = FindClosestNode(point, graph, array, assigned, d, d2);
				// FindClosestNode skips nodes that already got a point, so a later, less fitting
				// sample point does not move them again.
				if (kse != null)
				{
					positions.H(kse, point);
					placedNodes.M(kse);
					if (placedNodeMarker != null)
					{
						placedNodeMarker.U(kse, true);
					}
					count++;
					assigned.U(kse, true);
				}
				ju.G();
			}
			// Moves each matched node to its point, then sorts placedNodes by the angle of its new
			// position.
			if (!zt)
			{
				REE ree = graph.IS();
				while (ree.O)
				{
					KSE key = ree.RE;
					RY position = (RY) positions.Q(key);
					if (position != null)
					{
						graph.LN(key, position);
					}
					ree.G();
				}
				placedNodes.XE(new AngleComparer(positions));
				BZE bze = new BZE();
				bze.DO = false;
				bze.QO = I;
				// Skipped when no node was matched, since placedNodes then has no first element.
				if (count > 0)
				{
					KSE first = placedNodes.GS();
					double angle = Math.Atan2(graph.BN(first), graph.XC(first));
					bze.VO = angle;
					bze.YO(placedNodes.OS(), angle);
				}
			}
			// Both maps from graph.XS() are passed back to graph.EC once they are no longer
			// needed.
			graph.EC(positions);
			graph.EC(assigned);
		}

		#region Nested type: AngleComparer

		private sealed class AngleComparer : System.Collections.IComparer
		{
			public AngleComparer(IEE positions)
			{
				this.positions = positions;
			}

			/// <summary>
			/// Orders by Math.Atan2 of the stored point, ascending from just above -π to π; every
			/// compared object needs an entry in positions or the cast result is null.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				RY ry = (RY) positions.Q(o1);
				RY ry2 = (RY) positions.Q(o2);
				double d = Math.Atan2(ry.P, ry.S);
				double d2 = Math.Atan2(ry2.P, ry2.S);
				if (d <= d2)
				{
					if (d < d2)
					{
						return -1;
					}
					return 0;
				}
				return 1;
			}

			private readonly IEE positions;
		}

		#endregion
	}

	internal class KNS
	{
		/// <summary>
		/// A null box yields the other one unchanged. Otherwise the result is the smallest box
		/// holding both, with size taken as the far edge minus the near edge on each axis.
		/// </summary>
		internal static AY S(AY ay, AY ay2)
		{
			if (ay == null)
			{
				return ay2;
			}
			if (ay2 == null)
			{
				return ay;
			}
			double d = Math.Min(ay.KS, ay2.KS);
			double d2 = Math.Max(ay.KS + ay.HE, ay2.KS + ay2.HE);
			double d3 = Math.Min(ay.FS, ay2.FS);
			double d4 = Math.Max(ay.FS + ay.UE, ay2.FS + ay2.UE);
			return new AY(d, d3, d2 - d, d4 - d3);
		}

		/// <summary>
		/// Overlapping boxes (AY.LE) give 0; otherwise the two axis gaps are combined as a
		/// Euclidean distance. For example, gaps of 3 and 4 give 5.
		/// </summary>
		internal static double P(AY ay, AY ay2)
		{
			if (AY.LE(ay, ay2))
			{
				return 0.0;
			}
			double d = AxisGap(ay, ay2, false);
			double d2 = AxisGap(ay, ay2, true);
			return Math.Sqrt(d * d + d2 * d2);
		}

		private static double AxisGap(AY ay, AY ay2, bool horizontal)
		{
			double d;
			double d2;
			double d3;
			double d4;
			if (horizontal)
			{
				d = ay.KS;
				d2 = ay.KS + ay.HE;
				d3 = ay2.KS;
				d4 = ay2.KS + ay2.HE;
			}
			else
			{
				d = ay.FS;
				d2 = ay.FS + ay.UE;
				d3 = ay2.FS;
				d4 = ay2.FS + ay2.UE;
			}
			return IntervalGap(d, d2, d3, d4);
		}

		/// <summary>
		/// The result is signed, negative when the second interval lies before the first, but P
		/// squares it, so the sign does not matter there. Touching or overlapping intervals give 0.
		/// </summary>
		private static double IntervalGap(double d, double d2, double d3, double d4)
		{
			if (d4 < d)
			{
				return d4 - d;
			}
			if (d2 < d3)
			{
				return d3 - d2;
			}
			return 0.0;
		}
	}

	internal class VNS : JG
	{
		internal EZE zw;

		private bool hideHelperEdges;

		public VNS(EZE ezec0)
		{
			zw = ezec0;
		}

		internal virtual bool S()
		{
			return hideHelperEdges;
		}

		internal virtual void S(bool flag)
		{
			hideHelperEdges = flag;
		}

		public override bool RF(FZE graph)
		{
			return true;
		}

		/// <summary>
		/// The first node seen with a given key becomes the anchor. Each later node with that key
		/// gets an edge to the anchor when kse.WE(kse2) returns null. The new edges are flagged in
		/// xc and kept in vc so they can be removed once zw has run.
		/// </summary>
		public override void PF(FZE graph)
		{
			XBE xc = graph.BC();
			UBE vc = new UBE();
			OBE ybe = graph.RE(OIE.DC);
			if (ybe != null)
			{
				VAC dictionary = new VAC();
				REE ree = graph.IS();
				while (ree.O)
				{
					KSE kse = ree.RE;
					object obj = ybe.Q(kse);
					if (obj != null)
					{
						if (!dictionary.Q(obj))
						{
							dictionary.D(obj, kse);
						}
						else
						{
							KSE kse2 = (KSE) dictionary.M(obj);
							if (kse.WE(kse2) == null)
							{
								ABE abe = graph.ZE(kse, kse2);
								xc.U(abe, true);
								vc.M(abe);
							}
						}
					}
					ree.G();
				}
			}

			// zw's layouter is wrapped in FNS only for this run and restored afterwards, so later
			// runs of zw see the original layouter again.
			YCE yc = AV;
			zw.AV = new FNS(this, xc, yc);
			zw.PF(graph);
			YBE cycbe = vc.DS();
			while (cycbe.O)
			{
				ABE cabe = cycbe.PE;
				graph.ME(cabe);
				cycbe.G();
			}
			// graph.SC gets xc only after the helper edges have been passed to graph.ME.
			graph.SC(xc);
			zw.AV = yc;
		}

		#region Nested type: FNS

		private sealed class FNS : JG
		{
			private readonly XBE helperEdges;
			private readonly YCE coreLayouter;
			private readonly VNS owner;

			public FNS(VNS vns, XBE xbec0, YCE ycec0)
			{
				owner = vns;
				helperEdges = xbec0;
				coreLayouter = ycec0;
			}

			public override bool RF(FZE graph)
			{
				return true;
			}

			/// <summary>
			/// With hideHelperEdges set, the helper edges go to graph.YE before the core layouter
			/// runs and are handed back through graph.OE afterwards, so the core layout runs
			/// without them. Edges are checked against helperEdges, so edges that were in the graph
			/// before stay untouched.
			/// </summary>
			public override void PF(FZE graph)
			{
				UBE vc = new UBE();
				if (owner.hideHelperEdges)
				{
					YBE cycbe = graph.ZS();
					while (cycbe.O)
					{
						ABE cabe = cycbe.PE;
						if (helperEdges.M(cabe))
						{
							vc.M(cabe);
							graph.YE(cabe);
						}
						cycbe.G();
					}
				}
				coreLayouter.PF(graph);
				if (owner.hideHelperEdges)
				{
					YBE cycbe2 = vc.DS();
					while (cycbe2.O)
					{
						ABE cabe2 = cycbe2.PE;
						graph.OE(cabe2);
						cycbe2.G();
					}
				}
			}
		}

		#endregion
	}
}
