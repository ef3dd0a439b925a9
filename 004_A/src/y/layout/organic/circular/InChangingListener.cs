using System;

namespace y.layout.organic.circular
{
	/// <summary>
	/// A NodeLayoutListener for propagating layout changes to a
	/// separation algorithm.
	/// </summary>
	internal class InChangingListener : NodeLayoutListener
	{
		/// <summary>
		/// cached reference to the used separation algorithm
		/// </summary>
		private SeparationAlgorithm algorithm;
		//---------------------------------------------------------------------------
		/// <summary>
		/// Creates a new InChangingListener instance.
		/// </summary>
		public InChangingListener(SeparationAlgorithm algorithm)
		{
			this.algorithm = algorithm;
		}

		public virtual void nodeLayoutChanged(NodeLayoutEvent e)
		{
			// Added and Changed report the node's new position, so it is registered in its new
			// cell.
			if (e.Type == NodeLayoutEventType.Added || e.Type == NodeLayoutEventType.Changed)
			{
				Node node = (Node) e.Source;
				LayoutGraph graph = (LayoutGraph) node.Graph;
				algorithm.placed(node, graph.getLayout(node));
			}
			// Changing arrives before the move while the layout still holds the old position, so
			// the node is removed from its old cell.
			if (e.Type == NodeLayoutEventType.Changing)
			{
				Node node = (Node) e.Source;
				LayoutGraph graph = (LayoutGraph) node.Graph;
				algorithm.uplaced(node, graph.getLayout(node));
			}
		}
	}
}
