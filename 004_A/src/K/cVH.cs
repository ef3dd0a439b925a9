namespace k
{
	internal sealed partial class cVH
	{
		/// <summary>
		/// Defaults to false and is read and written only through the a() and a(bool) pair.
		/// </summary>
		private bool isEnabled;
		private Hj sourceMap;
		private Hj targetMap;
		private Hj traceMap;
		private Hj dummyMap;
		private He nodeFlags;
		private Xc listeners;
		
		/// <summary>
		/// Key passed to Ux on the layout graph at the end of cq(Xa, He).
		/// </summary>
		public static readonly object I = "y.layout.orthogonal.mixed.GroupingManager: Dummy Node Group";
		protected static readonly Hi MinimumSize = new Hi(2d, 2d);
		
		/// <summary>
		/// Every map starts unset and cpx starts null, so cq(Xa, He) returns at once until cpx is
		/// assigned.
		/// </summary>
		public cVH()
		{
			sourceMap = null;
			targetMap = null;
			cpx = null;
			X = null;
			traceMap = null;
			dummyMap = null;
			nodeFlags = null;
			listeners = new Xc();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public Hj b()
		{
			return dummyMap;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return isEnabled;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool enabled)
		{
			isEnabled = enabled;
		}
		
		/// <summary>
		/// There is no duplicate check, so a listener added twice is called twice.
		/// </summary>
		public void R(cyt listener)
		{
			listeners.Add(listener);
		}
		
		/// <summary>
		/// Removes only the first occurrence that IndexOf finds. A listener that was never added is
		/// ignored.
		/// </summary>
		public void a(cyt listener)
		{
			int index = listeners.IndexOf(listener);
			if (index >= 0)
			{
				listeners.Remove(index);
			}
		}
		
		/// <summary>
		/// Calls Sc on every listener in the order they were added, passing the whole edge and then
		/// its parts.
		/// </summary>
		protected void cq(Hd edge, Hd[] parts)
		{
			for (int i = 0; i < listeners.Count; i++)
			{
				cyt listener = (cyt) listeners.V(i);
				listener.Sc(edge, parts);
			}
		}
		
		/// <summary>
		/// The reverse notification: calls SI on every listener, passing the parts first and then
		/// the whole edge.
		/// </summary>
		protected void cq(Hd[] parts, Hd edge)
		{
			for (int i = 0; i < listeners.Count; i++)
			{
				cyt listener = (cyt) listeners.V(i);
				listener.SI(parts, edge);
			}
		}
		
		/// <summary>
		/// Each edge is grouped by its first layout point when atStart is true (edges from
		/// info.i()), or by its last point otherwise (info.e()); edges with no points are skipped.
		/// The point shared by the most edges wins, and a tie goes to the point seen first because
		/// the test is strict. Example: edge end points P, Q, P give P a count of 2, so those two
		/// edges go to result and P is returned. If no edge has points, cF.ba is returned and
		/// result is unchanged.
		/// </summary>
		internal cF j(Xa layoutGraph, cVH.DAR info, HU result, bool atStart)
		{
			cF bestPoint = cF.ba;
			cN points = new cN();
			Xj edgesAtPoint = new Xj();
			HK edges = atStart ? info.i() : info.e();
			while (edges.j)
			{
				Hd edge = edges.Q;
				FU edgeLayout = layoutGraph.Nb(edge);
				if (edgeLayout.KK() > 0)
				{
					cF point = atStart ? edgeLayout.KI(0) : edgeLayout.KI(edgeLayout.KK() - 1);
					Xc list = (Xc) edgesAtPoint.NA(point);
					if (list != null)
					{
						list.Add(edge);
					}
					else
					{
						Xc newList = new Xc();
						newList.Add(edge);
						edgesAtPoint.P(point, newList);
						points.Add(point);
					}
				}
				edges.G();
			}
			
			// Because bestCount starts at 0, any point with at least one edge beats it.
			int bestCount = 0;
			Xc bestList = null;
			cQ cursor = points.y();
			while (cursor.j)
			{
				cF point = (cF) cursor.g;
				Xc list = (Xc) edgesAtPoint.NA(point);
				int count = list.Count;
				if (count > bestCount)
				{
					bestPoint = point;
					bestCount = count;
					// Only the edges of the final best point are added to the result.
					bestList = list;
				}
				cursor.G();
			}
			if (bestList != null)
			{
				result.U((XW) bestList);
			}
			return bestPoint;
		}
		
		public void a(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			graph.UU(traceMap);
			graph.UU(dummyMap);
			graph.UU(sourceMap);
			graph.UU(targetMap);
		}
		
		/// <summary>
		/// Each cpx edge is reported while traceMap still holds its trace, and only then are the
		/// traces reset. If cpx is null nothing happens, including the Ux and Uy calls at the end.
		/// </summary>
		public void cq(Xa layoutGraph, He dummyNodes)
		{
			if (cpx == null)
			{
				return;
			}
			HK edges = cpx.Y();
			while (edges.j)
			{
				Hd edge = edges.Q;
				layoutGraph.NU(edge);
				cVH.DAJ trace = (cVH.DAJ) traceMap.F(edge);
				// Listeners receive only the non-null parts, in the order source, original,
				// target.
				cq(trace.m(), edge);
				edges.G();
			}
			ResetTraces(layoutGraph);
			HN nodes = layoutGraph.Hg();
			while (nodes.j)
			{
				Hg node = nodes.W;
				// Only nodes whose flag is true in dummyNodes are passed to m.
				if (dummyNodes.J(node))
				{
					((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph).m(node);
				}
				nodes.G();
			}
			layoutGraph.Ux(I);
			layoutGraph.Uy(nodeFlags);
		}
		
		/// <summary>
		/// For each cpx edge, calls Ko on its layout and then calls H for the source, original and
		/// target parts, in that order.
		/// </summary>
		private void ResetTraces(Xa layoutGraph)
		{
			HK edges = cpx.Y();
			while (edges.j)
			{
				Hd edge = edges.Q;
				FU edgeLayout = layoutGraph.Nb(edge);
				edgeLayout.Ko();
				cVH.DAJ trace = (cVH.DAJ) traceMap.F(edge);
				H(layoutGraph, edge, trace.d());
				H(layoutGraph, edge, trace.c());
				H(layoutGraph, edge, trace.a());
				edges.G();
			}
		}
		
		private sealed partial class DAU : System.Collections.IComparer
		{
			private readonly Xa graph;
			
			public DAU(Xa layoutGraph)
			{
				graph = layoutGraph;
			}
		}
		
		private sealed partial class DAP : System.Collections.IComparer
		{
			private readonly Xa graph;
			
			public DAP(Xa layoutGraph)
			{
				graph = layoutGraph;
			}
		}
		
		public sealed partial class DAR
		{
			internal zj cqa;
			internal Hg cqb;
			private readonly cVH owner;
			
			/// <summary>
			/// Both edge lists start empty. The owner, node and data are set only here.
			/// </summary>
			public DAR(cVH manager, Hg node, zj data)
			{
				owner = manager;
				W = new HU();
				cpz = new HU();
				cqa = data;
				cqb = node;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public zj b()
			{
				return cqa;
			}
			
			/// <summary>
			/// Builds a new list on every call, with the e() edges before the i() edges. Edges
			/// added to this DAR later do not appear in a list already returned.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public HU h()
			{
				HU all = new HU();
				all.U((cQ) e());
				all.U((cQ) i());
				return all;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public Hg d()
			{
				return cqb;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public HK f()
			{
				return h().Y();
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public HK e()
			{
				return W.Y();
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public HK i()
			{
				return cpz.Y();
			}
			
			/// <summary>
			/// Gives the same count as the size of h() without building that list.
			/// </summary>
			public int Q()
			{
				return v() + m();
			}
			
			public int v()
			{
				return W.j;
			}
			
			public int m()
			{
				return cpz.j;
			}
			
			public void H(Hd edge)
			{
				W.Add(edge);
			}
			
			public void n(Hd edge)
			{
				cpz.Add(edge);
			}
		}
		
		internal sealed class DAJ
		{
			internal Hd L;
			internal Hd X;
			internal Hd cqc;
			
			/// <summary>
			/// Returns the parts that are set, in the order source, original, target, and skips
			/// null ones. If no part is set the array is empty.
			/// </summary>
			internal Hd[] m()
			{
				HU parts = new HU();
				if (L != null)
				{
					parts.Add(L);
				}
				if (cqc != null)
				{
					parts.Add(cqc);
				}
				if (X != null)
				{
					parts.Add(X);
				}
				return parts.k();
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public Hd d()
			{
				return L;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void c(Hd edge)
			{
				L = edge;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public Hd a()
			{
				return X;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void b(Hd edge)
			{
				X = edge;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public Hd c()
			{
				return cqc;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(Hd edge)
			{
				cqc = edge;
			}
			
			/// <summary>
			/// Labels L as the source trace, cqc as the original trace and X as the target trace.
			/// </summary>
			public override string ToString()
			{
				object[] parts = new object[7];
				parts[0] = "\nedge contains:\n  source trace: ";
				parts[1] = L;
				parts[2] = "\n  original trace: ";
				parts[3] = cqc;
				parts[4] = "\n  target trace: ";
				parts[5] = X;
				parts[6] = "\n";
				return NF.xH.n(parts, 916, '\u038D');
			}
		}
	}
}
