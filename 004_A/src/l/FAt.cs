using l;

namespace l
{
	/// <summary>
	/// Force model that pushes a node along its current direction, scaled by a force factor.
	/// </summary>
	internal sealed class FAt : Fcv
	{
		private double forceFactor;

		/// <summary>
		/// Creates an instance with the default force factor.
		/// </summary>
		internal FAt() : this(100)
		{
		}

		/// <summary>
		/// Creates an instance with the specified force factor.
		/// </summary>
		internal FAt(double factor)
		{
			this.forceFactor = factor;
		}

		/// <summary>
		/// Getter method for the force factor.
		/// </summary>
		public double a()
		{
			return this.forceFactor;
		}

		/// <summary>
		/// Setter method for the force factor.
		/// </summary>
		public void a(double factor)
		{
			this.forceFactor = factor;
		}

		public void YW(FYc.TVd info, FYY context, FYt force)
		{
			// Zero heat or a fully fixed node (h9 of 1) produces no direction force.
			if (info.h6() == 0)
			{
				return;
			}
			if (info.h9() == 1)
			{
				return;
			}
			double root = Feg.J(info.h6(), 'R', 49);
			if (root == 0)
			{
				return;
			}
			FYW direction = info.h7();
			if (direction.eu())
			{
				return;
			}
			force.Yq(direction.ex(), direction.ez(), direction.e1());
			force.Mj();
			// The push grows with the square root of heat and shrinks linearly with h9; h9 of 0.5,
			// heat 4 and factor 100 give 100.
			force.SY((1 - info.h9()) * root * this.forceFactor);
			// The force is stored on the node info here, not returned.
			info.b(force);
		}
	}
}
