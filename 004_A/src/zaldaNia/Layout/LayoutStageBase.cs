using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Abstract base class for reusable layout stages.
	/// </summary>
	public abstract class LayoutStageBase : ILayoutAlgorithm, ILayoutStage
	{
		private ILayoutAlgorithm m_coreLayouter;

		/// <summary>
		/// Creates a new instance of LayoutStageBase with the given core layouter.
		/// </summary>
		/// <param name="coreLayouter">The layout algorithm to use for the core calculations.</param>
		public LayoutStageBase(ILayoutAlgorithm coreLayouter = null)
		{
			m_coreLayouter = coreLayouter;
		}

		/// <summary>
		/// Gets or sets the core layout algorithm for the
		/// layout problem.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This property is the main
		/// integration point for alternative layout algorithms. This makes it
		/// possible to seamlessly blend in new algorithm implementations into
		/// existing layouters and have the provided stages operate on the new
		/// resulting layouters.
		/// </para>
		/// <para>
		/// If a new core layouter is assigned the changes will not take effect
		/// until the next invocation of <see cref="ILayoutAlgorithm.ApplyLayout" />.
		/// </para>
		/// </remarks>
		public virtual ILayoutAlgorithm CoreLayout
		{
			get { return m_coreLayouter; }
			set { m_coreLayouter = value; }
		}

		/// <summary>
		/// Applies the layout to the core layout algorithm.
		/// </summary>
		protected virtual void ApplyLayoutCore(LayoutGraph graph)
		{
			// With no core layout this step does nothing, so a stage can run on its own.
			if (m_coreLayouter != null)
				m_coreLayouter.ApplyLayout(graph);
		}

		/// <summary> Performs the layout. </summary>
		public abstract void ApplyLayout(LayoutGraph graph);
	}
}
