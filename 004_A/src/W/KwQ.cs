/*
 * Runs a flow computation on graph C and turns its result into labels and values on the edges of
 * F. Xk installs either the cost map given to a(sp) or a temporary one before the run. p solves
 * between the first two terminals and writes a flow label and a value for every edge. Then, at
 * nodes where F.ii holds, it moves the labels of filtered edges that carry paired flow onto the
 * adjacent edge, and releases the per-run edge maps.
 */
using System;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal partial class KwQ : KKM
	{
		protected si t;

		protected Kg cga;

		protected bool w;

		private sp pairedEdges;

		private si nodeEdges;

		private sp costMap;

		private sp edgeFilter;

		public KwQ()
		{
			// Costs are unit by default: every item counts 1 until a(Kg) replaces the strategy.
			cga = new UnitProvider();
		}

		public virtual void a(sp map)
		{
			costMap = map;
		}

		public virtual void b(sp map)
		{
			edgeFilter = map;
		}

		public virtual void a(Kg strategy)
		{
			cga = strategy;
		}

		public virtual void a(si map)
		{
			t = map;
		}

		public virtual void a(bool value)
		{
			w = value;
		}

		/// <summary>
		/// The bend strings go to the map set by a(sp); without one they go to a temporary map that
		/// is handed to F and released after setup.
		/// </summary>
		public override void Xk()
		{
			c(false);
			nodeEdges = C.Jh();
			if (costMap != null)
			{
				c(costMap);
			}
			else
			{
				sp defaultCosts = C.Jq();
				c(defaultCosts);
				F.J(defaultCosts, C.A().D, KwM.n);
				C.Of(defaultCosts);
			}
			C.OJ(nodeEdges);
		}

		protected override double p(Graph graph, int amount, sp costs, sH[] terminals, su groups, su pairs, sp labels, si layouts)
		{
			Ko watch = new Ko();
			sp flows = graph.Jq();
			double result = -1.0;
			// terminals[0] and terminals[1] are the two ends of the flow; amount, groups and pairs
			// pass through unchanged, and the returned value is what p returns.
			result = btv.H(graph, terminals[0], terminals[1], costs, flows, amount, groups, pairs, s, B);
			watch.u();
			sK edges = C.A();
			while (edges.W)
			{
				Kz edge = edges.D;
				Kz reverse = F.ij(edges.D);
				StringBuilder text = new StringBuilder();
				object upper = U.D(edge);
				object lower = R.D(edge);
				int forwardUpper;
				if (upper != null)
				{
					forwardUpper = flows.U(upper);
				}
				else
				{
					forwardUpper = 0;
				}
				int forwardLower;
				if (lower != null)
				{
					forwardLower = flows.U(lower);
				}
				else
				{
					forwardLower = 0;
				}
				// A label has six segments in a fixed order: the edge's lower and upper flows, the
				// btr flows of the reverse and then of the edge, and the reverse's upper and lower
				// flows. A missing U or R entry counts as 0.
				KKM.y(text, forwardLower, '<');
				KKM.y(text, forwardUpper, '>');
				int forwardFlow = flows.U(btr.D(edge));
				int backwardFlow = flows.U(btr.D(reverse));
				KKM.y(text, backwardFlow, '>');
				KKM.y(text, forwardFlow, '<');
				upper = U.D(reverse);
				lower = R.D(reverse);
				int backwardUpper;
				if (upper != null)
				{
					backwardUpper = flows.U(upper);
				}
				else
				{
					backwardUpper = 0;
				}
				int backwardLower;
				if (lower != null)
				{
					backwardLower = flows.U(lower);
				}
				else
				{
					backwardLower = 0;
				}
				KKM.y(text, backwardUpper, '<');
				KKM.y(text, backwardLower, '>');
				bts += Ksz.l<StringBuilder>(text, 712, 'ʥ');
				labels.V(edge, text.ToString());
				// The edge value is its Q flow plus one, less its Y flow unless the edge's F node
				// is marked. For example, a Q flow of 4 and a Y flow of 1 give 4, or 5 when F is
				// marked.
				int span = flows.U(Q.D(edge));
				int offset = 0;
				if (!IsMarked(edge.F))
				{
					offset = flows.U(Y.D(edge));
				}
				F.YU(edge, span - offset + 1);
				edges.V();
			}
			sc nodes = C.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (F.ii(node))
				{
					sK outEdges = node.JJ();
					while (outEdges.W)
					{
						Kz edge = F.ij(outEdges.D);
						// Only a filtered edge whose paired flow is above zero is merged. The
						// extra flow is added to the node's edge value, the edge's label is put in
						// front of the neighbouring edge's label, the reverse's label is appended
						// to the neighbour's reverse, and both old labels are cleared.
						if (edgeFilter.C(edge))
						{
							Kz nodeEdge = (Kz)nodeEdges.D(node);
							Kz paired = (Kz)pairedEdges.D(edge);
							if (paired != null)
							{
								int extra = flows.U(paired);
								if (extra > 0)
								{
									F.YU(nodeEdge, F.iE(nodeEdge) + extra);
									Kz reverse = F.ij(edge);
									string edgeLabel = (string)labels.D(edge);
									string reverseLabel = (string)labels.D(reverse);
									sK adjacent = node.t(reverse);
									adjacent.HE();
									Kz previous = adjacent.D;
									Kz previousReverse = F.ij(adjacent.D);
									string previousLabel = (string)labels.D(previous);
									string previousReverseLabel = (string)labels.D(previousReverse);
									labels.V(previous, edgeLabel + previousLabel);
									labels.V(previousReverse, previousReverseLabel + reverseLabel);
									labels.V(edge, string.Empty);
									labels.V(reverse, string.Empty);
								}
							}
						}
						outEdges.V();
					}
				}
				nodes.V();
			}
			bts /= 2;
			// These per-edge maps are released here, so they are no longer available once p
			// returns.
			C.Of(Q);
			C.Of(Y);
			C.Of(btr);
			C.Of(R);
			C.Of(U);
			C.Of(pairedEdges);
			graph.Of(flows);
			return result;
		}

		private bool IsMarked(sH node)
		{
			return F.@is(node) || F.ii(node);
		}

		protected static readonly int? A = 2;

		/// <summary>
		/// Class whose <code>U(Object)</code> method always returns 1.
		/// </summary>
		private sealed class UnitProvider : cY
		{
			public UnitProvider()
			{
			}

			public override int U(object item)
			{
				return 1;
			}
		}
	}
}
