using System;
namespace A
{
	/// <summary>
	/// Encapsulates all view related information about a <seealso cref="QIS"/>:
	/// the layout result, the algorithm that produced it and the queues
	/// used to control the layout process.
	/// </summary>
	internal class VAS
	{

		/// <summary>
		/// the random number generator attached to this view
		/// </summary>
		private JJC rand;
		// the time at which this view was created
		private long randseed;
		private JIS moved;  // contains the positions for the nodes of the graph
		private ZIS randmove;  // the algorithm that produced the layout
		private int iteration; // the layout was changed at this iteration
		private double quality;
		private ZDC priority;
		private ZDC priority_tmp;

		/// <summary>
		/// protected Constructor to forbid the use of the no arg constructor
		/// </summary>
		protected VAS()
		{
		}

		/// <summary>
		/// Creates a new VAS object. This Constructor initializes a random number generator
		/// with a fixed seed.
		/// </summary>
		/// <param name="d">The new layout of the graph.</param>
		/// <param name="e">The algorithm that produced the new layout.</param>
		internal VAS(JIS d, ZIS e) : this(d, e, true, true)
		{
		}

		/// <summary>
		/// Creates a new VAS object.
		/// </summary>
		/// <param name="d">The new layout of the graph.</param>
		/// <param name="e">The algorithm that produced the new layout.</param>
		/// <param name="random">specifies whether the random number generator
		/// is created with a fixed seed.
		/// </param>
		/// <param name="initpriority">Specifies whether a separate second queue is created;
		///  otherwise the second queue is the first one.</param>
		internal VAS(JIS d, ZIS e, bool random, bool initpriority)
		{

			this.moved = d;
			this.randmove = e;

			// Records the creation time with MAC.T(); G() subtracts it from the current reading,
			// so this field is the zero point for elapsed time, not a seed for the generator.
			randseed = MAC.T();
			// When random is true the generator gets the fixed seed 1337, so runs can be repeated;
			// when false the no-argument JJC constructor is used.
			if (random)
			{
				rand = new JJC(1337);
			}
			else
			{
				rand = new JJC();
			}
			this.priority = IJC.S.T();
			// With initpriority false both fields refer to the same queue, so anything added
			// through CE() is also seen through SE().
			this.priority_tmp = initpriority?IJC.R.T():this.priority;
		}

		/// <summary>
		/// Gets the algorithm this VAS Object was created from.
		/// </summary>
		/// <returns>The algorithm this VAS Object was created from.
		///
		/// </returns>
		internal virtual ZIS I()
		{
			return randmove;
		}

		/// <summary>
		/// Gets the creation time of this view.
		/// </summary>
		/// <returns> The creation time of this view.
		/// </returns>
		public virtual long Z()
		{
			return randseed;
		}

		/// <summary>
		/// Gets the quality.
		/// </summary>
		/// <returns> The quality.
		/// </returns>
		public virtual double Q()
		{
			return quality;
		}

		/// <summary>
		/// Sets the quality.
		/// </summary>
		/// <param name="q">The new quality.</param>
		internal virtual void M(double q)
		{
			quality = q;
		}

		/// <summary>
		/// Gets the <seealso cref="JIS"/> attached to this view.
		/// </summary>
		/// <returns> The <seealso cref="JIS"/> attached to this view.
		/// </returns>
		public virtual QIS D()
		{
			return moved;
		}

		/// <summary>
		/// Sets the <seealso cref="JIS"/> for this view.
		/// </summary>
		/// <param name="newResult">The new <seealso cref="JIS"/> attached to this view.</param>
		internal virtual void J(JIS newResult)
		{
			this.moved = newResult;
		}

		/// <summary>
		/// Gets the iteration in which the layout was changed.
		/// </summary>
		/// <returns> The iteration in which the layout was changed.
		/// </returns>
		public virtual int H()
		{
			return iteration;
		}

		/// <summary>
		/// Sets the iteration in which the layout was changed.
		/// </summary>
		/// <param name="iteration">The new iteration in which the layout was changed.</param>
		internal virtual void U(int iteration)
		{
			this.iteration = iteration;
		}

		/// <summary>
		/// Returns the random number generator for this view.
		/// </summary>
		/// <returns>The random number generator.
		/// </returns>
		public virtual JJC O()
		{
			return rand;
		}

		/// <summary>
		/// Returns the milliseconds since the creation of this view.
		/// </summary>
		/// <returns>The time stamp.
		/// </returns>
		public virtual long G()
		{
			// Elapsed milliseconds since construction, as long as MAC.T() returns milliseconds;
			// BIS compares this against its time limit.
			return MAC.T() - randseed;
		}

		/// <summary>
		/// Returns the layout result of this VAS object.
		/// </summary>
		/// <returns>The layout result.
		/// </returns>
		internal virtual JIS W()
		{
			return moved;
		}

		/// <summary>
		/// Passes through to the layout algorithm given at construction; throws if that algorithm
		/// was null.
		/// </summary>
		public virtual double BE()
		{
			return randmove.KE();
		}

		public virtual double EE()
		{
			return randmove.G();
		}

		/// <summary>
		/// returns the priority queue used to control the layout process
		/// </summary>
		/// <returns>the priority queue used
		/// to control the layout process
		/// </returns>
		internal virtual ZDC SE()
		{
			return priority;
		}

		/// <summary>
		/// Returns the second priority queue of this view.
		/// </summary>
		/// <returns>the second priority queue</returns>
		internal virtual ZDC CE()
		{
			return priority_tmp;
		}

		/// <summary>
		/// Releases the priority queues of this view.
		/// </summary>
		internal virtual void NE()
		{
			// Clears the first queue before the second is released; when both fields share one
			// queue, L() still runs once, through priority_tmp.
			priority = null;
			// Throws if NE() is called twice, because priority_tmp is already null after the first
			// call.
			priority_tmp.L();
			priority_tmp = null;
		}
	}
}
