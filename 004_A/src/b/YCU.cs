/*
 * Builds and prunes a graph of dependencies between the segments of two segment sets that both map
 * the same graph nodes, and measures their total edge length. The constructor links each segment
 * to the segments of the other set that hold its members. a(Yin) supplies the graph, and A() then
 * creates one dependency node per segment, calls Yb() on both sets and runs uC(). uC() adds an
 * edge for each first/second pair that shares a group but no node. It drops pairs that Pk already
 * orders, then resolves and drops pairs that have exactly one way to be separated, until nothing
 * changes.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace b
{
	internal sealed class YCU
	{
		protected Yin graph;
		
		/// <summary>
		/// Holds one node per segment of both sets; A() rebuilds it on each call.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph dependencyGraph;
		
		/// <summary>
		/// Maps each dependency node back to its segment; Y(YCq) fills it and a(RL) reads it.
		/// </summary>
		protected Rb segmentMap;
		
		protected YCq firstSegments;
		
		protected YCq secondSegments;
		
		public void a(Yin value)
		{
			graph = value;
		}

		/// <summary>
		/// Returns one two-element array per dependency edge, with the source segment first and the
		/// target segment second.
		/// </summary>
		public Yf c()
		{
			Yf dependencies = new Yf();
			
			Rq edges = dependencyGraph.fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				YCR[] pair = new YCR[]{null, null};
				pair[0] = a(edge.R);
				pair[1] = a(edge.e);
				dependencies.Add(pair);
				edges.G();
			}
			return dependencies;
		}
		
		public YCU(YCq first, YCq second)
		{
			firstSegments = first;
			secondSegments = second;
			// Must run here so that i() and d() are set on every segment before H, B or YCY's
			// event building reads them.
			uu();
		}
		
		/// <summary>
		/// Needs a(Yin) to have been called, because uC() reads graph.
		/// </summary>
		public void A()
		{
			dependencyGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			segmentMap = dependencyGraph.fY();
			this.Y(firstSegments);
			this.Y(secondSegments);
			Rf.l(this, 3, "-->> All Pair longest path");
			firstSegments.Yb();
			secondSegments.Yb();
			Rf.l(this, 3, "-->> Init Dependency Graph");
			uC();
			Rf.l(this, 5, e());
		}
		
		protected YCR a(RL node)
		{
			return (YCR) segmentMap.j(node);
		}
		
		/// <summary>
		/// A pair counts as already ordered when any one of the four Pk tests holds, two in each
		/// set, with the end segments of one segment taken from the other set.
		/// </summary>
		protected bool H(YCR first, YCR second)
		{
			if (firstSegments.Pk(first, second.i()))
			{
				return true;
			}
			if (firstSegments.Pk(second.d(), first))
			{
				return true;
			}
			if (secondSegments.Pk(second, first.i()))
			{
				return true;
			}
			if (secondSegments.Pk(first.d(), second))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Adds a YCi for each of the four placements only when the reverse Pk test fails, so the
		/// result holds zero to four open options.
		/// </summary>
		public RG B(YCR first, YCR second)
		{
			Rt options = new Rt(4);
			if (!firstSegments.Pk(second.i(), first))
			{
				options.Add(new YCi(first, second.i(), firstSegments));
			}
			if (!firstSegments.Pk(first, second.d()))
			{
				options.Add(new YCi(second.d(), first, firstSegments));
			}
			if (!secondSegments.Pk(first.i(), second))
			{
				options.Add(new YCi(second, first.i(), secondSegments));
			}
			if (!secondSegments.Pk(second, first.d()))
			{
				options.Add(new YCi(first.d(), second, secondSegments));
			}
			return options;
		}
		
		/// <summary>
		/// Applies a separation only when it is forced. With one option it calls Y() and returns
		/// true. With no option it prints an error, and with two or more it changes nothing; both
		/// return false.
		/// </summary>
		protected bool u(YCR first, YCR second)
		{
			RG options = B(first, second);
			YCi option;
			int count = options.C;
			switch (count)
			{
				case 1:
				{
					option = ((YCi) options.f(0));
					option.Y();
					return true;
				}
				
				case 0:
				{
					Ef.kU.l('Ǡ', 443).WriteLine("ERROR: No Possibilities to separate Segments: " + first + " " + second);
					break;
				}
			}
			return false;
		}

		private void uC()
		{
			YCb matrix = new YCb(firstSegments.f(), secondSegments.f());
			Rf.l(this, 3, "Init Dependency Matrix");
			Yf firstList = new Yf();
			Yf secondList = new Yf();
			// Flags indexed by A() keep each segment to one entry per group list; they are cleared
			// at the start of every group.
			bool[] secondSeen = new bool[secondSegments.f()];
			bool[] firstSeen = new bool[firstSegments.f()];
			YfY groups = graph.A();
			while (groups.h)
			{
				YfR group = groups.hd();
				firstList.Clear();
				secondList.Clear();
				int n;
				for (n = 0; n < secondSeen.Length; n++)
				{
					secondSeen[n] = false;
				}
				for (n = 0; n < firstSeen.Length; n++)
				{
					firstSeen[n] = false;
				}
				Rq members = group.Q();
				while (members.h)
				{
					RL node = members.S.R;
					YCR segment = secondSegments.jD(node);
					if (!secondSeen[segment.A()])
					{
						secondList.Add(segment);
						secondSeen[segment.A()] = true;
					}
					segment = firstSegments.jD(node);
					if (!firstSeen[segment.A()])
					{
						firstList.Add(segment);
						firstSeen[segment.A()] = true;
					}
					members.G();
				}
				// Marks every first/second segment pair that occurs in the same group as a
				// candidate dependency.
				Rk firstCursor = firstList.y();
				while (firstCursor.H)
				{
					YCR first = ((YCR) firstCursor.M());
					Rk secondCursor = secondList.y();
					while (secondCursor.H)
					{
						YCR second = ((YCR) secondCursor.M());
						matrix.p(first.A(), second.A(), 1);
					}
				}
				groups.G();
			}
			// A pair whose segments hold a common node is cleared again.
			RR nodes = graph.p().fu();
			while (nodes.h)
			{
				RL node = nodes.d;
				matrix.p(firstSegments.jD(node).A(), secondSegments.jD(node).A(), 0);
				nodes.G();
			}
			// Removes leftover edges before the new ones are added.
			Rq oldEdges = this.dependencyGraph.fp();
			oldEdges.v();
			while (oldEdges.h)
			{
				Yh oldEdge = oldEdges.S;
				this.dependencyGraph.e(oldEdge);
				oldEdges.n();
			}
			Rk firstAll = firstSegments.Yq();
			while (firstAll.H)
			{
				YCR first = ((YCR) firstAll.M());
				Rk secondAll = secondSegments.Yq();
				while (secondAll.H)
				{
					YCR second = ((YCR) secondAll.M());
					if (matrix.Pf(first.A(), second.A()) == 1)
					{
						this.dependencyGraph.o(first.l(), second.l());
					}
				}
			}
			Rq separated = this.dependencyGraph.fp();
			while (separated.h)
			{
				Yh edge = separated.S;
				YCR source = a(edge.R);
				YCR target = a(edge.e);
				// Pairs that Pk already orders need no dependency.
				if (H(source, target))
				{
					this.dependencyGraph.e(edge);
				}
				separated.G();
			}
			Rf.l(this, 3, "Check for simple Extensions");
			// Repeats passes because applying one forced separation can leave another pair with a
			// single option; stops after a pass that resolves nothing.
			bool changed = true;
			while (changed)
			{
				changed = false;
				Rq edges = this.dependencyGraph.fp();
				while (edges.h)
				{
					Yh edge;
					YCR source, target;
					edge = edges.S;
					source = a(edge.R);
					target = a(edge.e);
					if (u(source, target))
					{
						this.dependencyGraph.e(edge);
						changed = true;
					}
					edges.G();
				}
			}
		}
		
		/// <summary>
		/// Stores each new node on its segment and in segmentMap, so that a(RL) can map it back.
		/// </summary>
		private void Y(YCq segments)
		{
			Rk cursor = segments.Yq();
			while (cursor.H)
			{
				YCR segment = ((YCR) cursor.M());
				RL node = this.dependencyGraph.p();
				segment.a(node);
				segmentMap.j(node, segment);
			}
		}
		
		public string e()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("Dependencies: ");
			Yk cursor = c().v();
			while (cursor.h)
			{
				YCR[] pair = ((YCR[]) cursor.U);
				builder.Append(pair[0] + " -> " + pair[1] + "\n");
				cursor.G();
			}
			return builder.ToString();
		}
		
		private void uu()
		{
			p(firstSegments, secondSegments);
			p(secondSegments, firstSegments);
		}

		/// <summary>
		/// Takes the member nodes read from the cursor before and after v() and stores the segments
		/// of others that contain them as this segment's start and end.
		/// </summary>
		private void p(YCq segments, YCq others)
		{
			Rk cursor = segments.Yq();
			while (cursor.H)
			{
				YCR segment = ((YCR) cursor.M());
				Yk members = segment.m().v();
				RL start = ((RL) members.U);
				members.v();
				RL end = ((RL) members.U);
				segment.B(others.jD(start), others.jD(end));
			}
		}

		/// <summary>
		/// An edge flagged Yia.X adds target position minus source position in first, and an edge
		/// flagged Yia.G does the same in second; an edge with both flags adds both. Positions 2
		/// and 5 add 3, while 5 and 2 subtract 3.
		/// </summary>
		public static int Y(Yin graph, YCq first, YCq second)
		{
			int total = 0;
			Rq edges = graph.p().fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				if (graph.yu(edge).Wx(Yia.X))
				{
					YCR source = first.jD(edge.R);
					YCR target = first.jD(edge.e);
					total = total + target.k() - source.k();
				}
				if (graph.yu(edge).Wx(Yia.G))
				{
					YCR source = second.jD(edge.R);
					YCR target = second.jD(edge.e);
					total = total + target.k() - source.k();
				}
				edges.G();
			}
			return total;
		}
	}
}
