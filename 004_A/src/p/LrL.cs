/*
 * Gives selected nodes extra margins rounded to the grid and, when mI runs, shifts each such node
 * and its edge end points by those margins. u builds a TsQ for a node and stores it in marginMap,
 * which the constructor registers on the graph under the key p so Lrg can read it. mI first
 * records the side and point of every edge end, then has each stored TsQ move its node, then
 * releases all maps. After mI, marginMap is null, so u returns null and a second mI does nothing.
 */
using zaldaNia.Algorithms.Util;
using zaldaNia.Algorithms;

namespace p
{
	internal sealed partial class LrL
	{
		private aq graph;
		private int gridSpacing;
		private ny marginMap;
		private nT sourceSides;
		private nT targetSides;
		private nT sourcePoints;
		private nT targetPoints;

		/// <summary>
		/// Key under which the constructor registers marginMap on the graph; Lrg looks the map up
		/// with this same key, and Cleanup removes it.
		/// </summary>
		public static readonly string p = "MIN_DIST_DP_KEY";

		public LrL(aq layoutGraph, int spacing)
		{
			graph = layoutGraph;
			gridSpacing = spacing;
			sourceSides = layoutGraph.gx();
			targetSides = layoutGraph.gx();
			sourcePoints = layoutGraph.gx();
			targetPoints = layoutGraph.gx();
			marginMap = layoutGraph.gn();
			layoutGraph.X(p, marginMap);
		}

		/// <summary>
		/// Returns null once Cleanup has run. The TsQ constructor reads graph.aa for the node
		/// before margins.g() is passed to graph.l here, so F can later hand that earlier value
		/// back through graph.l.
		/// </summary>
		public LrL.TsQ u(nD node, double firstMargin, double secondMargin, double thirdMargin, double fourthMargin)
		{
			if (marginMap == null)
			{
				return null;
			}
			LrL.TsQ margins = new LrL.TsQ(this, node, firstMargin, secondMargin, thirdMargin, fourthMargin);
			marginMap.n(node, margins);
			graph.l(node, margins.g());
			return margins;
		}

		private void Cleanup()
		{
			graph.RY(sourceSides);
			graph.RY(targetSides);
			graph.RY(sourcePoints);
			graph.RY(targetPoints);
			graph.RI(p);
			graph.RS(marginMap);
			marginMap = null;
		}

		/// <summary>
		/// Reads two points from the edge's point list and compares them. Equal u picks t when the
		/// first E is smaller, else cde; unequal u picks l when the first u is smaller, else O.
		/// Example: (5,10) then (5,20) gives t; (8,3) then (2,3) gives O.
		/// </summary>
		private LDT GetSide(LZ edge, bool atSource)
		{
			Lr points = graph.ak(edge);
			if (!atSource)
			{
				// Applied only for the target end, before the two points are read.
				points.l();
			}
			Ly first = (Ly)points.c();
			Ly second = (Ly)points.c();
			if (first.u == second.u)
			{
				if (first.E < second.E)
				{
					return LDT.t;
				}
				return LDT.cde;
			}
			if (first.u < second.u)
			{
				return LDT.l;
			}
			return LDT.O;
		}

		/// <summary>
		/// Sides and points of every edge are captured before any node moves, because F shifts
		/// these captured points rather than the edge's current ones.
		/// </summary>
		public void mI()
		{
			if (marginMap != null)
			{
				nL edges = graph.gD();
				while (edges.u)
				{
					LZ edge = edges.X;
					sourceSides.n(edge, GetSide(edge, true));
					targetSides.n(edge, GetSide(edge, false));
					sourcePoints.n(edge, graph.aX(edge));
					targetPoints.n(edge, graph.ac(edge));
					edges.s();
				}
				ng nodes = graph.gp();
				while (((LU)nodes).u)
				{
					nD node = nodes.u;
					// Nodes never passed to u have no entry and are skipped.
					LrL.TsQ margins = (LrL.TsQ)marginMap.n(node);
					if (margins != null)
					{
						margins.F();
					}
					nodes.s();
				}
				Cleanup();
			}
		}

		public sealed partial class TsQ
		{
			private nD node;
			private int[] values;
			private LW layout;
			private readonly LrL owner;

