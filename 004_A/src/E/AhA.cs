namespace E
{
	using zaldaNia.jalsaTro.Algorithms;
	using yF = zaldaNia.jalsaTro;

	/// <summary> This class implements the preprocessing stage.</summary>
	internal sealed partial class AhA
	{
		internal hY m;

		internal Yv cdo;

		internal FF A;

		/// <summary> Constructor storing the graph to be layouted.</summary>
		internal AhA(hY a)
		{
			m = a;
		}

		/// <summary> Finds the layout.</summary>
		internal void r()
		{
			cdo = m.SP();
			A = new FF(m);
			// J holds the node groups and F the matching edge groups; both are indexed by b below.
			J = QR.y((zaldaNia.jalsaTro.Algorithms.Graph)m);
			F = QR.m(m, J);
			BW a = new BW();
			// Both branches set the same 360 value.
			if (J.Length == 1 && J[0].m == ((zaldaNia.jalsaTro.Algorithms.Graph)m).A)
			{
				a.M = 360;
			}
			else
			{
				a.M = 360;
			}
			A.G();
			for (int b = 0; b < F.Length; b++)
			{
				YW c = F[b];
				// The group is restored, laid out, and its first node's size is set from the
				// layout bounds; then the graph is emptied again before the next group.
				Q(c.s());
				Yu members = J[b].r();
				while (members.r)
				{
					if (!m.MJ(members.y))
					{
						m.Mw(members.y);
					}
					members.v();
				}
				a.gv(m);
				YG d = J[b].P();
				As e = m.y(d);
				jR f = m.Mx();
				m.g(d, f.C, f.B);
				f.h(jA.sU(e.t), jA.sU(e.H));
				cdo.v(d, f);
				// Removes every remaining node so the next group is laid out on its own.
				while (!((zaldaNia.jalsaTro.Algorithms.Graph)m).U)
				{
					m.d(((zaldaNia.jalsaTro.Algorithms.Graph)m).K);
				}
			}
			A.h();
			for (int g = 0; g < J.Length; g++)
			{
				YM h = J[g];
				Yu i = h.r();
				if (!i.r)
				{
					continue;
				}
				// The first node of each group stays visible, and the rest are hidden again by A.
				i.v();
				while (i.r)
				{
					A.bM(i.y);
					i.v();
				}
			}
		}

		/// <summary> This method rotates the given positions of the nodes.
		/// 
		/// </summary>
		/// <param name="a">
		/// 	 The collection of all nodes.
		/// </param>
		/// <param name="b">
		/// 	 The cosine value.
		/// </param>
		/// <param name="c">
		/// 	 The sine value.
		/// </param>
		internal void n(Yu a, double b, double c)
		{
			a.x();
			while (a.r)
			{
				YG d = a.y;
				double e = m.c(d);
				double f = m.j(d);
				// Standard 2D rotation about the origin: x' = x·cos − y·sin, y' = x·sin + y·cos.
				m.l(a.y, e * b - c * f, e * c + b * f);
				a.v();
			}
		}

		internal void Q(Yo a)
		{
			a.x();
			while (a.r)
			{
				Az b = a.l;
				// End nodes are restored before the edge, since an edge cannot come back without
				// its ends.
				if (!m.MJ(b.m))
				{
					m.Mw(b.m);
				}
				if (!m.MJ(b.N))
				{
					m.Mw(b.N);
				}
				if (!m.MJ(b))
				{
					m.Mw(b);
				}
				a.v();
			}
		}
	}
}
