/*
 * Holds one set of timing counters and layout measures as public integer fields. Add totals
 * another instance into this one, field by field, so a fresh instance can accumulate many runs.
 * ToString prints every field as an indented report.
 */
using System.Text;

namespace zaldaNia.braraRex.Algorithms {
	/// <summary>
	/// All fields start at zero, so a new instance is an empty accumulator that nothing resets
	/// later.
	/// </summary>
	sealed class PerformanceInstance {
		/// <summary>
		/// The report's indentation nests the timings: embedder, layout and compaction sit under
		/// total, and so on. Nothing checks that the sub-times add up to their parent.
		/// </summary>
		public int totalTime;
		public int embedderTime;
		public int subgraphTime;
		public int routingTime;
		public int reroutingTime;

		public int layoutTime;
		public int compactionTime;
		public int compactionPreprocessingTime;

		public int compactionMainTime;
		public int compactionMainInitTime;
		public int compactionMainHeuristicsTime;
		public int compactionMainMainTime;
		public int compactionMainPostTime;

		public int compactionPostprocessingTime;

		/// <summary>
		/// Layout measures are also summed by Add, so after totaling, width and height are sums
		/// rather than maxima (for example 10 plus 15 gives 25).
		/// </summary>
		public int crossings;
		public int bends;
		public int edgeLength;
		public int width;
		public int height;
		public int nonSubgraphDirectedEdges;
		public int nonSubgraphUndirectedEdges;


		/// <summary>
		/// Uses plain int addition, so an overflowing total wraps silently in the default unchecked
		/// context. A null argument throws, and adding an instance to itself doubles every field.
		/// </summary>
		public void Add(PerformanceInstance instance) {
			totalTime += instance.totalTime;
			embedderTime += instance.embedderTime;
			subgraphTime += instance.subgraphTime;
			routingTime += instance.routingTime;
			reroutingTime += instance.reroutingTime;
			layoutTime += instance.layoutTime;
			compactionTime += instance.compactionTime;
			compactionPreprocessingTime += instance.compactionPreprocessingTime;
			compactionMainTime += instance.compactionMainTime;
			compactionMainInitTime += instance.compactionMainInitTime;
			compactionMainHeuristicsTime += instance.compactionMainHeuristicsTime;
			compactionMainMainTime += instance.compactionMainMainTime;
			compactionMainPostTime += instance.compactionMainPostTime;
			compactionPostprocessingTime += instance.compactionPostprocessingTime;
			bends += instance.bends;
			crossings += instance.crossings;
			edgeLength += instance.edgeLength;
			width += instance.width;
			height += instance.height;
			nonSubgraphDirectedEdges += instance.nonSubgraphDirectedEdges;
			nonSubgraphUndirectedEdges += instance.nonSubgraphUndirectedEdges;
		}

		/// <summary>
		/// Each nesting level adds two spaces, and every line ends with "\n" whatever the platform.
		/// </summary>
		public override string ToString() {
			StringBuilder str = new StringBuilder();
			str.Append("Total time: " + totalTime + "\n");
			str.Append("  Embedder time: " + embedderTime + "\n");
			str.Append("    Subgraph time: " + subgraphTime + "\n");
			str.Append("    Routing time: " + routingTime + "\n");
			str.Append("    Rerouting time: " + reroutingTime + "\n");
			str.Append("  Layout time: " + layoutTime + "\n");
			str.Append("  Compaction time: " + compactionTime + "\n");
			str.Append("    preprocessing: " + compactionPreprocessingTime + "\n");
			str.Append("    main: " + compactionMainTime + "\n");
			str.Append("      init: " + compactionMainInitTime + "\n");
			str.Append("      heur: " + compactionMainHeuristicsTime + "\n");
			// This second "main" label is for compactionMainMainTime; only its deeper indent tells
			// it apart from compactionMainTime.
			str.Append("      main: " + compactionMainMainTime + "\n");
			str.Append("      post: " + compactionMainPostTime + "\n");
			str.Append("    postprocessing: " + compactionPostprocessingTime + "\n");
			str.Append("Crossings: " + crossings + "\n");
			str.Append("Bends: " + bends + "\n");
			str.Append("Total Edge Length: " + edgeLength + "\n");
			str.Append("Width: " + width + "\n");
			str.Append("Height: " + height + "\n");
			str.Append("NonSubgraphDirectedEdges: " + nonSubgraphDirectedEdges + "\n");
			str.Append("NonSubgraphUndirectedEdges: " + nonSubgraphUndirectedEdges + "\n");
			return str.ToString();
		}

	}
}
