/*
 * Layout stage that runs its core layout when one is set and then applies the transformation to
 * the graph in either case. CanLayout rejects graphs without nodes.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Runs the core layout and applies a transformation to the graph afterwards.
	/// </summary>
	internal class TransformationStage : AbstractLayoutStage
	{
		private ILayoutTransformation transformation;

		public TransformationStage(ILayoutAlgorithm coreLayout, ILayoutTransformation transformation) : base(coreLayout)
		{
			this.transformation = transformation;
		}

		public TransformationStage(ILayoutTransformation transformation)
		{
			this.transformation = transformation;
		}

		public override bool CanLayout(LayoutGraph graph)
		{
			return graph.NodeCount != 0;
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			if (CoreLayout != null)
			{
				ApplyLayoutCore(graph);
			}
			// Runs after the core layout, so the transformation acts on the coordinates the core
			// layout produced.
			LayoutTransformationUtil.Apply(graph, transformation);
		}
	}
}
