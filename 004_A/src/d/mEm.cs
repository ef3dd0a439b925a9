namespace d
{
	using RT = zaldaNia.jalsaTro.Algorithms.RT;
	using RU = zaldaNia.jalsaTro.Algorithms.RU;
	using RX = zaldaNia.jalsaTro.Algorithms.RX;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	using Rg = zaldaNia.jalsaTro.Algorithms.Rg;
	using RN = zaldaNia.jalsaTro.Algorithms.RN;
	using Rh = zaldaNia.jalsaTro.Algorithms.Rh;

	/// <summary>
	/// This class implements a simple non-planar graph-handler. It can be specified to the
	/// PlanarEmbedder algorithm for graphs that are not planar.
	/// </summary>
	internal sealed class mEm : Vh, mWD
	{

		/// <summary>
		/// Edges reversed during the planarization
		/// </summary>
		private RU reversedEdges;

		/// <summary>
		/// Graph given to embedder.
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		/// <summary>
		/// Asks the planarization for its graph and hands it to the base before reversing anything,
		/// so the base handler is bound to that graph first.
		/// </summary>
		public void mn(mCk createPlanarization)
		{
			graph = createPlanarization.k();

			ba(graph);

			Rg.O(0, "  Create reversed edges ...");

			Rh edgeCursor = graph.ox();
			edgeCursor.iT();

			// Visits every edge of the graph once in cursor order, passing each one to the
			// planarization.
			while (edgeCursor.D)
			{
				createPlanarization.B(edgeCursor.B);
				edgeCursor.ip();
			}

			createPlanarization.WE();
			// The cursor is reset before it is read.
			edgeCursor.iT();
			createPlanarization.d(createPlanarization.Bn(edgeCursor.B));
		}

		public RU g()
		{
			return reversedEdges;
		}

		/// <summary>
		/// Only edges reported with a false flag are recorded as reversed and also reversed in the
		/// graph; the recorded list must be reversed back later.
		/// </summary>
		protected override void n(RN X, RX e, bool flag)
		{
			if (!flag)
			{
				reversedEdges.Add(X);
				e.N.iJ(X);
			}
		}

		public mEm()
		{
			reversedEdges = new RU();
			graph = null;
		}
	}
}
