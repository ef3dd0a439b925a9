namespace b
{
	/// <summary>
	/// Moves a node further along its current direction.
	/// The default <code>radius</code> is 100.
	/// </summary>
	internal sealed class YUs : YLM
	{
		/// <summary>
		/// Constructs a new instance with a radius of 100.
		/// </summary>
		internal YUs() : this(100)
		{
		}

		/// <summary>
		/// Constructs a new instance
		/// and sets the <code>radius</code>.
		/// </summary>
		/// <param name="radius">Sets the radius</param>
		internal YUs(double radius)
		{
			this.radius = radius;
		}

		/// <summary>
		/// Returns the radius.
		/// The default value is 100.
		/// </summary>
		/// <returns>Returns the radius</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return radius;
		}

		/// <summary>
		/// Sets the radius.
		/// The default value is 100.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			radius = value;
		}

		private double radius;

		/// <summary>
		/// Adds a move of the node along its current direction, scaled by the radius.
		/// </summary>
		public void bU(Ybk.FxP node,YbG parameters,Ybs result)
		{
			// A zero value means no movement in the last step, so nothing is added.
			if (node.h6() != 0) 
			{
				// Nodes whose value equals 1 are not moved; the same value is also checked in the
				// damping and in the ellipse scaling.
				if (node.h9() != 1) 
				{
					// The move grows with the square root, for example 16 gives 4, and with radius
					// 100 and a value of 0.5 this gives (1 - 0.5) * 4 * 100 = 200.
					double length = YkR.FDY.h(node.h6(), 489, 506);
					if (length != 0) 
					{
						Ybt m = node.h7();
						if (!m.eu()) 
						{
							result.bG(m.ex(), m.ez(), m.e1());
							// The direction is normalized first, so only the computed length sets
							// the size of the move.
							result.RU();
							result.fM((1-node.h9())*length*radius);
							node.b(result);
						}
					}
				}
			}
		}
	}
}
