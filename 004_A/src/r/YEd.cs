/*
 * Routes the edges collected at construction around nodes by assigning each edge end to a side
 * numbered 0 to 3 and to lanes kept in a per-node BY.AY record. A record is built lazily by a(tK)
 * and cached in A. q(tK) touches the lanes each edge will use, and xM later reads lane offsets to
 * compute port and bend points and appends them to each edge's path. The qVY comparer reuses the
 * same side and turn logic to order edges. xE drops the graph, map and router.
 */
using System.Collections;
using y.algo;
using y.base1;
using y.geom;
using y.layout;
using y.layout.organic;
using y.util;
namespace r
{
	internal sealed partial class YEd
	{
		private tx v;
		private to A;
		private BY C;
		private double bvz;
		private IComparer bwa;
		private double bwc;
		/// <summary>
		/// Unit direction per side index, with x parts in bwb and y parts in T: side 0 is (0, -1),
		/// 1 is (1, 0), 2 is (0, 1) and 3 is (-1, 0).
		/// </summary>
		private static readonly double[] bwb = new double[] { 0.0, 1.0, 0.0, -1.0 };
		private static readonly double[] T = new double[] { -1.0, 0.0, 1.0, 0.0 };
		public YEd(tx graph, BY router)
		{
			this.bvz = 20.0;
			this.bwa = new YEd.qVY(this);
			this.C = router;
			this.v = graph;
			this.S = new td();
			this.A = new EL();
			// Only edges whose R flag is set enter S, and w and xo iterate over S alone.
			tY edges = graph.xP();
			while (edges.I)
			{
				if (edges.C.R)
				{
					this.S.e(edges.C);
				}
				edges.X();
			}
		}
		public void b(double value)
		{
			this.bvz = value;
		}
		public bool f()
		{
			return this.S.y > 0;
		}
		public void w()
		{
			Ys cell = this.S.v;
			while (cell != null)
			{
				this.v.QR((Yz)cell.Y);
				cell = cell.M();
			}
		}
		public void xo()
		{
			Ys cell = this.S.v;
			while (cell != null)
			{
				this.v.QI((Yz)cell.Y);
				this.v.QM(cell.Y).kW();
				cell = cell.M();
			}
		}
		public void xE()
		{
			this.v = null;
			this.S = null;
			this.A = null;
			this.C = null;
		}
		public BY.AY a(tK node)
		{
			// Returns the cached record, or builds one from v.QS(node) on first use, so repeated
			// calls share one record.
			BY.AY info = (BY.AY)this.A.kP(node);
			if (info == null)
			{
				info = new BY.AY(this.v.QS(node));
				this.A.A(node, info);
			}
			return info;
		}
		public bool b(tK node)
		{
			return this.A.Qb(node);
		}
		public void q(tK node)
		{
			BY.AY info = this.a(node);
			Ys cell = info.i.v;
			while (cell != null)
			{
				Yz edge = (Yz)cell.Y;
				Nj sourceConstraint = this.a(edge);
				Nj targetConstraint = this.b(edge);
				// Sides come from the edge's constraints through BY.t, which receives 2 for the
				// source end and 0 for the target end.
				int sourceSide = BY.t((sbyte)sourceConstraint.I, 2);
				int targetSide = BY.t((sbyte)targetConstraint.I, 0);
				// Turn is the step count from source side to target side modulo 4, because + and -
				// bind tighter than &. Source 1 and target 2 give (4 + 2 - 1) & 3 = 1; source 2
				// and target 0 give 2.
				int turn = 4 + targetSide - sourceSide & 3;
				// For each turn, this picks the source and target lanes that xM reads in the same
				// case. Case 2 also calls LS on the side after the source side.
				switch (turn)
				{
				case 3:
					info.j(sourceSide).l();
					info.t(targetSide).l();
					break;
				case 2:
					info.t(sourceSide).l();
					info.LS(sourceSide + 1 & 3);
					info.j(targetSide).l();
					break;
				case 1:
					info.t(sourceSide).l();
					info.j(targetSide).l();
					break;
				case 0:
					info.l(sourceSide).l();
					break;
				}
				cell = cell.M();
			}
		}
		public void xM()
		{
			tE nodes = this.v.xh();
			while (nodes.I)
			{
				tK node = nodes.J;
				if (this.b(node))
				{
					BY.AY info = this.a(node);
					// LS and s run on the record before any lane offset is read for its edges.
					info.LS(this.v.QS(node));
					info.s();
					YR points = new YR();
					Ys cell = info.i.v;
					while (cell != null)
					{
						Yz edge = (Yz)cell.Y;
						points.Clear();
						Nj sourceConstraint = this.a(edge);
						Nj targetConstraint = this.b(edge);
						int sourceSide = BY.t((sbyte)sourceConstraint.I, 2);
						int targetSide = BY.t((sbyte)targetConstraint.I, 0);
						YN sourcePoint = null;
						YN targetPoint = null;
						YN sourceBend = null;
						YN targetBend = null;
						int turn = 4 + targetSide - sourceSide & 3;
						// When sourceConstraint.f is set, the graph's current point is kept, and
						// only the coordinate across the side snaps to the lane: even sides take y
						// from lane I, odd sides take x from lane n. Otherwise the lane for the
						// turn supplies the point, which is written back with v.J.
						if (sourceConstraint.f)
						{
							sourcePoint = this.v.Cu(edge);
							if ((sourceSide & 1) != 1)
							{
								sourcePoint = new YN(sourcePoint.be, info.l(sourceSide).I);
							}
							else
							{
								sourcePoint = new YN(info.l(sourceSide).n, sourcePoint.T);
							}
						}
						else
						{
							switch (turn)
							{
							case 0:
							{
								BY.Af lane = info.l(sourceSide);
								sourcePoint = lane.Y(lane.m(), 0.0);
								break;
							}
							case 1:
							case 2:
							{
								BY.Af lane = info.t(sourceSide);
								sourcePoint = lane.Y(lane.m(), 0.0);
								break;
							}
							case 3:
							{
								BY.Af lane = info.j(sourceSide);
								sourcePoint = lane.Y(lane.m(), 0.0);
								break;
							}
							}
							this.v.J(edge, sourcePoint);
						}
						if (targetConstraint.f)
						{
							targetPoint = this.v.CO(edge);
							if ((targetSide & 1) != 1)
							{
								targetPoint = new YN(targetPoint.be, info.l(targetSide).I);
							}
							else
							{
								targetPoint = new YN(info.l(targetSide).n, targetPoint.T);
							}
						}
						else
						{
							// Target lanes mirror the source choice: turns 1 and 2 use j and turn
							// 3 uses t, the reverse of the source end.
							switch (turn)
							{
							case 0:
							{
								BY.Af lane = info.l(targetSide);
								targetPoint = lane.Y(lane.m(), 0.0);
								break;
							}
							case 1:
							case 2:
							{
								BY.Af lane = info.j(targetSide);
								targetPoint = lane.Y(lane.m(), 0.0);
								break;
							}
							case 3:
							{
								BY.Af lane = info.t(targetSide);
								targetPoint = lane.Y(lane.m(), 0.0);
								break;
							}
							}
							this.v.i(edge, targetPoint);
						}
						// Each end gets a bend at its lane offset along its side's direction
						// vector. For example, source point (10, 0) on side 0 with offset 5 gives
						// bend (10, -5).
						switch (turn)
						{
						case 1:
						{
							BY.Af lane = info.t(sourceSide);
							double offset = lane.l();
							sourceBend = new YN(sourcePoint.be + YEd.bwb[sourceSide] * offset, sourcePoint.T + YEd.T[sourceSide] * offset);
							lane = info.j(targetSide);
							offset = lane.l();
							targetBend = new YN(targetPoint.be + YEd.bwb[targetSide] * offset, targetPoint.T + YEd.T[targetSide] * offset);
							// Adjacent sides need one corner. From an odd source side the corner
							// keeps the source bend's x and the target bend's y; from an even side
							// the roles swap.
							if ((sourceSide & 1) != 0)
							{
								points.Add(new YN(sourceBend.be, targetBend.T));
							}
							else
							{
								points.Add(new YN(targetBend.be, sourceBend.T));
							}
							break;
						}
						case 2:
						{
							// Opposite sides detour past the side after the source, so source 0
							// and target 2 pass side 1. The middle lane at that side's LS offset
							// fixes a shared x (odd middle side) or y, giving two inner points.
							int middleSide = sourceSide + 1 & 3;
							BY.Af lane = info.t(sourceSide);
							double offset = lane.l();
							sourceBend = new YN(sourcePoint.be + YEd.bwb[sourceSide] * offset, sourcePoint.T + YEd.T[sourceSide] * offset);
							lane = info.j(targetSide);
							offset = lane.l();
							targetBend = new YN(targetPoint.be + YEd.bwb[targetSide] * offset, targetPoint.T + YEd.T[targetSide] * offset);
							BY.Af middleLane = info.j(middleSide);
							double middleOffset = info.LS(middleSide);
							if ((middleSide & 1) != 0)
							{
								double middleX = middleLane.z(0.0, middleOffset);
								points.Add(new YN(middleX, sourceBend.T));
								points.Add(new YN(middleX, targetBend.T));
							}
							else
							{
								double middleY = middleLane.U(0.0, middleOffset);
								points.Add(new YN(sourceBend.be, middleY));
								points.Add(new YN(targetBend.be, middleY));
							}
							break;
						}
						case 3:
						{
							BY.Af lane = info.j(sourceSide);
							double offset = lane.l();
							sourceBend = new YN(sourcePoint.be + YEd.bwb[sourceSide] * offset, sourcePoint.T + YEd.T[sourceSide] * offset);
							lane = info.t(targetSide);
							offset = lane.l();
							targetBend = new YN(targetPoint.be + YEd.bwb[targetSide] * offset, targetPoint.T + YEd.T[targetSide] * offset);
							if ((sourceSide & 1) != 0)
							{
								points.Add(new YN(sourceBend.be, targetBend.T));
							}
							else
							{
								points.Add(new YN(targetBend.be, sourceBend.T));
							}
							break;
						}
						// Same side: one lane offset, also handed to lane.g, serves both ends, so
						// both bends stand equally far from the side.
						case 0:
						{
							BY.Af lane = info.l(sourceSide);
							double offset = lane.l();
							lane.g(offset);
							sourceBend = new YN(sourcePoint.be + YEd.bwb[sourceSide] * offset, sourcePoint.T + YEd.T[sourceSide] * offset);
							targetBend = new YN(targetPoint.be + YEd.bwb[targetSide] * offset, targetPoint.T + YEd.T[targetSide] * offset);
							break;
						}
						}
						// sourceBend goes to u and targetBend to q. The list is then copied point
						// by point, in order, into the edge's path via b.
						points.u(sourceBend);
						points.q(targetBend);
						Nd path = this.v.QM(edge);
						Ys pointCell = points.v;
						while (pointCell != null)
						{
							YN point = (YN)pointCell.Y;
							path.b(point.be, point.T);
							pointCell = pointCell.M();
						}
						cell = cell.M();
					}
				}
				nodes.X();
			}
		}
		internal Nj a(Yz edge)
		{
			// A Ks.b entry that is present with A unset wins. Otherwise a side is derived from the
			// edge's Ks.P entry, and North is used when that entry is missing or has A set. If
			// none of R, O, m or j holds, the first lookup result is returned as is, possibly
			// null.
			Yo constraints = this.v.QA(Ks.b);
			Nj constraint = null;
			if (constraints != null)
			{
				constraint = (Nj)constraints.g(edge);
			}
			if (constraint != null && !constraint.A)
			{
				return constraint;
			}
			Yo otherConstraints = this.v.QA(Ks.P);
			if (otherConstraints == null)
			{
				return Nj.t(Na.North);
			}
			Nj other = (Nj)otherConstraints.g(edge);
			if (other == null || other.A)
			{
				return Nj.t(Na.North);
			}
			if (other.R)
			{
				return Nj.t(Na.West);
			}
			if (other.O)
			{
				return Nj.t(Na.North);
			}
			if (other.m)
			{
				return Nj.t(Na.East);
			}
			if (other.j)
			{
				return Nj.t(Na.South);
			}
			return constraint;
		}
		internal Nj b(Yz edge)
		{
			// Mirror of a(Yz) with the two maps swapped, but a missing or A-flagged entry yields
			// West instead of North.
			Yo constraints = this.v.QA(Ks.P);
			Nj constraint = null;
			if (constraints != null)
			{
				constraint = (Nj)constraints.g(edge);
			}
			if (constraint != null && !constraint.A)
			{
				return constraint;
			}
			Yo otherConstraints = this.v.QA(Ks.b);
			if (otherConstraints == null)
			{
				return Nj.t(Na.West);
			}
			Nj other = (Nj)otherConstraints.g(edge);
			if (other == null || other.A)
			{
				return Nj.t(Na.West);
			}
			if (other.R)
			{
				return Nj.t(Na.West);
			}
			if (other.O)
			{
				return Nj.t(Na.North);
			}
			if (other.m)
			{
				return Nj.t(Na.East);
			}
			if (other.j)
			{
				return Nj.t(Na.South);
			}
			return constraint;
		}
		public void a(double value)
		{
			this.bwc = value;
		}
		internal sealed class qVY : IComparer
		{
			/// <summary>
			/// Rank per turn, built in the constructor as {0, 0, 1, 0}: only turn 2 gets rank 1,
			/// which separates opposite-side edges from all others.
			/// </summary>
			internal int[] D;
			private readonly YEd owner;
			public int Compare(object first, object second)
			{
				Nj firstSource = this.owner.a((Yz)first);
				Nj secondSource = this.owner.a((Yz)second);
				Nj firstTarget = this.owner.b((Yz)first);
				Nj secondTarget = this.owner.b((Yz)second);
				int firstSourceSide = BY.t((sbyte)firstSource.I, 2);
				int secondSourceSide = BY.t((sbyte)secondSource.I, 2);
				int firstTargetSide = BY.t((sbyte)firstTarget.I, 0);
				int secondTargetSide = BY.t((sbyte)secondTarget.I, 0);
				int firstTurn = 4 + firstTargetSide - firstSourceSide & 3;
				int secondTurn = 4 + secondTargetSide - secondSourceSide & 3;
				// Two turn-2 edges are decided by YwM.C of their side pairs, with the second
				// edge's value passed first. Otherwise ranks decide, then source sides.
				if (firstTurn == 2 && secondTurn == 2)
				{
					return YM.v(YwM.C(secondSourceSide, secondTargetSide, 222, 135), YwM.C(firstSourceSide, firstTargetSide, 132, 221));
				}
				firstTurn = this.D[firstTurn];
				secondTurn = this.D[secondTurn];
				if (firstTurn != secondTurn)
				{
					return YM.v(firstTurn, secondTurn);
				}
				return YM.v(firstSourceSide, secondSourceSide);
			}
			public qVY(YEd owner)
			{
				this.owner = owner;
				int[] ranks = new int[4];
				ranks[2] = 1;
				this.D = ranks;
			}
		}
	}
}
