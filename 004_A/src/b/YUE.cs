namespace b
{
	/// <summary>
	/// Models the repulsion between a node and all other nodes.
	/// The strength depends on the distance between the boundaries of the nodes.
	/// </summary>
	internal sealed class YUE : Ybz
	{
		/// <summary>
		/// Specifies how the force decreases with the distance of the node boundaries.
		/// With 1 the force decreases inversely, with 2 inversely quadratic; other values are used as exponent.
		/// 2 is the default.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return forceModel;
		}

		/// <summary>
		/// Specifies how the force decreases with the distance of the node boundaries.
		/// With 1 the force decreases inversely, with 2 inversely quadratic; other values are used as exponent.
		/// 2 is the default.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			forceModel = value;
		}

		private int forceModel = 2;

		/// <summary>
		/// Calculates the force acting on node for a given graph.
		/// </summary>
		public Ybt bb(Ybd src,YbG parameters,Ybs forces)
		{
			RL n = src.h8();
			Ybt np = src.h0();
			YLh g = parameters.d();
			double rn = src.ia();
			RR pIter = g.@do().fu();

			while (pIter.h)
			{
				RL p = pIter.d;
				if (p != n) {
					Ybd q = g.fx(p);

					// Nodes for which this check holds are left out and exert no repulsion.
					if (q.hx()) {			         
						pIter.G();
						continue;
					}

					Ybt qp = q.h0();

					double dx = np.ex()-qp.ex();
					double dy = np.ez()-qp.ez();
					double dz = np.e1()-qp.e1();
					double distance = YkR.FDY.h(dx*dx+dy*dy+dz*dz, 576, 595);
					if (distance == 0) {    // this should not happen: it would mean that two different nodes are at the same place
						pIter.G();
						continue;
					}

					double rq = q.ia();
					// The gap between the node boundaries is clamped to at least 0.001, so
					// overlapping nodes get a large but finite push instead of a negative or zero
					// divisor.
					double t = Ybi.FSm.h(distance-(rn+rq), 0.001, 732, 686);
					double strength = parameters.b();
					double factor;

					switch (forceModel)
					{
						case 1:
							// Dividing by distance makes (dx, dy, dz) a unit direction, so the
							// magnitude is strength / gap; for example strength 50 and gap 10 give
							// 5.
							factor = strength/(t*distance);
							break;
						case 2:
							// Magnitude is (strength / gap)², for example (50 / 10)² = 25.
							factor = strength*strength/(t*t*distance);
							break;
						default:
							factor = YUY.Q(strength/t, forceModel)/distance;
							break;
					}
					dx *= factor;
					dy *= factor;
					dz *= factor;

					forces.bO(dx, dy, dz);
				}
				pIter.G();
			}
			return forces;
		}
	}
}
