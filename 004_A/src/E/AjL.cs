#define TRACE

namespace E
{
	using yA = zaldaNia.jalsaTro.Algorithms;
	using yF = zaldaNia.jalsaTro;
	using System;
	
	/// <summary> This <code>GraphListener</code> implementation creates, deletes and changes
	/// while multilevel manager the coarsened graphs. An application must not register or
	/// unregister this listener. This listener is registered during an invocation of an
	/// multilevel layout algorithm and unregistered afterwards.
	/// 
	/// </summary>
	internal sealed class AjL:QG
	{
		/// <summary> The observed graph.
		/// 
		/// </summary>
		private AYz W;

		/// <summary> The multilevel layout algorithm.
		/// 
		/// </summary>
		private st N;

		/// <summary> Defines the observed graph <code>graph</code> and the Layouter
		/// 	<code>layouter</code> to use.
		/// 
		/// </summary>
		public AjL(AYz a, st b)
		{
			// Both checks run before any field is set, so a half-built listener never exists.
			if (a == null)
			{
				throw new ArgumentNullException("graph must not be null");
			}
			if (b == null)
			{
				throw new ArgumentNullException("layouter must not be null");
			}
			W = a;
			N = b;
		}
		/// <summary> To fire a graph event invokes the corresponding listener method with the
		/// 	specified argument.
		/// 
		/// </summary>
		public new void RE(Qd a)
		{
			// The default event kind is handled together with QQ.K.
			if (a.N == default(QQ) || a.N == QQ.K)
			{
				D((YG)a.i);
			}
			// The checks are independent ifs rather than else-ifs, so an event kind matching
			// several branches queues several actions.
			if (a.N == QQ.a || a.N == QQ.F)
			{
				qg((Az)a.i);
			}
			if (a.N == QQ.u)
			{
				qg((YG)a.i);
			}
			if (a.N == QQ.w)
			{
				qR((Az)a.i);
			}
		}
		protected void qR(Az a)
		{
			// Work is only queued on the observed graph through W.a instead of being run at once,
			// so the coarsened graphs are changed from the queue and not while the event is being
			// dispatched.
			W.a(new SVV(this, a));
		}

		protected void gH(Az a, Az b)
		{
			N.B(a);
			// After the coarse edge is handled, both end nodes of the original edge are refreshed.
			qR(b.m);
			qR(b.N);
		}

		protected void qg(YG a)
		{
			W.a(new SVn(this, a));
		}

		protected void gH(YG a, YG b)
		{
			N.A(a);
			qR(b);
		}

		protected void qg(Az a)
		{
			W.a(new SVG(this, a));
		}

		protected void D(YG a)
		{
			W.a(new SVo(this, a));
		}

		protected void qR(YG a)
		{
			Yu b = a.OM();
			while (b.r)
			{
				YG c = b.y;
				// A node without an entry in W keeps the size value 0 before the 0.5 is added.
				double d = 0;
				AAI e = W.a((object)c);
				if (e != null)
				{
					d = e.h6();
				}
				// Adds 0.5 to the node's value and passes it through Ajd.U with 1; the result is
				// stored for the node.
				W.h().gS(c, Ajd.U(1, d + 0.5, '\u01c2', '\u0184'));
				b.v();
			}
		}

		internal static void J<T0>(T0 a, char b, char c)
		{
			int d = 0, e = 0, f = 0;
			byte[] h = AFM.T;
			byte[] i = LG.V;
			byte[] j = QR.anf;
			int[] k = zL.U;
			int g = 2;

			while (g != 4)
			{
				switch (g)
				{
					case 0:
					case 1:
					case 5:
					case 7:
						if (g == 5)
						{
							System.Diagnostics.Trace.WriteLine(a);
						}
						if (g == 5 || g == 7)
						{
							d++;
						}
						if (g != 1)
						{
							e = 3156;
							f = 472;
						}
						g = 789 < e / 4 - f ? 3 : k[165] - 24691;
						break;
					case 3:
						g = ((c ^ b) - 79 ^ d) == 0 ? 5 : i[9];
						break;
					case 8:
						g = j[136] - 3;
						break;
					default:
						d = 0;
						g = h[78];
						break;
				}
			}
		}

		private sealed class SVV : AYM
		{
			private readonly Az N;
			private readonly AjL w;

			public SVV(AjL a, Az b)
			{
				w = a;
				N = b;
			}
			public void gN()
			{
				// Nothing happens if the edge has no counterpart or the counterpart is no longer
				// in the layouter's graph.
				Az a = w.N.D((object)N);
				if (a == null)
				{
					return;
				}
				if (!w.N.MJ(a))
				{
					return;
				}
				w.gH(a, N);
			}
		}

		private sealed class SVn : AYM
		{
			private readonly YG S;
			private readonly AjL K;

			public SVn(AjL a, YG b)
			{
				K = a;
				S = b;
			}
			public void gN()
			{
				// The queued update is skipped if the node has no counterpart.
				YG a = K.N.n(S);
				if (a == null)
				{
					return;
				}
				K.gH(a, S);
			}
		}

		private sealed class SVG : AYM
		{
			private readonly Az S;
			private readonly AjL N;

			public SVG(AjL a, Az b)
			{
				N = a;
				S = b;
			}
			public void gN()
			{
				N.N.K((object)S);
			}
		}

		private sealed class SVo : AYM
		{
			private readonly YG U;
			private readonly AjL t;

			public SVo(AjL a, YG b)
			{
				t = a;
				U = b;
			}
			public void gN()
			{
				t.N.o(U);
			}
		}
	}
}
