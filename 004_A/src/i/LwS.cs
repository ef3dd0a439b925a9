using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	/// <summary>
	/// Basic algorithm schema. Consists of three steps:
	/// initialization, iteration, and postprocessing.
	/// </summary>
	internal class LwS : LwL
	{
		// The data to be modified during execution.
		protected LwB i;

        /// <summary>
        /// Gets or sets the data which is modified by this algorithm.
        /// </summary>
		public virtual LMQ gy() 
        {
            return i;
        }
        public virtual void a(LwB value) 
        {
            i = value;
        }

		// Invoke the algorithm.
		public virtual void DG(LwB data) 
        {
			// The default run hands the work to the data object itself.
			data.y();
		}

		
		public virtual Lwa U() 
        {
			return new Lwa(this);
		}

		/// <summary>
		/// A new state is always bound to this algorithm, and the given data is passed on before
		/// the state is returned.
		/// </summary>
		public virtual Lwa a(LwQ data) 
        {
		    Lwa result = new Lwa(this);
 			result.DF(data);
			return result;
		}

		public virtual void a(Lwa state) 
        {
			state.r();
		}
	}
}
