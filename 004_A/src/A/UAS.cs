using System;
namespace A
{
	/// <summary>
	/// A superclass for LayoutStages that divide their work between a number of
	/// subordinate LayoutStages depending on topological or geometric aspects.
	/// </summary>
	internal abstract class UAS : GNS
	{
		/// <summary>
		/// Construct the default implementation.
		/// </summary>
		protected UAS()
		{
		}

		/// <summary>
		/// Delivers the composite stage responsible for a given node and view.
		/// </summary>
		/// <param name="node">The node to have its position updated.</param>
		/// <param name="vas">The View Data Object.</param>
		/// <returns>The stages responsible for the
		///  new center coordinate of the given node.
		///  May return <c>null</c> if this is not desired.
		/// </returns>
		protected abstract DBE PE(UIS node, VAS vas);


		public virtual OZS NE(UIS node, VAS vas, GZS map)
		{
			DBE cstages = PE(node, vas);
			if (cstages != null)
			{
				// Sub-stages run only if the collection exists and G is false. The force from each
				// one is accumulated into map, and amap is reset with J() before each stage.
				if (!cstages.G)
				{
					GZS amap = new QDS();
					for (int i = 0;i < cstages.Count;i++)
					{
						GNS ms = (GNS) cstages.NS(i);
						amap.J();
						map.H(ms.NE(node, vas, amap));
					}
				}
			}
			return map;
		}
	}
}
