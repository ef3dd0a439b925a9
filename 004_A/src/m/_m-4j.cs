/*
 * Runs path searches between original nodes over the graph byg, using a source node and a sink
 * node created once and reused by every query. Each query first deletes the links left by the
 * previous one. It then links the source to the nodes of the start's items and the end's item
 * nodes to the sink, and adds border links for the groups above each terminal. Rv then searches
 * from source to sink. Per-edge records keep a kind and a node for these links. eHL writes
 * collected points back into a layout after sizing group nodes to the points around them.
 */
using System;
namespace m
{
	internal sealed class eKz : eKG
	{
		/// <summary>
		/// Made once in the constructor and reused by every query; Fe removes it.
		/// </summary>
		private WC source;
		
		private WC sink;
		
		/// <summary>
		/// Links added for the current query; they are deleted when the next query starts and in
		/// Fe.
		/// </summary>
		private Ws temporaryEdges;
		
		/// <summary>
		/// Per-edge kind and node records, made on first access by GetData.
		/// </summary>
		private WO edgeData;
		
		public eKz(exp graph):base(graph)
		{
			
			edgeData = byg.Vn();
			G();
			source = byg.w();
			sink = byg.w();
			temporaryEdges = new Ws();
		}
		
		public override void  Fe()
		{
			
			// Releases what the constructor made: query links, the two terminal nodes and the edge
			// map, then the base state.
			RemoveTemporaryEdges();
			byg.r(source);
			byg.r(sink);
			byg.rD(edgeData);
			base.Fe();
		}
		
		public Ws C(WC start, WC end)
		{
			
			Ws path = null;
			RemoveTemporaryEdges();
			ConnectTerminals(start, end);
			// Uses the unmodified costs from Rv.w; H and the FJ path variant change this array
			// before searching.
			path = Rv.v(byg, source, sink, true, Rv.w(byg));
			return path;
		}
		
		/// <summary>
		/// Same set-up as C, but returns the cost and appends the path to result. Each free edge is
		/// mapped into byg through r, and its cost slot is set to zero so the search can use it for
		/// nothing. For example, a mapped edge with t = 7 gets costs[7] = 0.0 before Rv.B runs.
		/// </summary>
		public double H(WC start, WC end, Ws freeEdges, Ws result)
		{
			
			RemoveTemporaryEdges();
			ConnectTerminals(start, end);
			double[] costs = Rv.w(byg);
			Wm cursor = freeEdges.m();
			for (; cursor.Q; )
			{
				Wv edge = cursor.M;
				Wv mapped = r(edge);
				costs[mapped.t] = 0.0;
				cursor.L();
			}
			// Rv.B fills this array and Rv.L turns it into the source-to-sink path.
			Wv[] predecessors = new Wv[byg.A];
			double cost = Rv.B(byg, source, sink, true, costs, predecessors);
			result.g((WG) Rv.L(source, sink, predecessors));
			return cost;
		}
		
		/// <summary>
		/// Variant of H whose terminals are the two end nodes of edge and whose free edges are the
		/// ones B.YC gives for it.
		/// </summary>
		public double FJ(Wv edge, Ws result)
		{
			
			Ws freeEdges = B.YC(edge);
			RemoveTemporaryEdges();
			ConnectTerminals(edge.c, edge.M);
			double[] costs = Rv.w(byg);
			Wm cursor = freeEdges.m();
			for (; cursor.Q; )
			{
				Wv freeEdge = cursor.M;
				Wv mapped = r(freeEdge);
				costs[mapped.t] = 0.0;
				cursor.L();
			}
			Wv[] predecessors = new Wv[byg.A];
			double cost = Rv.B(byg, source, sink, true, costs, predecessors);
			result.g((WG) Rv.L(source, sink, predecessors));
			return cost;
		}
		
