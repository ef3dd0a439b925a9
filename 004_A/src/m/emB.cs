/*
 * Lays out a graph that passes BR.w. RW puts the graph, a zH built from it and the WR map from
 * g.VP() into fields that the private methods read, so those methods only work inside an RW call.
 * CalculateConfiguration runs bottom-up and stores an RvR for each node, holding a left contour V,
 * a right contour u and an offset J. AssignPositions then runs top-down and places each child at
 * its parent's graph.w plus that J. The bottom-up pass must finish first, because PlaceChildren
 * casts every child's stored entry.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;


namespace m
{
	internal sealed partial class emB : RJ
	{
		private zH tree;
		private TK graph;
		private IComparer comparer;
		private WR configurations;
		private int firstOption;
		private int secondOption;
		/// <summary>
		/// The required gap between neighbouring sibling contours, added in when each new child's J
		/// is derived.
		/// </summary>
		private double siblingDistance = 20.0;
		private double secondDistance = 40.0;

		/// <summary>
		/// Instantiates a new <code>GreedyPlacer</code>
		/// </summary>
		public emB( )
		{
			// The default ordering is emR, which compares edges by relTopDownTree.w of their M
			// ends, scaled by 100. Passing null to a(IComparer) makes SortOutEdges do nothing.
			comparer = new emR( );
		}

		#region Properties

		public System.Collections.IComparer f()
		{
			return this.comparer;
		}

		public void a(System.Collections.IComparer p1)
		{
			this.comparer = p1;
		}
		public int e()
		{
			return this.secondOption;
		}

		public void a(int p1)
		{
			this.secondOption = p1;
		}

		public int c()
		{
			return this.firstOption;
		}

		public void b(int p1)
		{
			this.firstOption = p1;
		}

		/// <summary>
		/// The minimum distance between the subtrees of two siblings.
		/// </summary>
		public double d()
		{
			return this.siblingDistance;
		}

		public void a(double p1)
		{
			this.siblingDistance = p1;
		}

		public double b()
		{
			return this.secondDistance;
		}

		public void b(double p1)
		{
			this.secondDistance = p1;
		}

		#endregion

		public override bool RV(TK bm)
		{
			return BR.w((Graph) bm);
		}

		/// <summary>
		/// Throws InvalidGraphStructureException when RV rejects g. Otherwise the layout runs only
		/// when g.U is false, while the wq loop and g.ra run in both cases.
		/// </summary>
		public override void RW(TK g)
		{
			if (RV(g))
			{
				Ws wq = BR.IJ(g);
				this.graph = g;
				this.tree = new zH(g);
				Da.w(g);

				this.configurations = g.VP();

				if (g.U == false)
				{
					this.SortOutEdges();

					WC root = this.tree.b();
					this.CalculateConfiguration(root);
					this.AssignPositions(this.tree);
					this.p(this.tree);
				}

				while ( !wq.k )
				{
					Wv edge = wq.w();
					Da.q(g.PM(edge));
					g.rG(edge);
				}

				g.ra(this.configurations);
					
			}
			else
			{
				throw new InvalidGraphStructureException("Graph is not a tree");
			}			
		}

		private void SortOutEdges( )
		{
			if (this.comparer != null)
			{
				WB nodes = this.graph.VD();
				while (nodes.Q)
				{
					nodes.f.Vb(this.comparer);
					nodes.L();
				}
			}
		}

		/// <summary>
		/// coms.c() must cover every level reachable from coms.b(), or CollectNodes indexes past
		/// the array and throws IndexOutOfRangeException.
		/// </summary>
		private eB[] CollectNodesByLevel( zH coms )
		{
			eB[] result = new eB[coms.c( )];

			for ( int i = 0; i < result.Length; i++ )
			{
				result[ i ] = new eB( );
			}

			this.CollectNodes(coms.b(), 0, result);

			return result;
		}

		private void CollectNodes(WC v, int nextInLevel, eB[] nodesInLevel)
		{
			nodesInLevel[nextInLevel].Y(v);

			WB out_Renamed = v.Yq( );

			while (out_Renamed.Q)
			{
				WC current = out_Renamed.f;

				this.CollectNodes(current, nextInLevel+1, nodesInLevel);
				out_Renamed.L();
			}
		}

		private void AssignPositions(zH nodes)
		{
			WC startNodeStructure = nodes.b();
			this.graph.H( startNodeStructure, 0.0, this.graph.m( startNodeStructure ) );

			this.PlaceChildren(startNodeStructure);
		}

		private void PlaceChildren(WC theNode)
		{
			WB out_Renamed = theNode.Yq( );

			while (out_Renamed.Q)
			{
				WC anchildNode = out_Renamed.f;

				emB.RvR childCfg = ( RvR ) this.configurations.U( anchildNode );
					
				// J is relative to the parent: a parent at 10 with J = -30 puts the child at -20.
				// The second coordinate stays as graph.m gives it.
				this.graph.H(anchildNode, this.graph.w(theNode) + childCfg.J, this.graph.m(anchildNode));

				this.PlaceChildren(anchildNode);
				out_Renamed.L();
			}
		}

		/// <summary>
		/// A leaf (tree.vv true) gets a one-entry contour of half its wd. An inner node starts cfg
		/// from the first child's lists, which are shared and not copied, so entries appended to
		/// cfg.V also appear in that child's V.
		/// </summary>
		private void CalculateConfiguration( WC v )
		{
			if ( this.tree.vv( v ) )
			{
				this.configurations.U(v, new emB.RvR(this, v));
			}
			else
			{
				WB children = v.Yq( );
				WC initial = children.f;
				children.L();
				this.CalculateConfiguration(initial);
				emB.RvR current_config = ( RvR ) this.configurations.U( initial );

				emB.RvR cfg = new emB.RvR( this, current_config.V, current_config.u, 0 );

				if ( !children.Q )
				{
					// a single child stays directly below its parent
					cfg.V.x( new RvQ( this.graph.wd( v ) / 2.0, 0 ) );
					cfg.u.x( new RvQ( this.graph.wd( v ) / 2.0, 0 ) );
					this.configurations.U(v, cfg);
					return;
				}

				while (children.Q)
				{
					WC current = children.f;
					children.L();
					this.CalculateConfiguration(current);
					current_config = ( RvR ) this.configurations.U( current );

					eU lOuter = cfg.u.L();
					eU rOuter = current_config.V.L();

					// maxLShift starts at Int32.MaxValue and is folded through eTi.m with each
					// level's gap, rDist - lDist - lo.J - ro.J, where lDist and rDist are the
					// running sums of offsets down each contour. For two leaves with half-widths
					// 10 and 15 the gap is -25; if that is the result, J becomes 20 + 25 = 45.
					double maxLShift = Int32.MaxValue; /* shift for current node */
					double rDist = 0.0;      /* distance for current node */
					double lDist = 0.0;      /* distance for the nodes placed so far */

					while (lOuter.Q && rOuter.Q)
					{
						emB.RvQ lo = ( emB.RvQ ) lOuter.F;
						lOuter.L();
						emB.RvQ ro = ( emB.RvQ ) rOuter.F;
						rOuter.L();

						lDist += lo.I;
						rDist += ro.I;
						maxLShift = eTi.m(maxLShift, rDist - lDist - lo.J - ro.J, 'ǿ', 'ǃ');
					}

					current_config.J = ( this.siblingDistance - maxLShift );
				
					rDist += current_config.J;

					emB.RvQ rightDelta = ( emB.RvQ ) current_config.u.S;
					// The child's right contour head takes I = J. Because this list becomes cfg.u,
					// the next child's lDist starts from this shift, so every J is measured from
					// the first child.
					rightDelta.I = current_config.J;

					if ( lOuter.Q )
					{
						// the subtrees placed so far are higher, so extend the right contour of the current child
						double disp = lDist - this.SumOffsets( current_config.u );

						// Only the first appended entry carries disp, which places it in the
						// child's frame. Later entries keep their own relative offsets, so disp is
						// reset to 0. The pairwise walk stopped at the shorter contour, so at most
						// one branch appends anything.
						while ( lOuter.Q )
						{
							emB.RvQ config_extension = ( emB.RvQ ) lOuter.F;
							lOuter.L();
							current_config.u.Y( new emB.RvQ( config_extension.J, config_extension.I + disp ) );
							disp = 0.0;
						}
					}
					else if ( rOuter.Q )
					{
						// the current child is higher, so extend the left contour of the configuration
						double disp = rDist - this.SumOffsets( cfg.V );

						while ( rOuter.Q )
						{
							emB.RvQ config_extension = ( emB.RvQ ) rOuter.F;
							rOuter.L();
							cfg.V.Y( new emB.RvQ( config_extension.J, config_extension.I + disp ) );
							disp = 0.0;
						}
					}

					cfg.u = current_config.u;
				}

				this.configurations.U(v, cfg); /* Adopt tree configuration. */

				// horizontally center it over all children
				double hOff = -current_config.J / 2.0;

				// hOff is minus half the last child's J. For J = 80 it is -40, putting the first
				// child at -40 and the last at 40. The children are fetched again because the
				// first loop ran the cursor to its end.
				children = v.Yq( );

				while (children.Q)
				{
					WC current = children.f;
					children.L();
					emB.RvR child_config = ( RvR ) this.configurations.U( current );
					child_config.J += hOff;
					emB.RvQ rightOffset = ( emB.RvQ ) child_config.u.S;
					rightOffset.I += hOff;
					emB.RvQ leftOffset = ( emB.RvQ ) child_config.V.S;
					leftOffset.I += hOff;
				}

				// v's own half-width entry is added only after centering, so the shift above never
				// moves it.
				cfg.V.x( new RvQ( this.graph.wd( v ) / 2.0, 0 ) );
				cfg.u.x( new RvQ( this.graph.wd( v ) / 2.0, 0 ) );
			}
		}

		private double SumOffsets( eB l )
			{
				double disp = 0.0;

				eU it = l.L();
				while (it.Q)
				{
					emB.RvQ o = ( RvQ ) it.F;
					disp += o.I;
					it.L();
				}
				return disp;
			}

		internal sealed class RvQ
		{
			internal double J;
			internal double I;

			internal RvQ( double hW, double offset )
			{
				this.J = hW;
				this.I = offset;
			}

			public override string ToString( )
			{
				return "{" + "offset:" + this.I + " hw:" + this.J + "}";
			}
		}

		internal sealed class RvR
		{
			private readonly emB owner;
			internal double J;
			internal eB u;
			internal eB V;

			internal RvR( emB enclosingInstance )
				: this( enclosingInstance, new eB( ), new eB( ), 0.0 )
			{
			}

			internal RvR( emB enclosingInstance, WC n )
				: this( enclosingInstance )
			{
				// Each list gets its own RvQ, because the head entries of V and u are later
				// shifted independently.
				RvQ df = new RvQ(owner.graph.wd(n) / 2.0, 0);
				this.V.x(df);
				df = new RvQ(owner.graph.wd(n) / 2.0, 0);
				this.u.x(df);
			}

			internal RvR( emB enclosingInstance, eB lo, eB ro, double hW)
			{
				owner = enclosingInstance;
				this.V = lo;
				this.u = ro;
				this.J = hW;
			}

			public override string ToString( )
			{
				return "offset=" + this.J;
			}
		}
	}
}
