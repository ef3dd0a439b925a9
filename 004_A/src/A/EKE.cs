namespace A
{
	/// <summary>
	/// Sorts the nodes of each layer with a configurable comparer.
	/// </summary>
	public class EKE:MTE
	{
		private System.Collections.IComparer comparer;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="EKE"/> class without a comparer.
		/// </summary>
		public EKE():this((System.Collections.IComparer) null)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="EKE"/> class with the specified comparer.
		/// </summary>
		/// <param name="comparer">The comparer used to sort the nodes of each layer.</param>
		public EKE(System.Collections.IComparer comparer)
		{
			EC = comparer;
		}

		/// <summary>
		/// Gets or sets the <see cref="System.Collections.IComparer"/> that is used to sort the nodes of each layer.
		/// </summary>
        public virtual System.Collections.IComparer EC {get { return comparer; }set { comparer = value; }}

		/// <summary>
		/// Sorts the nodes of each layer.
		/// </summary>
		/// <param name="graph">The graph to be laid out.</param>
		/// <param name="layers">The layers of the graph.</param>
		/// <param name="layoutData">The layout data of the graph.</param>
		/// <param name="itemFactory">The factory for temporary graph items.</param>
		public virtual void DS(FZE graph, WVE layers, GVE layoutData, YVE itemFactory)
		{
			for (int i = 0; i < layers.V(); i++)
			{
				// The nodes are copied into a new list and written back with D, so the layer's
				// order is changed only by that call.
				MBE nodes = new MBE(layers.R(i).Q.JE());
				nodes.XE(this.comparer);
				layers.R(i).D(nodes);
			}
		}
    }
}
