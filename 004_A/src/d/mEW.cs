namespace d
{
	using IR = zaldaNia.jalsaTro.Algorithms.IR;
	using RX = zaldaNia.jalsaTro.Algorithms.RX;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	/// <summary>
	/// Abstract base class for SubgraphIterationImplementations.
	/// </summary>
	internal abstract class mEW
	{
		/// <summary>
		/// the graph on which we want to operate </summary>
		internal zaldaNia.jalsaTro.Algorithms.Graph R;

		/// <summary>
		/// init the additional parameters needed for the subclass sorting traversal order.
		/// to be implemented in subclasses </summary>
		protected abstract void Cf();

		/// <returns> a cursor that enumerates the neighbours of node </returns>
		internal abstract IR Ho(RX node);

		/// <returns> a cursor that enumerates all the nodes of the graph holding
		/// this SubgraphTraversalStrategy instance </returns>
		internal abstract IR CE();

		/// <summary>
		/// empty constructor to initialize the graph later </summary>
		/// <seealso cref="U"/>
		internal mEW()
		{
		}

		/// <summary>
		/// alternative constructor; init's the instance at once.
		/// </summary>
		/// <param name="g"> on this graph the traversal should be made </param>
		internal mEW(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			// Calls the virtual U from the constructor, so a subclass's Cf runs before that
			// subclass's own constructor body.
			U(g);
		}

		/// <param name="g"> this Graph is used for all future calls to a SubgraphNavigator
		/// object to traverse this graph. </param>
		internal virtual void U(zaldaNia.jalsaTro.Algorithms.Graph g)
		{
			// The graph must be set before Cf, because subclasses read R while initialising.
			R = g;
			this.Cf();
		}
	}
}
