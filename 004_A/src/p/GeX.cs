/*
 * Relates segments of hAdjacent to segments of vAdjacent in a dependency graph and settles the
 * pairs that allow only one ordering. The constructor sets each segment's bounds from the other
 * set. SetGraph must supply the GfR before Unify, which adds one dependency node per segment,
 * calls n on both sets and runs InitDependencyGraph. GetDependencies and GetDescription report the
 * edges left afterwards.
 */
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace p
{
	internal sealed class GeX
	{
		protected GfR graph;

		protected Geb hAdjacent;

		protected Geb vAdjacent;

		protected Graph dependencyGraph;

		protected WQ dependencyNodeMap;

		public GeX(Geb hAdjacent, Geb vAdjacent)
		{
			this.hAdjacent = hAdjacent;
			this.vAdjacent = vAdjacent;
			DetermineSegmentBounds();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetGraph(GfR graph)
		{
			this.graph = graph;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Gd GetDependencies()
		{
			Gd gd = new Gd();
			WG wG = dependencyGraph.Ue();
			while (((GA)wG).e)
			{
				GZ v = wG.e;
				Gei[] item = new Gei[]
				{
					ToSegment(v.X),
					ToSegment(v.s)
				};
				gd.Add(item);
				wG.V();
			}
			return gd;
		}

		public void Unify()
		{
			this.dependencyGraph = new Graph();
			this.dependencyNodeMap = this.dependencyGraph.Uk();
			CreateDependencyNodes(this.hAdjacent);
			CreateDependencyNodes(this.vAdjacent);
			Wd.O(this, 3, "-->> All Pair longest path");
			this.hAdjacent.n();
			this.vAdjacent.n();
			Wd.O(this, 3, "-->> Init Dependency Graph");
			InitDependencyGraph();
			Wd.O(this, 5, this.GetDescription());
		}

		protected Gei ToSegment(Wc ptW)
		{
			return (Gei)this.dependencyNodeMap.g(ptW);
		}

		/// <summary>
		/// True when mV already relates the pair in either set, in any of four forms built from s1,
		/// s2 and their i() and d() values; such pairs need no dependency edge.
		/// </summary>
		protected bool IsDependent(Gei s1, Gei s2)
		{
			return this.hAdjacent.mV(s1, s2.i()) || this.hAdjacent.mV(s2.d(), s1) || this.vAdjacent.mV(s2, s1.i()) || this.vAdjacent.mV(s1.d(), s2);
		}

		/// <summary>
		/// Builds up to four Gen candidates and skips each one whose opposite relation already
		/// holds under mV in its Geb.
		/// </summary>
		public Wi GetSeparations(Gei s1, Gei s2)
		{
			WX wX = new WX(4);
			if (!this.hAdjacent.mV(s2.i(), s1))
			{
				wX.Add(new Gen(s1, s2.i(), this.hAdjacent));
			}
			if (!this.hAdjacent.mV(s1, s2.d()))
			{
				wX.Add(new Gen(s2.d(), s1, this.hAdjacent));
			}
			if (!this.vAdjacent.mV(s1.i(), s2))
			{
				wX.Add(new Gen(s2, s1.i(), this.vAdjacent));
			}
			if (!this.vAdjacent.mV(s2, s1.d()))
			{
				wX.Add(new Gen(s1.d(), s2, this.vAdjacent));
			}
			return wX;
		}

		/// <summary>
		/// A single candidate is applied through Unify and the method returns true. No candidate
		/// writes an error line, and two or more change nothing; both cases return false.
		/// </summary>
		protected bool SeparateSegments(Gei segment1, Gei segment2)
		{
			Wi wi = this.GetSeparations(segment1, segment2);
			int c = wi.w;
			if (c != 0)
			{
				if (c != 1)
				{
					return false;
				}
				((Gen)wi.H(0)).Unify();
				return true;
			}
			else
			{
				sR.d(885, 793).WriteLine("ERROR: No Possibilities to separate Segments: " + segment1 + " " + segment2);
			}
			return false;
		}

		/// <summary>
		/// Matrix entry (h, v) becomes 1 when the X ends of one gki's edges reach segment h through
		/// hAdjacent.Jl and segment v through vAdjacent.Jl. A pair that Jl gives for a single node
		/// of graph.p() is reset to 0. Every 1 left becomes an edge from h to v, which is then
		/// dropped if IsDependent holds or SeparateSegments resolves it.
		/// </summary>
		private void InitDependencyGraph()
		{
			GeA matrix = new GeA(this.hAdjacent.f(), this.vAdjacent.f());
			Wd.O(this, 3, "Init Dependency Matrix");
			Gd gd = new Gd();
			Gd gd2 = new Gd();
			bool[] array = new bool[this.vAdjacent.f()];
			bool[] array2 = new bool[this.hAdjacent.f()];
			Gks gks = this.graph.P();
			while (gks.e)
			{
				Gki gki = gks.hd();
				gd.Clear();
				gd2.Clear();
				// Clearing the flags for each gki lets a segment join gd or gd2 only once per gki,
				// but again for later ones.
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = false;
				}
				for (int j = 0; j < array2.Length; j++)
				{
					array2[j] = false;
				}
				WG wG = gki.k();
				while (((GA)wG).e)
				{
					Wc ptW = wG.e.X;
					Gei gei = this.vAdjacent.Jl(ptW);
					if (!array[gei.w()])
					{
						gd2.Add(gei);
						array[gei.w()] = true;
					}
					gei = this.hAdjacent.Jl(ptW);
					if (!array2[gei.w()])
					{
						gd.Add(gei);
						array2[gei.w()] = true;
					}
					wG.V();
				}
				WA wA = gd.l();
				while (wA.d)
				{
					Gei gei = (Gei)wA.m();
					WA wA2 = gd2.l();
					while (wA2.d)
					{
						Gei gei2 = (Gei)wA2.m();
						matrix.k(gei.w(), gei2.w(), 1);
					}
				}
				gks.V();
			}
			Wu wu = this.graph.p().Ug();
			while (wu.e)
			{
				Wc ptW2 = wu.h;
				matrix.k(this.hAdjacent.Jl(ptW2).w(), this.vAdjacent.Jl(ptW2).w(), 0);
				wu.V();
			}
			WG w2 = this.dependencyGraph.Ue();
			w2.J();
			while (((GA)w2).e)
			{
				GZ edge = w2.e;
				this.dependencyGraph.j(edge);
				w2.Y();
			}
			WA wA3 = this.hAdjacent.o();
			while (wA3.d)
			{
				Gei gei3 = (Gei)wA3.m();
				WA wA4 = this.vAdjacent.o();
				while (wA4.d)
				{
					Gei gei4 = (Gei)wA4.m();
					if (matrix.mY(gei3.w(), gei4.w()) == 1)
					{
						this.dependencyGraph.v(gei3.l(), gei4.l());
					}
				}
			}
			WG wG2 = this.dependencyGraph.Ue();
			while (((GA)wG2).e)
			{
				GZ edge = wG2.e;
				Gei gei5 = this.ToSegment(edge.X);
				Gei gei6 = this.ToSegment(edge.s);
				if (this.IsDependent(gei5, gei6))
				{
					this.dependencyGraph.j(edge);
				}
				wG2.V();
			}
			Wd.O(this, 3, "Check for simple Extensions");
			// Whole passes repeat until one resolves no pair, so a pair left open early is checked
			// again after later unifies.
			bool flag = true;
			while (flag)
			{
				flag = false;
				WG wG3 = this.dependencyGraph.Ue();
				while (((GA)wG3).e)
				{
					GZ edge = wG3.e;
					Gei gei7 = this.ToSegment(edge.X);
					Gei gei8 = this.ToSegment(edge.s);
					if (this.SeparateSegments(gei7, gei8))
					{
						flag = true;
						this.dependencyGraph.j(edge);
					}
					wG3.V();
				}
			}
		}

		private void CreateDependencyNodes(Geb gI)
		{
			WA wA = gI.o();
			while (wA.d)
			{
				Gei gei = (Gei)wA.m();
				Wc ptW = this.dependencyGraph.L();
				gei.a(ptW);
				this.dependencyNodeMap.V(ptW, gei);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetDescription()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Dependencies: ");
			GA iL = this.GetDependencies().S();
			while (iL.e)
			{
				Gei[] nf = (Gei[])iL.s;
				sb.Append(nf[0] + " -> " + nf[1] + "\n");
				iL.V();
			}
			return sb.ToString();
		}

		private void DetermineSegmentBounds()
		{
			this.SetBounds(this.hAdjacent, this.vAdjacent);
			this.SetBounds(this.vAdjacent, this.hAdjacent);
		}

		/// <summary>
		/// Takes the first and last element of each allA segment's m() and passes the allB segments
		/// that Jl gives for them to v.
		/// </summary>
		private void SetBounds(Geb allA, Geb allB)
		{
			WA wA = allA.o();
			while (wA.d)
			{
				Gei gei = (Gei)wA.m();
				GA gA = gei.m().S();
				Wc first = (Wc)gA.s;
				gA.J();
				Wc last = (Wc)gA.s;
				gei.v(allB.Jl(first), allB.Jl(last));
			}
		}

		/// <summary>
		/// For each edge of g.p(), adds the k of the segment at v.s minus the k of the segment at
		/// v.X. It uses hP when the edge's direction has Gkf.cia and vP when it has Gkf.A; an edge
		/// from k 2 to k 5 adds 3.
		/// </summary>
		public static int SumSegmentDistances(GfR g, Geb hP, Geb vP)
		{
			int num = 0;
			WG w = g.p().Ue();
			while (((GA)w).e)
			{
				GZ v = w.e;
				if (g.G(v).Yp(Gkf.cia))
				{
					Gei gei = hP.Jl(v.X);
					Gei gei2 = hP.Jl(v.s);
					num = num + gei2.k() - gei.k();
				}
				if (g.G(v).Yp(Gkf.A))
				{
					Gei gei = vP.Jl(v.X);
					Gei gei2 = vP.Jl(v.s);
					num = num + gei2.k() - gei.k();
				}
				w.V();
			}
			return num;
		}
	}
}
