using System;

namespace A
{
	/// <summary>
	/// Layout stage that selects the layouter to apply from the data provider
	/// registered under <i>LAYOUTER_DPKEY</i> and delegates the layout to it.
	/// </summary>
	public class LayoutMultiplexer:KY
	{
	    /// <summary>Data provider key that is used to look up the layouter for the nodes of the graph.</summary>	
	    public static readonly System.Object LayouterDpKey =  "y.layout.LayoutMultiplexer.LAYOUTER_DPKEY";
	    
		///<inheritdoc/>
		public override bool IV(JBG graph) {
			{
				return !(graph == null);
			}
		}
		
        ///<inheritdoc/>
		public override void MV(JBG graph) {
			{
				 NTG layouter = this.GetLayouter(graph);
				// With no layouter, the graph is left unchanged.
				if (layouter != null) {
					layouter.MV(graph);
				}
			}
		}
		
		/// <summary>Reads the layout algorithm which is to be applied from the layout data provider.</summary>
		/// <param name="graph">The graph to be layouted.
		/// </param>
		/// <returns> The layout algorithm from the layout data provider. If the given data provider is null
		/// or no appropriate stage is found, the default implementation is returned.
		/// </returns>
  	    protected  virtual NTG GetLayouter(JBG graph) {
			{
				 NTG layouter = null;
				 YSG dataProvider = graph.HG(LayouterDpKey);
				if (dataProvider != null) {
					{
						 FGG cursor;
						// Nodes are visited in the graph's own order and the first non-null entry
						// wins, so later nodes' layouters are ignored even when they differ.
						for(cursor  = graph.OM (); cursor.Z; cursor.R()) {
							// The cast is unchecked: a non-null value under the key that is not an
							// NTG throws InvalidCastException instead of being skipped.
							layouter = (NTG) dataProvider.J(cursor.HG);
							if (layouter != null)
								return layouter;
						}
					}
				}
				// Reached when no provider is registered or every node maps to null.
				return HJ;
			}
		}

	}

}