		/// <summary>
		/// Adds links of kind 0 from source to the byg node of every item in the start's B.eQ list,
		/// and links of kind 1 from the end's item nodes to sink. All of these are kept as
		/// temporary edges.
		/// </summary>
		private void  ConnectTerminals(WC start, WC end)
		{
			
			{
				Wm startEdges = B.eQ(start).m();
				for (; startEdges.Q; )
				{
					Wv edge = startEdges.M;
					WC node = ta(B.A(edge));
					Wv link = byg.x(source, node);
					FJ(link, 0);
					AddTemporaryEdge(link);
					startEdges.L();
				}
			}
			{
				Wm endEdges = B.eQ(end).m();
				for (; endEdges.Q; )
				{
					Wv edge = endEdges.M;
					WC node = ta(B.A(edge));
					Wv link = byg.x(node, sink);
					FJ(link, 1);
					AddTemporaryEdge(link);
					endEdges.L();
				}
			}
			{
				exO startGroup = J.a(start);
				exO endGroup = J.a(end);
				// exU.X gives the shared ancestor. Walking iv() upward from each terminal's item,
				// and stopping before that ancestor, adds border links of kind 3 on the start side
				// and kind 4 on the end side.
				exO common = exU.X(startGroup, endGroup);
				for (startGroup = startGroup.iv(); startGroup != common; startGroup = startGroup.iv())
				{
					exm group = (exm) startGroup;
					FJ(group.a(), 3);
				}
				for (endGroup = endGroup.iv(); endGroup != common; endGroup = endGroup.iv())
				{
					exm group = (exm) endGroup;
					FJ(group.a(), 4);
				}
			}
		}
		
		/// <summary>
		/// For each border edge of node, links the byg node of the edge's own item with the node of
		/// the item across the border. Kind 3 links own to other; every other kind links other to
		/// own and is stored as 4. Each link records node and becomes a temporary edge.
		/// </summary>
		public void  FJ(WC node, int kind)
		{
			
			Ws borderEdges = B.eM(node);
			Wm cursor = borderEdges.m();
			for (; cursor.Q; )
			{
				Wv edge = cursor.M;
				exT own = B.A(edge);
				WC ownNode = ta(own);
				Wv partner = B.eQ(edge);
				// If the partner edge starts at node itself, its reverse from B.Z is used instead,
				// so B.A names the item across the border.
				if (partner.c == node)
				{
					partner = B.Z(partner);
				}
				exT other = B.A(partner);
				WC otherNode = ta(other);
				Wv link = kind == 3 ? byg.x(ownNode, otherNode) : byg.x(otherNode, ownNode);
				FJ(link, node);
				if (kind == 3)
				{
					FJ(link, 3);
					AddTemporaryEdge(link);
				}
				else
				{
					FJ(link, 4);
					AddTemporaryEdge(link);
				}
				cursor.L();
			}
		}
		
		private void  RemoveTemporaryEdges()
		{
			
			Wm cursor = temporaryEdges.m();
			for (; cursor.Q; )
			{
				// byg.Pa skips links no longer in byg, so each one is deleted at most once; the
				// list is then emptied for the next query.
				if (byg.Pa(cursor.M))
				{
					byg.rq(cursor.M);
				}
				cursor.L();
			}
			temporaryEdges.Clear();
		}
		
		private void  AddTemporaryEdge(Wv edge)
		{
			
			temporaryEdges.Add(edge);
		}
		
		/// <summary>
		/// Replaces the byg node of removed with one new node per part. Mapped edges of removed and
		/// their reverses are deleted, its node is removed, and each part gets a fresh node
		/// registered through FJ(part, node). Every edge of each part is then mirrored by a forward
		/// and a backward byg edge, registered against the edge and its reverse.
		/// </summary>
		public void  FJ(exT removed, exT[] parts)
		{
			
			WC removedNode = ta(removed);
			Wm cursor = removed.w();
			for (; cursor.Q; )
			{
				Wv edge = cursor.M;
				Wv reverse = B.Z(edge);
				Wv mapped = r(edge);
				Wv mappedReverse = r(reverse);
				if (byg.Pa(mapped))
				{
					byg.rq(mapped);
				}
				if (byg.Pa(mappedReverse))
				{
					byg.rq(mappedReverse);
				}
				cursor.L();
			}
			byg.r(removedNode);
			for (int index = 0; index < parts.Length; index++)
			{
				exT part = parts[index];
				WC partNode = byg.w();
				FJ(part, partNode);
			}
			{
				// Indexed by edge.t. Marking both an edge and its reverse stops a pair between two
				// parts being mirrored twice: if part P has edge e to part Q with reverse e', P's
				// pass marks e and e', so Q's pass skips e'.
				bool[] handled = new bool[y.q];
				for (int index = 0; index < parts.Length; index++)
				{
					exT part = parts[index];
					WC partNode = ta(part);
					Wm partEdges = part.w();
					for (; partEdges.Q; )
					{
						Wv edge = partEdges.M;
						Wv reverse = B.Z(edge);
						exT neighbour = B.A(reverse);
						WC neighbourNode = ta(neighbour);
						if (!handled[edge.t])
						{
							Wv forward = byg.x(partNode, neighbourNode);
							FJ(edge, forward);
							handled[edge.t] = true;
							Wv backward = byg.x(neighbourNode, partNode);
							FJ(reverse, backward);
							handled[reverse.t] = true;
						}
						partEdges.L();
					}
				}
			}
		}
		
