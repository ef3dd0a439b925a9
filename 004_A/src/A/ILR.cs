using System;

namespace A
{
	
	/// <summary> A class representing pairs of an OLR and a
	/// <see cref="WLR">WLR</see> layout data instance.
	/// This class is intended for use with data providers for the partial
	/// layout; it is a simple key data structure that allows to provide
	/// OLR instances with certain placements and groups of nodes per layout.
	/// Note that the results of <see cref="Equals"/> and
	/// <see cref="GetHashCode"/> for different instances of this class become
	/// invalid once an attribute of a contained element has changed.
	/// </summary>
	public class ILR
	{
		private KRA pairs;
		private readonly bool grouping;

		#region CONSTRUCTORS

		/// <summary>Constructs a new pair for the given OLR and layout data.
	    /// </summary>
		/// <param name="element">the OLR</param>
		/// <param name="data">the layout data for the OLR</param>
		internal ILR(OLR element, WLR data)
		{
			this.pairs = new KRA();
			// A single pair, with the grouping flag left false.
			this.pairs.K(new ILR.MLR(element, data));
			this.grouping = false;
		}


		/// <summary> Constructs a new instance for a group of OLR elements,
		/// pairing each layout data instance with each element.
		/// 
		/// </summary>
		/// <param name="elements"> OLR instances.
		/// 
		/// </param>
		/// <param name="data"> The <see cref="WLR">WLR</see> instances to pair with each of
		/// the given elements.
		/// </param>
		internal ILR(DRA elements, DRA data)
		{
			this.pairs = new KRA();
			QE enumerator = data.YR();
			
			// Every data item is paired with every element, giving data count times element count
			// pairs. With 2 data items and 3 elements there are 6 pairs.
			while (enumerator.J)
			{
				WLR pol = (WLR) enumerator.T();
				QE elementEnumerator = elements.YR();
				
				while (elementEnumerator.J)
				{
					OLR cElem = (OLR) elementEnumerator.T();
					this.pairs.K(new ILR.MLR(cElem, pol));
				}
			}

			// The pairs list is passed to WOL.L after all pairs are added, before the instance is
			// used.
			WOL.L(this.pairs);
			this.grouping = true;
		}

		#endregion

		#region PROPERTIES

		/// <summary> Provides for an unmodifiable collection of the
		/// element and data pairs held by this instance.
		/// 
		/// </summary>
		/// <returns> An unmodifiable collection of pairs.
		/// </returns>
		public virtual DRA S
		{
			get
			{
				// The view comes from WOL.R. Callers change the pairs only through the
				// constructors.
				return WOL.R(pairs);
			}
			
		}
		/// <summary> Returns whether this pair's internal OLR collection
		/// has been created as a group.
		/// 
		/// </summary>
		/// <returns> <c>true</c> if this pair's internal OLR collection
		/// has been created for a group, <c>false</c> otherwise.
		/// </returns>
		public virtual bool U
		{
			get
			{
				return grouping;
			}
			
		}
		/// <summary> Provides access to the OLR part of this data pair. Implicitly,
		/// the first OLR instance is returned if this pair has been created
		/// for a group of OLR. This can be checked using <see cref="U"/>.
		/// </summary>
		/// <returns> An OLR.
		/// </returns>
		public virtual OLR W
		{
			get
			{
				// Needs at least one pair. A group built from an empty element or data list has
				// none.
				ILR.MLR first = (ILR.MLR) pairs.UA(0);
				return first.R;
			}
			
		}
		/// <summary> Provides access to the data associated with the OLR part of this
		/// data pair. Implicitly, the first data instance is returned if
		/// this pair has been created for a group of OLR. This
		/// can be checked using <see cref="U"/>.
		/// </summary>
		/// <returns> A data object.
		/// </returns>
		public virtual WLR M
		{
			get
			{
				// Needs at least one pair, like W.
				ILR.MLR first = (ILR.MLR) pairs.UA(0);
				return first.L;
			}
			
		}

		#endregion
		
		#region SYSTEM METHODS

		/// <summary>Checks for equality between pairs. Two pairs are equal if
	    /// they are of the same type, have the same grouping flag and their
	    /// collections of element and data pairs are equal.
	    /// </summary>
	    /// <returns> <c>true</c> if <c>o</c> equals this, <c>false</c> otherwise.</returns>
        public override bool Equals(object o)
        {
            if (this == o)
            {
                return true;
            }
            else if (o == null || GetType() != o.GetType())
            {
                return false;
            }
            else
            {
                ILR pair = (ILR) o;
                // Equality depends on the grouping flag and on the pairs list. It changes when a
                // contained element's attributes change.
                return ((pair.grouping != grouping) || (pairs == null ? pair.pairs != null : !pairs.Equals(pair.pairs))) ? false : true;
            }
        }
        		
        
        public override int GetHashCode()
        {
            //  grouped top level opaque 
            //  collection
            int opaqueCode = (pairs != null) ? pairs.GetHashCode() : 0;
            //  this pairs flag...
            opaqueCode = (31 * opaqueCode) + ((grouping) ? 1 : 0);
            return opaqueCode;
        }

		#endregion
		

		/// <summary> Pair of an OLR element and its layout data, used as
		/// entry of the collection held by <see cref="ILR"/>.
		/// </summary>
		public sealed class MLR : System.IComparable
		{
			internal readonly OLR R;
			internal readonly WLR L;

			internal MLR(OLR element, WLR data)
			{
				this.R = element;
				this.L = data;
			}
			

			public OLR S
			{
				get
				{
					return R;
				}
				
			}
			
			public WLR U
			{
				get
				{
					return L;
				}
				
			}

			/// <summary>Compares by the original descriptor of the element, then by that of the data.</summary>
			public int CompareTo(object o)
			{
				// The argument is cast without a check. The element descriptors are compared first
				// and the data descriptors break ties.
				ILR.MLR omp = (ILR.MLR) o;
				int cRes = MWR.J(R.K, omp.R.K);
				
				if (cRes != 0)
				{
					return cRes;
				}
				
				return MWR.J(L.K, omp.L.K);
			}
            public override bool Equals(object o)
            {
                if (this == o)
                {
                    return true;
                }

                if ((o == null) || (GetType() != o.GetType()))
                {
                    return false;
                }

                ILR.MLR t = (ILR.MLR) o;

				// Both parts must be equal, and null matches only null.
				return 
					((L == null ? t.L != null : !L.Equals(t.L))
					 || (R == null ? t.R != null : !R.Equals(t.R)))
					? false : true;
			}
			
			
			public override int GetHashCode()
            {
                int result = (R != null) ? R.GetHashCode() : 0;
                // The hash is consistent with Equals. It combines the element hash and the data
                // hash with the factor 31.
                result = (31 * result) + ((L != null) ? L.GetHashCode() : 0);
                return result;
				
			}
		}
	}
}
