using System;

namespace yguard.t {
	/// <summary>
	/// collects timing and quality statistics of a layout run
	/// </summary>
	internal sealed class Evaluation { 

		/// <summary>
		/// total time
		/// </summary>
		public int total;

		/// <summary>
		/// embedder time
		/// </summary>
		public int embedder;

		/// <summary>
		/// subgraph time
		/// </summary>
		public int subgraph;

		/// <summary>
		/// routing time
		/// </summary>
		public int routing;

		/// <summary>
		/// rerouting time
		/// </summary>
		public int rerouting;

		/// <summary>
		/// layout time
		/// </summary>
		public int layout;

		/// <summary>
		/// compaction time
		/// </summary>
		public int compactor;

		/// <summary>
		/// preprocessing
		/// </summary>
		public int preprocessing;

		/// <summary>
		/// main phase
		/// </summary>
		public int mainPhase;

		/// <summary>
		/// main phase initialization
		/// </summary>
		public int mainInit;

		/// <summary>
		/// main phase heuristic
		/// </summary>
		public int mainHeuristic;

		/// <summary>
		/// main phase core
		/// </summary>
		public int mainCore;

		/// <summary>
		/// main phase post step
		/// </summary>
		public int mainPost;

		/// <summary>
		/// postprocessing
		/// </summary>
		public int postprocessing;

		/// <summary>
		/// number of crossings
		/// </summary>
		public int crossings;

		/// <summary>
		/// number of bends
		/// </summary>
		public int bends;

		/// <summary>
		/// total edge length
		/// </summary>
		public int totalEdgeLength;

		/// <summary>
		/// width
		/// </summary>
		public int width;

		/// <summary>
		/// height
		/// </summary>
		public int height;

		/// <summary>
		/// directed edges not in the subgraph
		/// </summary>
		public int nonSubgraphDirectedEdges;

		/// <summary>
		/// undirected edges not in the subgraph
		/// </summary>
		public int nonSubgraphUndirectedEdges;

		/// <summary>
		/// Sums every counter of e into this instance, so several runs can be accumulated into one
		/// total. e must not be null. Sums use unchecked int arithmetic, so very large totals can
		/// wrap around to negative values.
		/// </summary>
		public void add(Evaluation e) {
			total += e.total;
			embedder += e.embedder;
			subgraph += e.subgraph;
			routing += e.routing;
			rerouting += e.rerouting;
			layout += e.layout;
			compactor += e.compactor;
			preprocessing += e.preprocessing;
			mainPhase += e.mainPhase;
			mainInit += e.mainInit;
			mainHeuristic += e.mainHeuristic;
			mainCore += e.mainCore;
			mainPost += e.mainPost;
			postprocessing += e.postprocessing;
			// Width and height are summed like the timings, so after accumulation they hold the
			// sum over runs rather than the largest extent; divide by the run count to get an
			// average.
			bends += e.bends;
			crossings += e.crossings;
			totalEdgeLength += e.totalEdgeLength;
			width += e.width;
			height += e.height;
			nonSubgraphDirectedEdges += e.nonSubgraphDirectedEdges;
			nonSubgraphUndirectedEdges += e.nonSubgraphUndirectedEdges;
		}
		
		/// <summary>
		/// Builds a multi-line report in which indentation shows nesting of phases. Embedder and
		/// compaction times sit under the total, and the compaction sub-steps sit under compaction.
		/// Each line ends with "\n" rather than Environment.NewLine.
		/// </summary>
		public override string ToString() {
			var sb = new System.Text.StringBuilder();
			sb.Append(String.Concat("Total time: ", total, "\n"));
			sb.Append(String.Concat("  Embedder time: ", embedder, "\n"));
			sb.Append(String.Concat("    Subgraph time: ", subgraph, "\n"));
			sb.Append(String.Concat("    Routing time: ", routing, "\n"));
			sb.Append(String.Concat("    Rerouting time: ", rerouting, "\n"));
			sb.Append(String.Concat("  Layout time: ", layout, "\n"));
			sb.Append(String.Concat("  Compaction time: ", compactor, "\n"));
			sb.Append(String.Concat("    preprocessing: ", preprocessing, "\n"));
			// "main" appears twice in the report. This line prints mainPhase, and the
			// deeper-indented "main" below prints mainCore, so only the indentation tells them
			// apart.
			sb.Append(String.Concat("    main: ", mainPhase, "\n"));
			sb.Append(String.Concat("      init: ", mainInit, "\n"));
			sb.Append(String.Concat("      heur: ", mainHeuristic, "\n"));
			sb.Append(String.Concat("      main: ", mainCore, "\n"));
			sb.Append(String.Concat("      post: ", mainPost, "\n"));
			sb.Append(String.Concat("    postprocessing: ", postprocessing, "\n"));
			// The quality figures are printed unindented because they are not part of the timing
			// breakdown.
			sb.Append(String.Concat("Crossings: ", crossings, "\n"));
			sb.Append(String.Concat("Bends: ", bends, "\n"));
			sb.Append(String.Concat("Total Edge Length: ", totalEdgeLength, "\n"));
			sb.Append(String.Concat("Width: ", width, "\n"));
			sb.Append(String.Concat("Height: ", height, "\n"));
			sb.Append(String.Concat("NonSubgraphDirectedEdges: ", nonSubgraphDirectedEdges, "\n"));
			sb.Append(String.Concat("NonSubgraphUndirectedEdges: ", nonSubgraphUndirectedEdges, "\n"));
			return sb.ToString();
		}
	}

}
