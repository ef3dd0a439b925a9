/*
 * Reorders the nodes inside each layer with a caller-supplied comparer, replacing each layer's
 * node order with a sorted copy.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
namespace zaldaNia.Layout.Hierarchic
{
	public class GivenSequenceSequencer : ISequencer
	{
		private IComparer<object> sequenceComparer;

		public virtual IComparer<object> SequenceComparer
		{
			get
			{
				return this.sequenceComparer;
			}
			set
			{
				this.sequenceComparer = value;
			}
		}

		public GivenSequenceSequencer(IComparer<object> sequenceComparer = null)
		{
			this.SequenceComparer = sequenceComparer;
		}

		public virtual void SequenceNodeLayers(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			for (int i = 0; i < layers.Size(); i++)
			{
				// The sort runs on a separate list, so the layer keeps its old order until
				// SetNodeOrder installs the result.
				YList yList = new YList(layers.GetLayer(i).List.Cursor());
				yList.Sort(this.sequenceComparer);
				layers.GetLayer(i).SetNodeOrder(yList);
			}
		}
	}
}
