namespace zaldaNia.jalsaTro.Layout.Grouping
{
	/// <summary>
	/// Tracks vertical level offsets and horizontal node offsets for one level.
	/// </summary>
	internal abstract class VLS:FLS
	{
		protected double aei;
		protected double T;
		protected double K;
		protected double F;
		protected double V;
		private double nextLevelPosition;
		private double nextNodePosition;
		private UBE nodes;
		
		public abstract RY VE(double first, double second);
		
		public abstract double AE(double first, double second);
		
		public abstract double IE(double first, double second);

		protected double aej = 10;
		protected double aek = 20;
		
		protected double R = 10;
		
		public VLS()
		{
			S();
		}
		
		///<inheritdoc cref="FLS.RE"/>
		public virtual double RE()
		{
			int counter = BE();
			if (counter < 1)
				return T;
			return T + K + (counter - 1) * R;
		}
		///<inheritdoc cref="FLS.LE"/>
		public virtual double LE()
		{
			int counter = BE();
			if (counter < 1)
				return aei;
			return aei + aek + (counter - 1) * aej;
		}
		///<inheritdoc cref="FLS.KE"/>
		public virtual double KE()
		{
			int counter = BE();
			if (counter < 1)
				return T;
			return T + K + (counter - 1) * R + F;
		}
		///<inheritdoc cref="FLS.TE"/>
		public virtual double TE()
		{
			int counter = BE();
			if (counter < 1)
				return aei;
			// Like LE, this uses aej as the per-node step, then adds V.
			return aei + aek + (counter - 1) * aej + V;
		}
		

		///<inheritdoc cref="FLS.S"/>
		public virtual void S()
		{
			nextLevelPosition = T + K;
			nextNodePosition = aei + aek;
		}

		///<inheritdoc cref="FLS.PE"/>
		public virtual double PE()
		{
			// Returns the current level position, then moves it forward by R.
			double vv = nextLevelPosition;
			nextLevelPosition += R;
			return vv;
		}
		
		///<inheritdoc cref="FLS.NE"/>
		public virtual double NE()
		{
			double vv = nextNodePosition;
			nextNodePosition += aej;
			return vv;
		}
		
		public virtual void O(double value)
		{
			K = value;
			this.S();
		}
		
		public virtual void D(double value)
		{
			aek = value;
			this.S();
		}
		
		public virtual void U(double value)
		{
			T = value;
			this.S();
		}
		
		/// <summary>
		/// Sets both the spacing R and the trailing offset F.
		/// </summary>
		public virtual void W(double value)
		{
			R = F = value;
			this.S();
		}
		
		public virtual void G(double value)
		{
			F = value;
			this.S();
		}
		
		public virtual void M(double value)
		{
			aei = value;
			this.S();
		}
		
		/// <summary>
		/// Sets both the node step aej and V.
		/// </summary>
		public virtual void H(double value)
		{
			aej = V = value;
			this.S();
		}
		
		public virtual void J(double value)
		{
			V = value;
			this.S();
		}
		
		///<summary> Adds an ABE to this level.</summary>
		///<param name="edge"> the ABE which should be added.</param>
		public virtual void EE(ABE edge)
		{
			CE().I(edge);
		}
		///<summary> Returns the number of nodes contained in this level.</summary>
		///<returns> the number of nodes contained in this level.</returns>
		public virtual int BE()
		{
			if (nodes == null)
				return 0;
			return nodes.Count;
		}
		///<summary> Gets the list containing the nodes of this level.</summary>
		///<returns> the list containing the nodes of this level.</returns>
		public virtual UBE CE()
		{
			if (nodes == null)
				nodes = new UBE();
			// lazy initialization
			return nodes;
		}
		///<summary> Returns a RY containing this level's minimum and maximum bounds.</summary>
		///<returns> the bounds for this level.</returns>
		public virtual RY FE(double first, double second)
		{
			return new RY(AE(first, second), IE(first, second));
		}
		///<summary> Puts an ABE into this level</summary>
		///<param name="edge"> the ABE to put to this level.</param>
		public virtual void SE(ABE edge)
		{
			CE().V(edge);
		}
	}
}
