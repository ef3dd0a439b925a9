/*
 * Finds segment pairs, one from each constraint list, that share a group of the constraint graph,
 * and separates the pairs that have only one way to be separated. The constructor links segment
 * ends across the two lists. S(KGS) must supply the graph before T(), which gives each segment a
 * dependency node, runs T() on both lists, then lets P() build, prune and resolve dependency
 * edges. L() and R() report the edges that are left.
 */
namespace A
{
	using System;


	/// <summary>
	/// Builds the dependency graph between the segments of two constraint lists
	/// and separates dependent segments.
	/// </summary>
	internal class FOS
	{
		protected KGS constraintGraph;
		protected KOS firstList;
		protected KOS secondList;
		protected zaldaNia.jalsaTro.Algorithms.Graph dependencyGraph;
		protected IEE segmentMap;

		public FOS(KOS first, KOS second)
		{
			firstList = first;
			secondList = second;
			S();
		}
		public virtual void S(KGS graph)
		{
			constraintGraph = graph;
		}

		/// <summary>
		/// Returns the dependencies as pairs of segments
		/// </summary>
		public virtual MBE L()
		{
			MBE dependencies = new MBE();
			YBE edges = dependencyGraph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				WOS[] pair = new WOS[2];
				pair[0] = S(edge.O);
				pair[1] = S(edge.G);
				dependencies.M(pair);
				edges.G();
			}
			return dependencies;
		}
		public virtual void T()
		{
			dependencyGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			segmentMap = dependencyGraph.XS();
			S(firstList);
			S(secondList);
			HDC.T(this, 3, "-->> All Pair longest path");
			// The lists run T() only after their segments have dependency nodes and before P()
			// queries them through S.
			firstList.T();
			secondList.T();
			HDC.T(this, 3, "-->> Init Dependency Graph");
			P();
			HDC.T(this, 5, R());
		}
		protected virtual WOS S(KSE node)
		{
			return (WOS) segmentMap.Q(node);
		}

		/// <summary>
		/// Returns whether the two segments are already separated
		/// </summary>
		protected virtual bool S(WOS first, WOS second)
		{
			// True when any of four S checks holds, two per list, each pairing one segment with an
			// end of the other.
			return firstList.S(first, second.I()) || firstList.S(second.T(), first) || secondList.S(second, first.I()) || secondList.S(first.T(), second);
		}

		/// <summary>
		/// Returns the possible ways to separate the two segments
		/// </summary>
		public virtual DBE L(WOS first, WOS second)
		{
			// Each failing check adds an XOS naming the ordered pair and the list to constrain,
			// giving zero to four options.
			IES options = new IES(4);
			if (!firstList.S(second.I(), first))
			{
				options.M(new XOS(first, second.I(), firstList));
			}
			if (!firstList.S(first, second.T()))
			{
				options.M(new XOS(second.T(), first, firstList));
			}
			if (!secondList.S(first.I(), second))
			{
				options.M(new XOS(second, first.I(), secondList));
			}
			if (!secondList.S(second, first.T()))
			{
				options.M(new XOS(first.T(), second, secondList));
			}
			return options;
		}

		/// <summary>
		/// Separates the two segments if there is exactly one way to do so
		/// </summary>
		protected virtual bool P(WOS first, WOS second)
		{
			DBE options = L(first, second);
			XOS option;
			// Two or more options leave the pair for a later pass.
			switch (options.Count)
			{
				case 1:
					option = (XOS) options.NS(0);
					option.S();
					return true;
				case 0:
					System.Console.Error.WriteLine("ERROR: No Possibilities to separate Segments: " + first + " " + second);
					break;
			}
			return false;
		}
		private void P()
		{
			DOS matrix = new DOS(firstList.K(), secondList.K());
			HDC.T(this, 3, "Init Dependency Matrix");
			MBE firstSegments = new MBE();
			MBE secondSegments = new MBE();
			// Indexed by segment.L(), so indices must stay below each list's K(); reset per group
			// so a segment is collected once per group.
			bool[] secondSeen = new bool[secondList.K()];
			bool[] firstSeen = new bool[firstList.K()];

			QSC groups = constraintGraph.J();
			while (groups.O)
			{
				ZSC group = groups.FE();
				firstSegments.Clear();
				secondSegments.Clear();
				for (int i = 0; i < secondSeen.Length; i++)
				{
					secondSeen[i] = false;
				}
				for (int i = 0; i < firstSeen.Length; i++)
				{
					firstSeen[i] = false;
				}
				YBE edges = group.S();
				while (edges.O)
				{
					KSE node = edges.PE.O;
					WOS segment = secondList.S(node);
					if (!secondSeen[segment.L()])
					{
						secondSegments.M(segment);
						secondSeen[segment.L()] = true;
					}
					segment = firstList.S(node);
					if (!firstSeen[segment.L()])
					{
						firstSegments.M(segment);
						firstSeen[segment.L()] = true;
					}
					edges.G();
				}
				// Marks every first-list segment of the group dependent on every second-list one;
				// sources on first segments 0 and 2 and second segment 1 set cells [0][1] and
				// [2][1].
				HG firstIt = firstSegments.HE();
				while (firstIt.I)
				{
					WOS first = (WOS) firstIt.Z();
					HG secondIt = secondSegments.HE();
					while (secondIt.I)
					{
						WOS second = (WOS) secondIt.Z();
						matrix.S(first.L(), second.L(), 1);
					}
				}
				groups.G();
			}

			// Segments meeting at a graph node are cleared to 0, so they never get a dependency
			// edge.
			REE nodes = constraintGraph.Q().IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				matrix.S(firstList.S(node).L(), secondList.S(node).L(), 0);
				nodes.G();
			}

