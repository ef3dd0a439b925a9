namespace n
{
	using zaldaNia.jalsaTro.Algorithms;


	/// <summary>
	/// A position in a <see cref="FhF"/>.
	/// </summary>
	internal sealed class FhB
	{
		/// <summary>
		/// Element that is kept at this position in list.
		/// </summary>
		internal FhW v;
		/// <summary>
		/// Reference to next <see cref="FhB"/>(FLP) object in the
		/// FhF.
		/// </summary>
		internal FhB X;
		/// <summary>
		/// Reference to previous <see cref="FhB"/>(FLP) object in the
		/// FhF.
		/// </summary>
		internal FhB d;

		internal FhB(FhW n, FhB next, FhB prev)
		{
			v = n;
			X = next;
			d = prev;
		}


        /// <summary>
        /// Returns the element stored in this position.
        /// </summary>
        /// <returns>
        /// The element stored in this position.
        /// </returns>
		internal FhW r()
		{
			return v;
		}


        /// <summary>
        /// Sets the next position in the list.
        /// </summary>
		internal void ag(FhB pos)
		{
			X = pos;
		}


		/// <summary>
		/// Sets the previous position in the list.
		/// </summary>
		internal void r(FhB pos)
		{
			d = pos;
		}


		/// <summary>
		/// Returns the next FLP.
		/// </summary>
		internal FhB i()
		{
			return X;
		}


		/// <summary>
		/// Returns the prev FLP.
		/// </summary>
		internal FhB O()
		{
			return d;
		}


		/// <summary>
		/// Removes this position from the list.
		/// </summary>
		internal void f()
		{
			// Unlinks this position by joining its neighbours; its own pointers are left
			// unchanged.
			X.r(this.d);
			d.ag(X);
		}

		
		/// <summary>
		/// Inserts the supplied FLP after this FLP into the list.
		/// </summary>
		internal void i(FhB position)
		{	
			position.ag(X);
			position.r(this);

			X.r(position);
			ag(position);
		}
		
		
        /// <summary>
        /// Inserts the supplied whole list after this FLP into the list.
        /// </summary>
		internal void ag(FhF l)
		{
			if (!l.L())
			{
				// Splices the supplied list's first to last positions in after this one. The
				// source sentinel is not reset.
				X.r(l.Y());
				l.Y().ag(X);
				this.ag(l.G());
				l.G().r(this);
			}
		}


		/// <summary>
		/// Inserts a new FLP that contains the supplied elem after this FLP.
		/// Returns the FLP that was inserted.
		/// </summary>
		internal FhB ag(FhW elem)
		{
			FhB newFLP = new FhB(elem, X, this);

			X.r(newFLP);
			ag(newFLP);
			return newFLP;
		}		
	}
}