			/// <summary>
			/// gridSpacing must be nonzero, since every padding step below takes a remainder by it.
			/// </summary>
			public TsQ(LrL parent, nD target, double firstMargin, double secondMargin, double thirdMargin, double fourthMargin)
			{
				owner = parent;
				node = target;
				values = new int[4];
				int first = rD.D(0, nS.Ep(vE.oU.K(firstMargin, '̼', 890)), 461, 454);
				int second = rD.D(0, nS.Ep(vE.oU.K(secondMargin, '̋', 845)), 312, 307);
				int third = rD.D(0, nS.Ep(vE.oU.K(thirdMargin, 'ĭ', 363)), 667, 656);
				int fourth = rD.D(0, nS.Ep(vE.oU.K(fourthMargin, 'Ǒ', 407)), 457, 450);
				// Each margin is padded up to the next multiple of gridSpacing. Example with
				// gridSpacing 10: 13 gets pad 7 and 20 gets pad 0.
				int firstPad;
				if (first % owner.gridSpacing != 0)
				{
					firstPad = owner.gridSpacing - first % owner.gridSpacing;
				}
				else
				{
					firstPad = 0;
				}
				int secondPad;
				if (second % owner.gridSpacing != 0)
				{
					secondPad = owner.gridSpacing - second % owner.gridSpacing;
				}
				else
				{
					secondPad = 0;
				}
				// Opposite margins must add up to an even number of grid cells. When they don't,
				// one more cell goes to the side with the smaller pad. Example with spacing 10,
				// first 13 and second 5: pads are 7 and 5, (20 + 10) / 10 = 3 is odd, so secondPad
				// becomes 15 and both values end at 20.
				if ((first + firstPad + second + secondPad) / owner.gridSpacing % 2 == 1)
				{
					if (firstPad <= secondPad)
					{
						firstPad += owner.gridSpacing;
					}
					else
					{
						secondPad += owner.gridSpacing;
					}
				}
				int thirdPad;
				if (third % owner.gridSpacing != 0)
				{
					thirdPad = owner.gridSpacing - third % owner.gridSpacing;
				}
				else
				{
					thirdPad = 0;
				}
				int fourthPad;
				if (fourth % owner.gridSpacing != 0)
				{
					fourthPad = owner.gridSpacing - fourth % owner.gridSpacing;
				}
				else
				{
					fourthPad = 0;
				}
				// The same padding and parity rule is applied to the third and fourth margins.
				if ((third + thirdPad + fourth + fourthPad) / owner.gridSpacing % 2 == 1)
				{
					if (thirdPad <= fourthPad)
					{
						thirdPad += owner.gridSpacing;
					}
					else
					{
						fourthPad += owner.gridSpacing;
					}
				}
				values[0] = first + firstPad;
				values[1] = second + secondPad;
				values[2] = third + thirdPad;
				values[3] = fourth + fourthPad;
				// This is captured before u gives margins.g() to graph.l, so F can restore it.
				layout = owner.graph.aa(target);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public int a()
			{
				return values[0];
			}

			[System.Runtime.CompilerServices.SpecialName]
			public int h()
			{
				return values[1];
			}

			[System.Runtime.CompilerServices.SpecialName]
			public int c()
			{
				return values[2];
			}

			[System.Runtime.CompilerServices.SpecialName]
			public int b()
			{
				return values[3];
			}

			/// <summary>
			/// Does nothing when all values are zero. Otherwise it moves the node by c() along u
			/// and by a() along E, and restores the captured layout. It then shifts each outgoing
			/// edge's recorded source point and each incoming edge's recorded target point by the
			/// side found by GetSide: cde adds a() to E, t subtracts h(), O adds c() to u, and l
			/// subtracts b().
			/// </summary>
			public void F()
			{
				if (!this.p())
				{
					return;
				}
				Ly location = owner.graph.U(node);
				Ly shifted = new Ly(location.u + this.c(), location.E + this.a());
				owner.graph.l(node, layout);
				owner.graph.t(node, shifted);
				nL outEdges = node.ss();
				while (outEdges.u)
				{
					LZ edge = outEdges.X;
					Ly point = (Ly)owner.sourcePoints.n(edge);
					LDT side = (LDT)owner.sourceSides.n(edge);
					if (side.qB(LDT.cde))
					{
						owner.graph.o(edge, new Ly(point.u, point.E + this.a()));
					}
					else
					{
						if (side.qB(LDT.t))
						{
							owner.graph.o(edge, new Ly(point.u, point.E - this.h()));
						}
						else
						{
							if (side.qB(LDT.O))
							{
								owner.graph.o(edge, new Ly(point.u + this.c(), point.E));
							}
							else
							{
								if (side.qB(LDT.l))
								{
									owner.graph.o(edge, new Ly(point.u - this.b(), point.E));
								}
							}
						}
					}
					outEdges.s();
				}
				nL inEdges = node.sX();
				while (inEdges.u)
				{
					LZ edge = inEdges.X;
					Ly point = (Ly)owner.targetPoints.n(edge);
					LDT side = (LDT)owner.targetSides.n(edge);
					if (side.qB(LDT.cde))
					{
						owner.graph.I(edge, new Ly(point.u, point.E + this.a()));
					}
					else
					{
						if (side.qB(LDT.t))
						{
							owner.graph.I(edge, new Ly(point.u, point.E - this.h()));
						}
						else
						{
							if (side.qB(LDT.O))
							{
								owner.graph.I(edge, new Ly(point.u + this.c(), point.E));
							}
							else
							{
								if (side.qB(LDT.l))
								{
									owner.graph.I(edge, new Ly(point.u - this.b(), point.E));
								}
							}
						}
					}
					inEdges.s();
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public LW d()
			{
				return layout;
			}

			/// <summary>
			/// True when at least one of the four margins is positive.
			/// </summary>
			public bool p()
			{
				for (int k = 0; k < values.Length; k++)
				{
					if (values[k] > 0)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
