namespace A
{
	/// <summary>
	/// Describes the label information that is needed by the free label placement
	/// of the hierarchic layout.
	/// </summary>
	internal class UKS : EAE
	{
		public const sbyte aiu = 0;
		
		public const sbyte aiv = -1;
		
		public const sbyte aiw = 1;
		
		public const sbyte aix = 2;
		
		public const sbyte R = -2;

		private object owner;
		private int labelIndex;
		private sbyte preference;
		private int layer;
		/// <summary>
		/// The layer defaults to 0.
		/// </summary>
		public UKS(sbyte preference, object owner, int labelIndex) : this(preference, owner, labelIndex, 0)
		{
		}

		private int count = 1;

		/// <summary>
		/// Creates one instance of this data provider type for a label
		/// of a graph element with a specific placement preference.
		/// </summary>
		/// <param name="preference">an indicator for the preferred placement direction.</param>
		/// <param name="owner">the owner of this label.</param>
		/// <param name="labelIndex">the index of the label.</param>
		/// <param name="layer">the index of the layer of the owner.</param>
		public UKS(sbyte preference, object owner, int labelIndex, int layer)
		{
			this.owner = owner;
			this.labelIndex = labelIndex;
			this.preference = preference;
			this.layer = layer;
		}

		/// <summary>
		/// Returns the id of the layer for node that owns this label.
		/// </summary>
		/// <returns>the layer id.</returns>
		public virtual int L()
		{
			return layer;
		}

		/// <summary>
		/// Values below 1 are clamped to 1, so the count is never less than one.
		/// </summary>
		public virtual int Q
		{
			get
			{
				return count;
			}
			set
			{
				if (value < 1)
				{
					count = 1;
				}
				else
				{
					count = value;
				}
			}
		}

		/// <summary> Returns the placement preference flags this instance was initialized
		/// with.
		/// </summary>
		public virtual sbyte T()
		{
			return preference;
		}

		/// <summary> Returns the label owner this instance was initialized with.</summary>
		public virtual object S()
		{
			return owner;
		}

		/// <summary> Returns the label index this instance was initialized with.</summary>
		public virtual int P()
		{
			return labelIndex;
		}
	}
}
