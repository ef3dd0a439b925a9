using zaldaNia.Graph;
using zaldaNia.Util;

namespace zaldaNia.Layout.Radial
{
    /// <summary>
    /// Layout stage that runs its core layouter and afterwards a tree reduction step.
    /// </summary>
	public class TreeReductionStage : AbstractLayoutStage
	{
		private TreeReducer treeReducer;

        /// <summary>
        /// Initializes a newly created object.
        /// </summary>
		public TreeReductionStage() : this(new BFT())
		{
		}

        /// <summary>
        /// Initializes a newly created object.
        /// </summary>
        /// <param name="subtreeLayouter">specifies the layouter used by the tree reduction step</param>
        public TreeReductionStage(ILayouter subtreeLayouter) : base()
		{
			this.treeReducer = new TreeReducer();
			SubtreeLayouter = subtreeLayouter;
		}

        /// <summary>
        /// Specifies whether this layout algorithm can perform a layout on the specified graph.
        /// </summary>
        /// <param name="graph">specifies the graph to test this algorithm for</param>
        /// <returns>
        /// <see langword="true"/> if this graph meets the requirements of this layout algorithm,
        /// <see langword="false"/> otherwise.
        /// </returns>
		public override bool CanDoLayout(LayoutGraph graph)
		{
		    // A missing core layouter is allowed, but the reduction step always needs a subtree
		    // layouter.
		    return graph != null
		        && (CoreLayouter == null || CoreLayouter.CanDoLayout(graph))
		        && SubtreeLayouter != null;
		}

		/// <summary>
		/// Runs the core layouter and afterwards the tree reduction step.
		/// </summary>
		public override void DoLayout(LayoutGraph graph)
		{
			// The core layouter runs first, and the tree reduction step then works on its result.
			ILayouter core = CoreLayouter;
			if (core != null)
			{
				core.DoLayout(graph);
			}
			treeReducer.DoLayout(graph);
		}

        /// <summary>
        /// Gets or sets the policy of the tree reduction step.
        /// </summary>
        public virtual IReductionPolicy ReductionPolicy
        {
            get
            {
                return treeReducer.ReductionPolicy;
            }
            set
            {
                treeReducer.ReductionPolicy = value;
            }
        }

        /// <summary>
        /// Gets or sets the layouter used by the tree reduction step.
        /// </summary>
        public virtual ILayouter SubtreeLayouter
        {
            // The value is held by the tree reducer, so this stage keeps no separate copy of its
            // own.
            get
            {
                return treeReducer.CoreLayouter;
            }
            set
            {
                treeReducer.CoreLayouter = value;
            }
        }
	}
}
