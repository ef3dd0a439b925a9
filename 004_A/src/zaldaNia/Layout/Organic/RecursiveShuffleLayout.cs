using zaldaNia.Algorithms;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout.Organic
{
	/// <summary>
	/// A layout algorithm that applies a shuffle layout recursively to the contents of each group.
	/// </summary>
	public class RecursiveShuffleLayout : LayoutStageBase
	{

		/// <summary>
		/// Creates a new instance of <see cref="RecursiveShuffleLayout"/>.
		/// </summary>
		/// <param name="core">the layout algorithm applied to the contents of each group</param>
		public RecursiveShuffleLayout(ILayoutAlgorithm core = null) : base(null)
		{
			// The core is handed to the inner group layout and not to the base class, so
			// CoreLayout of this stage stays null until it is set.
			if (core == null)
			{
				core = new ShuffleLayout();
			}
			recursiveGroupLayout = new RecursiveGroupLayout();
			this.ShuffleLayout = core;
		}

		/// <summary>
		/// Behaves according to the contract specified by <see cref="ILayoutAlgorithm"/>.
		/// </summary>
		/// <param name="graph">the graph to apply the layout on.</param>
		public override void ApplyLayout(LayoutGraph graph)
		{
			ILayoutAlgorithm core = CoreLayout;
			if (core != null)
			{
				core.ApplyLayout(graph);
			}
			// The group layout runs after any core layout, so each group's contents are shuffled
			// last.
			recursiveGroupLayout.ApplyLayout(graph);
		}

		/// <summary>
		/// Gets/sets a custom <see cref="IGroupBoundsCalculator"/> instance to calculate the group node bounds.
		/// </summary>
		/// <returns>the assigned group bounds calculator or null if it is not set.</returns>
		public virtual IGroupBoundsCalculator GroupBoundsCalculator
		{
			get
			{
				return recursiveGroupLayout.GroupBoundsCalculator;
			}
			set
			{
				recursiveGroupLayout.GroupBoundsCalculator = value;
			}
		}

		/// <summary>
		/// Gets/sets the layout algorithm to handle the concrete layout
		/// of the contents of each group.
		/// </summary>
		/// <remarks>
		/// By default, a <see cref="ShuffleLayout"/> is set.
		/// </remarks>
		public virtual ILayoutAlgorithm ShuffleLayout
		{
			get
			{
				return recursiveGroupLayout.CoreLayout;
			}
			set
			{
				recursiveGroupLayout.CoreLayout = value;
			}
		}

		private RecursiveGroupLayout recursiveGroupLayout;
	}
}