		public void  FJ(Wv edge, int kind)
		{
			
			GetData(edge).Kind = kind;
		}
		
		/// <summary>
		/// Returns 2 when base.Y maps the edge. Otherwise it returns the stored kind: 0 for source
		/// links and edges never set, 1 for sink links, 3 or 4 for border links. Reading creates an
		/// empty record.
		/// </summary>
		public int w(Wv edge)
		{
			
			if (base.Y(edge) != null)
			{
				return 2;
			}
			return GetData(edge).Kind;
		}
		
		public void  FJ(Wv edge, WC node)
		{
			
			GetData(edge).Node = node;
		}
		
		/// <summary>
		/// Node recorded by FJ(WC, int) for a border link; null for edges it never touched.
		/// </summary>
		public WC A(Wv edge)
		{
			
			return GetData(edge).Node;
		}
		
		public Wv Y(Wv edge)
		{
			
			return base.Y(edge);
		}
		
		/// <summary>
		/// Creates and stores a record on first access, so callers never see null.
		/// </summary>
		private EdgeData GetData(Wv edge)
		{
			
			EdgeData data = (EdgeData) edgeData.U(edge);
			if (data == null)
			{
				data = CreateData();
				edgeData.U(edge, data);
			}
			return data;
		}
		
		private EdgeData CreateData()
		{
			
			return new EdgeData();
		}
		private sealed class EdgeData
		{
			
			internal int Kind;
			
			internal WC Node;
			
			public EdgeData()
			{
			}
		}
	}

	internal sealed class eHL
	{
		private exp graph;
		
		private TK layout;
		
		private exB groupTree;
		
		private Ws edges;
		
		public eHL(exp graph, Ws edges)
		{
			
			this.graph = graph;
			layout = (TK) (object) this.graph.d();
			groupTree = this.graph.e();
			this.edges = edges;
		}
		
		public static  void  C(exp graph, Ws edges)
		{
			
			eHL router = new eHL(graph, edges);
			router.A();
		}
		
		/// <summary>
		/// Group bounds are computed before RouteEdges, so they use the points the edges carry
		/// before this pass rewrites them.
		/// </summary>
		public void  A()
		{
			
			UpdateGroupBounds();
			RouteEdges();
		}
		
		private void  RouteEdges()
		{
			
			Wm cursor = edges.m();
			for (; cursor.Q; )
			{
				Wv edge = cursor.M;
				if (!layout.Pa(edge))
				{
					layout.Py(edge);
				}
				eB path;
				// When graph.Yi gives a chain, the points collected for its q() and A() parts are
				// joined into one list.
				Ws chain = graph.Yi(edge);
				if (chain == null)
				{
					path = CollectPath(edge);
				}
				else
				{
					path = CollectPath(chain.q());
					path.g((WG) CollectPath(chain.A()));
				}
				// The first and last collected points become the edge's end points and are removed
				// from the list, leaving the inner points for u.
				layout.D(edge, (ex) path.S);
				layout.A(edge, (ex) path.V);
				path.cS(path.L);
				path.cS(path.d);
				layout.u(edge, path);
				cursor.L();
			}
		}
		
