/*
 * Temporarily grows nodes by per-side insets rounded up to grid steps, then restores their size
 * and shifts edge ports to match. S creates a DWS for a node, stores it and resizes the node at
 * once. P first records every edge's end sides and port points, then lets each stored DWS restore
 * its node, and finally releases all maps. After P has run, S returns null and P does nothing.
 */
using FZE = y.S.FZE;
using YBE = y.S.YBE;
using IEE = y.S.IEE;
using KSE = y.S.KSE;
using MBE = y.S.MBE;
using SGS = y.N.SGS;
using RY = y.DD.RY;
using ABE = y.S.ABE;
using XBE = y.S.XBE;
using REE = y.S.REE;

namespace A
{
	internal class JWS
	{
		private y.S.FZE graph;
		private int gridSize;
		/// <summary>
		/// Node-to-DWS map, registered on the graph under bgs; it becomes null in ReleaseMaps, and
		/// S and P test for that.
		/// </summary>
		private y.S.IEE enlargements;
		/// <summary>
		/// These per-edge maps are all filled by P before any node is restored, so DWS.R reads
		/// sides and ports taken from the enlarged layout.
		/// </summary>
		private y.S.XBE sourceSides;
		private y.S.XBE targetSides;
		private y.S.XBE sourcePorts;
		private y.S.XBE targetPorts;

		public JWS(FZE graph, int gridSize)
		{
			this.graph = graph;
			this.gridSize = gridSize;
			sourceSides = graph.BC();
			targetSides = graph.BC();
			sourcePorts = graph.BC();
			targetPorts = graph.BC();
			enlargements = graph.XS();
			graph.LC(bgs, enlargements);
		}

		public static readonly string bgs = "MIN_DIST_DP_KEY";

		public virtual JWS.DWS S(KSE node, double top, double bottom, double left, double right)
		{
			if (enlargements == null)
			{
				return null;
			}
			// The DWS reads the node's current size in its constructor, so it must be built before
			// TN sets the enlarged size; a second S for the same node would record the already
			// enlarged size.
			JWS.DWS enlargement = new JWS.DWS(this, node, top, bottom, left, right);
			enlargements.H(node, (object)enlargement);
			graph.TN(node, enlargement.F());
			return enlargement;
		}

		private void ReleaseMaps()
		{
			graph.SC(sourceSides);
			graph.SC(targetSides);
			graph.SC(sourcePorts);
			graph.SC(targetPorts);
			graph.TC(bgs);
			graph.EC(enlargements);
			enlargements = null;
		}

		private SGS GetSide(ABE edge, bool atSource)
		{
			MBE path = graph.IN(edge);
			if (!atSource)
			{
				path.WE();
			}
			// The end is classified by the step from the first to the second path point, reversed
			// for the target end. Equal T gives bdc when R grows and bda otherwise, also for two
			// equal points; otherwise bdb when T grows and bdd when it falls. For example, (5,0)
			// then (5,10) gives bdc.
			RY first = (RY)path.BE();
			RY second = (RY)path.BE();
			if (first.T == second.T)
			{
				if (first.R < second.R)
				{
					return SGS.bdc;
				}
				return SGS.bda;
			}
			if (first.T < second.T)
			{
				return SGS.bdb;
			}
			return SGS.bdd;
		}

