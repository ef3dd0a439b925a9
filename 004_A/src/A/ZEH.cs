using n5.H.J.L.ZZ;

namespace A
{

	/// <summary>
	/// Summary description for SequenceEdgeLayouter.
	/// </summary>
	public class ZEH : OP
	{
		private UQ layouter;

		private DOH labelLayouter;

		/// <summary>
		/// Initializing constructor that uses a <see cref="T:EGH" /> layouter for
		/// the effective layout calculation.
		/// </summary>
		public ZEH()
			: this(new EGH())
		{
		}

		/// <summary>
		/// Initializing constructor that uses the given layout algorithm for the
		/// effective layout calculation.
		/// </summary>
		/// <param name="layouter">The layouter.</param>
		public ZEH(UQ layouter)
		{
			// This must be created before WEN is assigned below, because the WEN setter writes
			// through labelLayouter and would otherwise throw a NullReferenceException.
			labelLayouter = new DOH();
			WEN = layouter;
		}

		/// <summary>
		/// Determines whether this instance can layout the given graph.
		/// </summary>
		/// <param name="graph">The graph that should be checked.</param>
		/// <returns>
		/// 	<c>true</c> if this instance can layout the specified graph; otherwise, <c>false</c>.
		/// </returns>
		public override bool OU(WEN graph)
		{
			// A null graph is rejected here rather than passed on to ZZ.OU.
			if (graph == null)
			{
				return false;
			}
			if (ZZ != null && !ZZ.OU(graph))
			{
				return false;
			}
			// Without an inner algorithm there is nothing to run, so a null WEN makes any graph
			// unsupported.
			return WEN != null;
		}

		/// <summary>
		/// This method is called before the layout is applied to allow potential
		/// but necessary preprocessing of the graph, layout configuration etc.
		/// </summary>
		/// <param name="graph">The graph to be layouted.</param>
		public override void KU(WEN graph)
		{
			if (ZZ != null)
			{
				ZZ.KU(graph);
			}
			// This runs after ZZ.KU, and it also runs when ZZ is null.
			labelLayouter.KU(graph);
		}

		/// <summary>
		/// The label placer that is used to place the edge labels.
		/// </summary>
		/// <returns>
		/// The current <see cref="T:XOH" /> instance.
		/// </returns>
		public virtual XOH CT
		{
			get
			{
				return labelLayouter.CT;
			}
			set
			{
				labelLayouter.CT = value;
			}
		}

		/// <summary>
		/// The layout algorithm that will be applied by this layouter.
		/// </summary>
		/// <returns>
		/// The current layout algorithm that is used.
		/// </returns>
		/// <remarks>
		/// Any other layout algorithm can be provided using this property.
		/// </remarks>
		public virtual UQ WEN
		{
			get
			{
				// The inner algorithm is held only by the label layouter, so this property and
				// labelLayouter always agree.
				return labelLayouter.ZZ;
			}
			set
			{
				labelLayouter.ZZ = value;
			}
		}
	}
}
