using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	
	/// <summary>
	/// Lists cycles through a source node that are closed by an edge into a target node, skipping
	/// edges that cannot lie on such a cycle.
	/// </summary>
	internal sealed class UBS
	{
		/// <summary>
		/// Returns all cycles that start at <paramref name="source"/> and are closed
		/// by an edge that leads to <paramref name="target"/>.
		/// </summary>
		/// <param name="graph">
		/// the graph on which the cycles are based.
		/// </param>
		/// <param name="source">
		/// start node of the search.
		/// </param>
		/// <param name="target">
		/// node whose edges close a cycle.
		/// </param>
		/// <param name="dfs">
		/// selects the variant used for excluding edges and for the adjacent edges of a node.
		/// </param>
		/// <param name="selector">
		/// If not <c>null</c> the cycle selector is asked which cycles should be considered.
		/// If the result is <c>false</c> the cycle is not returned.
		/// </param>
		/// <returns> all cycles found. </returns>
		internal static UBE[] S(Graph graph, KSE source, KSE target, bool dfs, YSE selector)
		{
			// Collects every cycle the enumerator yields; an empty graph region gives an empty
			// array, not null.
			IES cycles = new IES();

			JU cycleEnum = new HBS(graph, source, target, dfs, selector);

			for (;cycleEnum.O;cycleEnum.G())
			{
				cycles.M(cycleEnum.SE);
			}
			return(UBE[]) cycles.GE(new UBE[cycles.Count]);
		}

		/// <summary>
		/// Returns the cycle enumerator for the cycles that start at <paramref name="source"/>
		/// and are closed by an edge that leads to <paramref name="target"/>.
		/// </summary>
		/// <param name="graph">
		/// the graph on which the cycles are based.
		/// </param>
		/// <param name="source">
		/// start node of the search.
		/// </param>
		/// <param name="target">
		/// node whose edges close a cycle.
		/// </param>
		/// <param name="dfs">
		/// selects the variant used for excluding edges and for the adjacent edges of a node.
		/// </param>
		/// <returns> the cycle enumerator. </returns>
		internal static JU P(Graph graph, KSE source, KSE target, bool dfs)
		{
			return new HBS(graph, source, target, dfs, null);
		}

		/// <summary>
		/// Computes the edges that must not be used when searching cycles between
		/// <paramref name="source"/> and <paramref name="target"/>.
		/// </summary>
		/// <param name="graph">
		/// the graph on which the cycles are based.
		/// </param>
		/// <param name="source">
		/// start node of the search.
		/// </param>
		/// <param name="target">
		/// node whose edges close a cycle.
		/// </param>
		/// <param name="dfs">
		/// selects the variant used for excluding edges.
		/// </param>
		internal static OBE S(Graph graph, KSE source, KSE target, bool dfs)
		{
			// One flag per edge, all false at first; only edges proven useless are set to true.
			XBE result = TJC.P(new bool[graph.ES]);
			if (!dfs)
			{
				ExcludeOutsidePathComponents(graph, source, target, result);
			}
			else
			{
				ExcludeOutsideComponent(graph, source, target, result);
			}
			return result;
		}

		/// <summary>
		/// Excludes every edge outside the connected component that holds both source and target.
		/// If they lie in different components, every edge is excluded.
		/// </summary>
		private static void ExcludeOutsideComponent(Graph graph, KSE source, KSE target, XBE excluded)
		{
			// A temporary edge from target to source makes the two ends count as connected while
			// components are computed. It is removed again before the component numbers are read.
			ABE bounce = graph.ZE(target, source);
			IEE components = TJC.S(new int[graph.XE]);
			PEE.J(graph, components);
			graph.ME(bounce);
			int sourceComponent = components.J(source);
			int targetComponent = components.J(target);

			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE e = edges.PE;
				// The first test excludes all edges when source and target are not connected even
				// with the temporary edge in place.
				if (targetComponent != sourceComponent || components.J(e.O) != sourceComponent || components.J(e.G) != sourceComponent)
				{
					excluded.U(e, true);
				}
			}
		}

		/// <summary>
		/// Keeps only the edges whose component, as computed by PEE.K, is one that some edge on a
		/// source-to-target path also belongs to.
		/// </summary>
		private static void ExcludeOutsidePathComponents(Graph graph, KSE source, KSE target, XBE excluded)
		{
			XBE edgeComponents = TJC.P(new int[graph.ES]);
			PEE.K(graph, edgeComponents);
			UBE path = null;
			// With source equal to target, the path is built from the source's own edges, because
			// there is no path to search for.
			if (target == source)
			{
				path = new UBE(source.ME());
			}
			else
			{
				path = HSE.S(graph, source, target, false);
			}

			QVC components = new IAC();
			for (YBE pathEdges = path.DS(); pathEdges.O; pathEdges.G())
			{
				ABE e = pathEdges.PE;
				components.M(edgeComponents.J(e));
			}

			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE e = edges.PE;
				if (!components.Contains(edgeComponents.J(e)))
				{
					excluded.U(e, true);
				}
			}
		}

		/// <summary>
		/// Backtracking search. The stack holds the nodes of the current path, path holds its
		/// edges, and each node keeps its own edge cursor so the search can resume where it
		/// stopped.
		/// </summary>
		internal class HBS : JU
		{
			internal UBE current;
			private UBE path;
			private VSE stack;
			private IEE visited;
			private IEE cursors;
			private YSE selector;
			internal readonly Graph graph;
			internal readonly KSE source;
			internal readonly KSE target;
			internal readonly bool dfs;
			private OBE excluded;
			/// <summary>
			/// Excluded edges are computed once here, so the enumerator never changes them after it
			/// is built.
			/// </summary>
			internal HBS(Graph graph, KSE source, KSE target, bool dfs, YSE selector)
			{
				if (graph == null || source == null || target == null)
				{
					throw new System.ArgumentException("Arguments need to be non-null");
				}

				excluded = UBS.S(graph, source, target, dfs);
				this.graph = graph;
				this.source = source;
				this.target = target;
				this.dfs = dfs;
				this.selector = selector;
				BE();
			}
			/// <summary>
			/// Restarts the enumeration. Cursors are rebuilt and only the source is marked visited,
			/// so the first cycle is already found when this returns.
			/// </summary>
			public virtual void BE()
			{
				visited = TJC.S(new bool[graph.XE]);
				cursors = TJC.S(new YBE[graph.XE]);
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					cursors.H(node, dfs?node.JE():node.ME());
				}
				stack = new VSE();
				visited.U(source, true);
				stack.EE(source);
				path = new UBE();
				current = FindNext();
			}
			public virtual void G()
			{
				current = FindNext();
			}
			private UBE FindNext()
			{
				while (!stack.G)
				{
					// The popped node is always the tip of the current path.
					KSE node = stack.XS();
					YBE adje = (YBE)cursors.Q(node);
					while (adje.O)
					{
						ABE edge = adje.PE;
						if (excluded != null && excluded.M(edge))
						{
							// excluded edge --> skip
							adje.G();
							continue;
						}
						KSE next = edge.W(node);
						if (next == target)
						{
							// going straight back over the last path edge is not allowed
							if (source == target && !path.G && edge == path.HS())
							{
								adje.G();
								continue;
							}
							// The edge is added before the selector runs so the selector sees the
							// whole cycle. It is removed again right after, so the search can go
							// on from this node.
							path.M(edge);
							adje.G();
							if (selector != null && !selector.P(path))
							{
								// selected edges are rejected --> discard
								path.NE();
								continue;
							}
							// cycle found
							stack.EE(node);
							UBE cycle = new UBE(path);
							path.NE();
							return cycle;
						}
						if (visited.M(next))
						{
							// node already on the current path --> discard edge
							adje.G();
							continue;
						}
						// A node is marked only while it is on the current path. It is unmarked on
						// backtrack, so other paths can use it again, which is what allows every
						// simple path to be found.
						visited.U(next, true);
						stack.EE(node);
						path.M(edge);
						adje.G();
						adje = (YBE)cursors.Q(next);
						node = next;
					}
					// done with current node: backtrack
					if (!path.G)
					{
						// Drops the edge that led to this node. The path is empty only when
						// backtracking out of the source.
						path.ME(path.TE);
					}
					visited.U(node, false);
					// The cursor is rewound so a later path through this node scans all its edges
					// again.
					adje.BE();
				}
				return null;
			}
			public virtual object SE
			{
				get
				{
					return current;
				}
			}
			public virtual bool O
			{
				get
				{
					return current != null;
				}
			}
			/// <summary>
			/// Counts by running a fresh enumeration without the selector, so the result ignores
			/// the selector and this enumerator's position. The cost is a full search on every
			/// read.
			/// </summary>
			public virtual int CE
			{
				get
				{
					int count = 0;
					for (JU tmpCycleEnum = new HBS(graph, source, target, dfs, null);tmpCycleEnum.O;tmpCycleEnum.G())
					{
						count++;
					}
					return count;
				}
			}
			public virtual void EE()
			{
				throw new System.NotSupportedException();
			}
			public virtual void W()
			{
				throw new System.NotSupportedException();
			}
		}
	}
}