		public virtual void P()
		{
			if (enlargements == null)
			{
				return;
			}
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				sourceSides.H(edge, GetSide(edge, true));
				targetSides.H(edge, GetSide(edge, false));
				sourcePorts.H(edge, graph.YN(edge));
				targetPorts.H(edge, graph.ON(edge));
				edges.G();
			}
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				JWS.DWS enlargement = (JWS.DWS)enlargements.Q(node);
				if (enlargement == null)
				{
					nodes.G();
					continue;
				}
				enlargement.R();
				nodes.G();
			}
			// The per-edge maps and the registered key are released after the last node, so a
			// second call of P does nothing.
			ReleaseMaps();
		}

		/// <summary>
		/// Holds one node's insets, each a whole number of grid steps, plus the size the node had
		/// before it was enlarged.
		/// </summary>
		public class DWS
		{
			private const sbyte TopIndex = 0;
			private const sbyte BottomIndex = 1;
			private const sbyte LeftIndex = 2;
			private const sbyte RightIndex = 3;

			private KSE node;
			private int[] insets;
			private LY originalSize;
			private readonly JWS owner;

			public DWS(JWS owner, KSE node, double top, double bottom, double left, double right)
			{
				this.owner = owner;
				this.node = node;
				insets = new int[4];
				// Each side is rounded up to a whole number, and negative amounts become 0.
				int topInset = System.Math.Max(0, MAC.S(System.Math.Ceiling(top)));
				int bottomInset = System.Math.Max(0, MAC.S(System.Math.Ceiling(bottom)));
				int leftInset = System.Math.Max(0, MAC.S(System.Math.Ceiling(left)));
				int rightInset = System.Math.Max(0, MAC.S(System.Math.Ceiling(right)));
				int topPadding;
				// Padding lifts an inset to the next multiple of gridSize; a gridSize of 0 would
				// throw DivideByZeroException here.
				if ((topInset % owner.gridSize) == 0)
				{
					topPadding = 0;
				}
				else
				{
					topPadding = owner.gridSize - topInset % owner.gridSize;
				}
				int bottomPadding;
				if ((bottomInset % owner.gridSize) == 0)
				{
					bottomPadding = 0;
				}
				else
				{
					bottomPadding = owner.gridSize - bottomInset % owner.gridSize;
				}
				// If top plus bottom is an odd number of grid steps, one more step goes to the
				// side with less padding (top on a tie), so half the added height is a whole step.
				// With gridSize 10, top 3 and bottom 12, the paddings are 7 and 8, giving 10 + 20,
				// which is 3 steps; top padding becomes 17, so both insets are 20.
				if (((topInset + topPadding + bottomInset + bottomPadding) / owner.gridSize % 2) == 1)
				{
					if (topPadding <= bottomPadding)
					{
						topPadding += owner.gridSize;
					}
					else
					{
						bottomPadding += owner.gridSize;
					}
				}
				int leftPadding;
				if ((leftInset % owner.gridSize) == 0)
				{
					leftPadding = 0;
				}
				else
				{
					leftPadding = owner.gridSize - leftInset % owner.gridSize;
				}
				int rightPadding;
				if ((rightInset % owner.gridSize) == 0)
				{
					rightPadding = 0;
				}
				else
				{
					rightPadding = owner.gridSize - rightInset % owner.gridSize;
				}
				// Same even-step rule for left and right.
				if (((leftInset + leftPadding + rightInset + rightPadding) / owner.gridSize % 2) == 1)
				{
					if (leftPadding <= rightPadding)
					{
						leftPadding += owner.gridSize;
					}
					else
					{
						rightPadding += owner.gridSize;
					}
				}
				insets[0] = topInset + topPadding;
				insets[1] = bottomInset + bottomPadding;
				insets[2] = leftInset + leftPadding;
				insets[3] = rightInset + rightPadding;
				originalSize = owner.graph.NN(node);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual int S()
			{
				return insets[0];
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual int V()
			{
				return insets[1];
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual int L()
			{
				return insets[2];
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual int P()
			{
				return insets[3];
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual LY F()
			{
				// Height gets the top and bottom insets and width the left and right ones, read
				// from the node's own graph: a 30 by 20 node with insets 10, 10, 0, 20 becomes 50
				// by 40.
				FZE nodeGraph = (FZE)node.H;
				double width = nodeGraph.SN(node);
				double height = nodeGraph.CN(node);
				for (int i = 0; i < insets.Length; i++)
				{
					if (i == 0)
					{
						height += insets[i];
					}
					else
					{
						if (i == 1)
						{
							height += insets[i];
						}
						else
						{
							width += insets[i];
						}
					}
				}
				return new LY(width, height);
			}

			public virtual void R()
			{
				if (K())
				{
					// The point from EN is moved by the left and top insets before the original
					// size is set back.
					RY enlargedCenter = owner.graph.EN(node);
					RY center = new RY(enlargedCenter.T + L(), enlargedCenter.R + S());
					owner.graph.TN(node, originalSize);
					owner.graph.RN(node, center);
					YBE outEdges = node.JE();
					while (outEdges.O)
					{
						ABE edge = outEdges.PE;
						RY port = (RY)owner.sourcePorts.Q(edge);
						SGS side = (SGS)owner.sourceSides.Q(edge);
						// Each port is moved back by the inset on its recorded side: bda by plus
						// top, bdd by plus left, bdc by minus bottom, bdb by minus right; any
						// other side leaves the port unchanged.
						if (side.P(SGS.bda))
						{
							owner.graph.GN(edge, new RY(port.T, port.R + S()));
						}
						else
						{
							if (side.P(SGS.bdd))
							{
								owner.graph.GN(edge, new RY(port.T + L(), port.R));
							}
							else
							{
								if (side.P(SGS.bdc))
								{
									owner.graph.GN(edge, new RY(port.T, port.R - V()));
								}
								else if (side.P(SGS.bdb))
								{
									owner.graph.GN(edge, new RY(port.T - P(), port.R));
								}
							}
						}
						outEdges.G();
					}
					YBE inEdges = node.DE();
					while (inEdges.O)
					{
						ABE edge = inEdges.PE;
						RY port = (RY)owner.targetPorts.Q(edge);
						SGS side = (SGS)owner.targetSides.Q(edge);
						if (side.P(SGS.bda))
						{
							owner.graph.WN(edge, new RY(port.T, port.R + S()));
						}
						else
						{
							if (side.P(SGS.bdd))
							{
								owner.graph.WN(edge, new RY(port.T + L(), port.R));
							}
							else
							{
								if (side.P(SGS.bdc))
								{
									owner.graph.WN(edge, new RY(port.T, port.R - V()));
								}
								else if (side.P(SGS.bdb))
								{
									owner.graph.WN(edge, new RY(port.T - P(), port.R));
								}
							}
						}
						inEdges.G();
					}
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual LY T()
			{
				return originalSize;
			}

			public virtual bool K()
			{
				for (int i = 0; i < insets.Length; i++)
				{
					if (insets[i] > 0)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
