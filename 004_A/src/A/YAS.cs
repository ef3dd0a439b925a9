using System;
namespace A
{
	/// <summary>
	/// A superclass for layout stages dividing their work between a number of
	/// subordinate LayoutStages, where the subordinate stages for a node
	/// are taken from a map stored in the graph.
	/// </summary>
	internal abstract class YAS : UAS
	{

		/// <summary>
		/// Returns the map that is used to deliver the subordinate
		/// layout stages.
		/// </summary>
		/// <param name="graph">The graph to examine.</param>
		/// <returns>The map.</returns>
		protected abstract OBE LE(FZE graph);

		/// <summary>
		/// Construct the default implementation.
		/// </summary>
		protected YAS()
		{
		}


		/// <summary>
		/// Delivers the composite stage responsible for a specific node and view.
		/// This implementation delegates to the stages indicated by the map returned
		/// by <see cref="LE"/>.
		/// </summary>
		/// <param name="node">The node to have its position updated.</param>
		/// <param name="vas">The View Data Object.</param>
		/// <returns>The stages responsible for the
		///  new center coordinate of the given node.
		/// </returns>
		protected override DBE PE(UIS node, VAS vas)
		{
			FZE ch = vas.D().KE();
			OBE stageMap = LE(ch);
			if (stageMap == null)
			{
				// When no map is stored, or a node has no entry, the shared default PAC.cdw is
				// returned instead of null.
				return PAC.cdw;
			}

			// The lookup key is the graph node IE() of the node value, not the node value itself.
			DBE stages = (DBE) stageMap.Q(node.IE());
			if (stages == null)
			{
				return PAC.cdw;
			}
			return stages;
		}
	}
}