			// Drops edges from an earlier call so T() can run again.
			YBE oldEdges = dependencyGraph.ZS();
			oldEdges.EE();
			while (oldEdges.O)
			{
				ABE edge = oldEdges.PE;
				dependencyGraph.ME(edge);
				oldEdges.W();
			}

			HG firstSegmentIt = firstList.M();
			while (firstSegmentIt.I)
			{
				WOS first = (WOS) firstSegmentIt.Z();
				HG secondSegmentIt = secondList.M();
				while (secondSegmentIt.I)
				{
					WOS second = (WOS) secondSegmentIt.Z();
					if (matrix.S(first.L(), second.L()) == 1)
					{
						dependencyGraph.ZE(first.M(), second.M());
					}
				}
			}

			// Edges of pairs the lists already separate are removed.
			YBE dependencies = dependencyGraph.ZS();
			while (dependencies.O)
			{
				ABE edge = dependencies.PE;
				WOS source = S(edge.O);
				WOS target = S(edge.G);
				if (S(source, target))
				{
					dependencyGraph.ME(edge);
				}
				dependencies.G();
			}

			HDC.T(this, 3, "Check for simple Extensions");
			// Passes repeat while one resolved a pair, since an applied separation changes what
			// L() checks and may leave another pair one option; a pass resolving nothing ends the
			// loop.
			bool changed = true;
			while (changed)
			{
				changed = false;
				YBE cursor = dependencyGraph.ZS();
				while (cursor.O)
				{
					ABE edge = cursor.PE;
					WOS source = S(edge.O);
					WOS target = S(edge.G);
					if (P(source, target))
					{
						changed = true;
						dependencyGraph.ME(edge);
					}
					cursor.G();
				}
			}
		}
		/// <summary>
		/// Each segment gets a new dependency node, stored on the segment and in segmentMap so both
		/// directions map.
		/// </summary>
		private void S(KOS list)
		{
			HG segments = list.M();
			while (segments.I)
			{
				WOS segment = (WOS) segments.Z();
				KSE node = dependencyGraph.IE();
				segment.S(node);
				segmentMap.H(node, segment);
			}
		}
		public virtual string R()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			result.Append("Dependencies: ");
			JU pairs = L().JE();
			while (pairs.O)
			{
				WOS[] pair = (WOS[]) pairs.SE;
				result.Append(pair[0] + " -> " + pair[1] + "\n");
				pairs.G();
			}
			return result.ToString();
		}
		private void S()
		{
			S(firstList, secondList);
			S(secondList, firstList);
		}

		/// <summary>
		/// Sets the ends of the segments of one list to the segments of the other list
		/// </summary>
		private void S(KOS list, KOS other)
		{
			HG segments = list.M();
			while (segments.I)
			{
				WOS segment = (WOS) segments.Z();
				// The other list's segments holding this segment's first node and, after EE(), its
				// last node become its two ends.
				JU nodes = segment.J().JE();
				KSE firstNode = (KSE) nodes.SE;
				nodes.EE();
				KSE lastNode = (KSE) nodes.SE;
				segment.S(other.S(firstNode), other.S(lastNode));
			}
		}

		/// <summary>
		/// Returns the total length of the edges in both directions
		/// </summary>
		public static int S(KGS graph, KOS first, KOS second)
		{
			// An edge flagged bdb adds target minus source position on the first list, one flagged
			// bdc the same on the second, so an edge with both flags counts twice; source 3 and
			// target 7 add 4.
			int total = 0;
			YBE edges = graph.Q().ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (graph.SE(edge).P(SGS.bdb))
				{
					WOS source = first.S(edge.O);
					WOS target = first.S(edge.G);
					total = total + target.Q() - source.Q();
				}
				if (graph.SE(edge).P(SGS.bdc))
				{
					WOS source = second.S(edge.O);
					WOS target = second.S(edge.G);
					total = total + target.Q() - source.Q();
				}
				edges.G();
			}
			return total;
		}
	}
}