		/// <summary>
		/// Builds the point list: start point of the first part, the wL points of every part in
		/// order, then the end point of the last part. Parts come from graph.YC of graph.eV's edge
		/// with the parts graph.YS accepts left out, or else from YC of the edge itself; with no
		/// chain, the edge is its own only part.
		/// </summary>
		private eB CollectPath(Wv edge)
		{
			
			eB points = new eB();
			Ws chain = null;
			Wv original = graph.eV(edge);
			if (original != null)
			{
				chain = graph.YC(original);
				Wm cursor = chain.m();
				for (; cursor.Q; )
				{
					Wv part = cursor.M;
					if (graph.YS(part))
					{
						chain.Remove(part);
					}
					cursor.L();
				}
			}
			else
			{
				chain = graph.YC(edge);
			}
			if (chain == null)
			{
				chain = new Ws(edge);
			}
			Wm parts = chain.m();
			parts.n();
			points.Add(layout.wG(parts.M));
			for (; parts.Q; parts.L())
			{
				points.g((WG) layout.wL(parts.M));
			}
			parts.x();
			points.Y(layout.wT(parts.M));
			return points;
		}
		
		private void  UpdateGroupBounds()
		{
			
			exR.Y(new GroupBoundsVisitor(this), groupTree);
		}
		/// <summary>
		/// Sizes each group node to the bounding box of its incident edge points; leaves and one
		/// other kind of item are skipped. A group with no points keeps its size and location.
		/// </summary>
		private sealed class GroupBoundsVisitor:exv
		{
			public void  eF(exO item)
			{
				if (item.ix())
				{
					return ;
				}
				if (item.iw())
				{
					return ;
				}
				exm group = (exm) item;
				WC node = group.a();
				owner.layout.Py(node);
				double minX = Double.MaxValue;
				double maxX = Double.MinValue;
				double minY = Double.MaxValue;
				double maxY = Double.MinValue;
				Wm edgeCursor = owner.graph.eu(node).m();
				for (; edgeCursor.Q; )
				{
					Wv edge = edgeCursor.M;
					Wx points = owner.layout.wP(edge).U();
					for (; points.Q; )
					{
						double pointX = points.c.f;
						double pointY = points.c.a_;
						if (pointX < minX)
						{
							minX = pointX;
						}
						if (pointX > maxX)
						{
							maxX = pointX;
						}
						if (pointY < minY)
						{
							minY = pointY;
						}
						if (pointY > maxY)
						{
							maxY = pointY;
						}
						points.L();
					}
					edgeCursor.L();
				}
				if (minX > maxX)
				{
					return ;
				}
				// Example: points (2,3) and (10,7) give size 8 by 4 with the corner at (2,3).
				owner.layout.R(node, maxX - minX, maxY - minY);
				owner.layout.e(node, minX, minY);
			}
			internal GroupBoundsVisitor(eHL owner)
			{
				this.owner = owner;
			}
			private readonly eHL owner;
		}

		internal static double y<T0, T1>(T1 text, T0 provider, short seed, int key) where T0 : System.IFormatProvider where T1 : class
		{
			
			double result = 0.0;
			int counter = 0;
			char[] table = eHz.yh;
			char[] alternateTable = OK.vU.yb;
			for (int state = 10; ; )
			{
				switch (state)
				{
					case 5: 
						return result;
					
					case 4: 
						result = 0.11524533477240735;
						state = 1;
						continue;
					
					case 7: 
					case 6: 
						state = 8;
						continue;
					
					case 3: 
					case 9: 
						state = 8;
						continue;
					
					case 10: 
						counter = 0;
						state = 8;
						continue;
					
					case 0: 
					case 11: 
						result = System.Double.Parse((string) (object) text, provider);
						state = 1;
						continue;
					
					case 1: 
						++counter;
						// seed * seed + seed is a product of consecutive integers, so it is even
						// for every short seed; state 5 follows and the result is returned.
						if ((seed * seed + seed) % 2 == 0)
						{
							state = 5;
						}
						else
						{
							state = alternateTable[157] - 51895;
						}
						continue;
					
					case 8: 
					{
						// Minus binds before ^, so with counter at 0, state 0 (the parse) follows
						// only when (seed ^ key) - 1 is 0; otherwise the next state comes from the
						// table.
						switch (((seed ^ key) - 1 ^ counter))
						{
							
							case 0: 
								state = 0;
								break;
							
							default: 
								state = table[8] - 36099;
								break;
						}
						continue;
					}

					default: 
						
						state = 10;
						continue;
					
				}
			}
		}
	}
}
