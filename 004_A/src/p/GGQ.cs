/*
 * Runs a planar embedding pass over the Gdb in planarInformation and records how long each stage
 * takes. iV logs the settings and brackets the work between the two Glj calls. Inside, a
 * combinatorial embedder runs, then the GbA router reinserts the edges the embedder removed and
 * can optionally reroute them. Finally the largest face is marked as the outer face. The setters
 * must be called before iV, and planarInformation in particular must be set or iV throws. The
 * three stage times are read back through b, g and h after iV returns.
 */
using System;
namespace p
{
	internal sealed class GGQ : GVt
	{
		private Gdb planarInformation;
		private bool randomize;
		private bool rerouteEdges;
		private bool useBiconnectedComponents;
		private bool postProcess;
		private GM timer;
		private int embeddingTime;
		private int reinsertionTime;
		private int rerouteTime;
		public void e4(Gdb value) => planarInformation = value;
		public bool d() => rerouteEdges;
		public void c(bool value) => rerouteEdges = value;
		public bool e() => useBiconnectedComponents;
		public void b(bool value) => useBiconnectedComponents = value;
		public bool a() => postProcess;
		public void a(bool value) => postProcess = value;
		public int i() => rerouteIterations;
		public void b(int value) => rerouteIterations = value;
		public bool f() => randomize;
		public void d(bool value) => randomize = value;
		public int c() => embedderIterations;
		public void a(int value) => embedderIterations = value;
		public int b() => embeddingTime;
		public int g() => reinsertionTime;
		public int h() => rerouteTime;
		public void iV()
		{
			var report = new System.Text.StringBuilder();
			GQt.l(report, "\n***************************************", 785, 814);
			GQt.l(report, "********   PLANAR EMBEDDING    ********", 49, 14);
			GQt.l(report, "***************************************", 941, 914);
			Wd.O(this, 0, report);
			report = new System.Text.StringBuilder();
			GQt.l(report, "\nSETTINGS:", 28, 35);
			GQt.l(report, yu.R<object, object>("  use biconnected components: ", useBiconnectedComponents, '\u0236', 518), 7, 56);
			GQt.l(report, yu.R<object, object>("  edge rerouting enabled    : ", rerouteEdges, '\u0307', 823), 308, 267);
			// The default of -1 is logged as no bound; the same value is passed on to router.t
			// unchanged.
			if (rerouteIterations == - 1)
			{
			    GQt.l(report, "  no reroute iterations bound", 325, 378);
			}
			else
			{
			    report.Append("  reroute iterations        : " + rerouteIterations);
			}
			GQt.l(report, cG.B<object, object, object>("  allow randomization       : ", randomize, "\n", 243, 159), 749, 722);
			Wd.O(this, 3, report);
			// The check comes after the settings are logged, so they are printed even when iV then
			// throws.
			if (planarInformation == null)
			{
			    throw new System.Exception("Forgot to set PlanarInformation!");
			}
			// EMBEDDING
			Glj edgeHider = new Glj(planarInformation);
			edgeHider.v();
			// The edge set is wrapped into a Wf before the embedder changes the graph, and is
			// later given to router.t as the original edges.
			var originalEdges = new Wf(planarInformation.k().Ue());
			var subgraphBuilder = new Gbs();
			subgraphBuilder.j(planarInformation.k());
			// timer.B restarts the shared timer and each stage reads it with timer.c, truncated to
			// int, so embeddingTime covers only building the embedder and embedder.Nd.
			timer.B();
			Gdt embedder = null;
			// With biconnected components on, the same combinatorial embedder is wrapped in GlP;
			// otherwise it is used directly.
			if (useBiconnectedComponents)
			{
			    embedder = new GlP(CreateEmbedder(GbP.Combinatorial));
			}
			else
			{
			    embedder = CreateEmbedder(GbP.Combinatorial);
			}
			embedder.Nd(planarInformation);
			embeddingTime = (int) timer.c();
			if (postProcess)
			{
			    Gbi postProcessor = null;
			    postProcessor = new Gbi();
			    postProcessor.JK(planarInformation);
			}
			var router = new GbA(planarInformation);
			var removedEdges = embedder.g();
			Wd.O(this, 3, "HANDLE MULTIPLE EDGES !");
			// REINSERTION
			edgeHider.n();
			subgraphBuilder.mS(planarInformation, removedEdges);
			subgraphBuilder.o();
			timer.B();
			Wd.O(this, 0, cG.B<object, object, object>("REINSERTION: ", removedEdges.w, "  graph edges", 690, 734));
			router.x(removedEdges);
			// Planarity is checked only when Wd.t returns true for this instance; a non-planar
			// result then throws.
			if (Wd.t(this) && !planarInformation.p())
			{
			    throw new System.Exception("Combinatorial Embedder failed !");
			}
			reinsertionTime = (int) timer.c();
			timer.B();
			// do the reroute if necessary
			if (rerouteEdges)
			{
			    Wd.O(this, 0, "REROUTE EDGES");
			    Wd.O(this, 0, yu.R<object, object>("  number of crossings (before rerouting): ", planarInformation.P(), '\u011F', 303));
			    router.t(rerouteIterations, originalEdges);
			    Wd.O(this, 0, yu.R<object, object>("  number of crossings (after rerouting): ", planarInformation.P(), '\u0107', 311));
			}
			// rerouteTime is read even when rerouting is off, and then covers only the few steps
			// since the restart.
			rerouteTime = (int) timer.c();
			Gki outerFace = null;
			// Picks the face whose k().O is largest. The strict comparison keeps the first of
			// equal faces, so for sizes 3, 5, 5 the first 5 wins. With no faces, outerFace stays
			// null and is passed on as null.
			Gks faces = ((Guc) planarInformation).P();
			while (faces.e)
			{
			    Gki face = faces.hd();
			    if (outerFace == null || outerFace.k().O < face.k().O)
			    {
			        outerFace = face;
			    }
			    faces.V();
			}
			planarInformation.d(outerFace);
			((Guc) planarInformation).Q();
			Wd.O(this, 0, "\n**********************************");
			Wd.O(this, 0, "***** PLANAR EMBEDDING DONE! *****");
			Wd.O(this, 0, "**********************************\n");
		}
		public void iY()
		{
			planarInformation.E();
			planarInformation.ql();
		}

		/// <summary>
		/// Simple gives a bare Gbn. Combinatorial configures a GdZ with randomize and
		/// embedderIterations (30 unless changed) and wraps it in GbM. Any other value returns
		/// null. iV only asks for Combinatorial, so embedderIterations must be set before iV to
		/// take effect.
		/// </summary>
		protected Gdt CreateEmbedder(GbP type)
		{
			switch (type)
			{
			case GbP.Simple:
			    {
			        return new Gbn();
			    }

			case GbP.Combinatorial:
			    {
			        var combinatorial = new GdZ();
			        combinatorial.c(randomize);
			        combinatorial.a(embedderIterations);
			        return new GbM(combinatorial);
			    }
			}
			return null;
		}

		private int rerouteIterations = -1;
		private int embedderIterations = 30;
		public GGQ()
		{
			this.timer = new GM();
		}
	}

}
