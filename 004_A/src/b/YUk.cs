namespace b
{
	/// <summary>
	/// Models the attraction a node feels along its edges towards its neighbors.
	/// </summary>
	internal sealed class YUk : Ybz
	{
		/// <summary>
		/// Specifies how the force grows with the ratio of the distance to the preferred edge length.
		/// With 1 the force grows linearly, with 2 quadratically; other values are used as exponent.
		/// 1 is the default.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return forceModel;
		}

		/// <summary>
		/// Specifies how the force grows with the ratio of the distance to the preferred edge length.
		/// With 1 the force grows linearly, with 2 quadratically; other values are used as exponent.
		/// 1 is the default.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			forceModel = value;
		}


		/// <summary>
		/// Calculates the force acting on node for a given graph.
		/// The result is stored in force. 
		/// </summary>
		public Ybt bb(Ybd src,YbG parameters,Ybs force)
		{
			RL n = src.h8();
			Ybt pn0 = src.h0();
			force.Rh();

			Rq eIter = n.ye();
			while (eIter.h)
			{
				Yh edge = eIter.S;
				RL m = edge.H(n);
				// Self-loops are skipped because the opposite end is the node itself and would
				// give a zero distance.
				if (m != n)
				{
					YLh g = parameters.d();
					Ybd t = g.fx(m);
					double length = g.fy(edge).am();

					Ybt pn1 = t.h0();
					double dx = pn1.ex() - pn0.ex();
					double dy = pn1.ez() - pn0.ez();
					double dz = pn1.e1() - pn0.e1();
					double r = YkR.FDY.h(dx*dx+dy*dy+dz*dz, 376, 363);

					// Below 0.001 the direction is not defined, so very close neighbors add no
					// force rather than dividing by a near-zero distance.
					if (r >= 0.001)
					{
						if (length == 0)
						{
							length = 0.001;
						}

						double factor;

						switch (forceModel)
						{
							// With model 1 the vector (dx, dy, dz) already has length r, so the
							// force is r / length, for example 30 / 60 = 0.5.
							case 1:
								factor = 1 / length;
								break;
							// Model 2 gives magnitude r² / length², for example r = 120 and length
							// = 60 give 4.
							case 2:
								factor = r / (length * length);
								break;
							default:
								// Dividing by r turns the raw difference vector into a unit
								// direction before it is scaled by (r / length) raised to the
								// model value.
								factor = YUY.Q(r / length, forceModel) / r;
								break;
						}

						// Contributions of all edges are summed, so a node with parallel edges to
						// the same neighbor is pulled once per edge.
						force.bO(dx * factor, dy * factor, dz * factor);
					}
				}
				eIter.G();
			}
			return force;
		}


		private int forceModel = 1;
	}
}
