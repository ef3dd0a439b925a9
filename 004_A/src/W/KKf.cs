/*
 * Computes a planar embedding on planarInformation and then refines it. XV logs the settings and
 * calls S on a KXz before embedding. It snapshots the current edges and runs the embedder from
 * CreateEmbedder, wrapped in KXQ when biconnected components are enabled. After the embedder, q is
 * called on the KXz and the edges returned by the embedder's g() are reinserted and routed with
 * KMJ. Optional rerouting then works on the snapshot, and the face with the largest A().c becomes
 * the outer face. The duration of each stage is kept for b, g and h.
 */
using System;
using System.Text;
namespace W{
	/// <summary>
	/// Planar embedding phase of the Kandinsky orthogonal layout style.
	/// </summary>
	//============================================================
	internal sealed class KKf:KKc {
		/** This object holds all planarity information. */
		KYu planarInformation;
		bool allowRandomization;
		/** do reroute edges */
		bool rerouteEdges;
		/** do biconnected components */
		bool useBiconnectedComponents;
		bool runOptimization;
		Ko timer;
		int embeddingTime;
		int reinsertionTime;
		int reroutingTime;

		public void e4(KYu value) {
			planarInformation = value;
		}

		public bool d() {
			return rerouteEdges;
		}

		public void c(bool value) {
			rerouteEdges = value;
		}

		public bool e() {
			return useBiconnectedComponents;
		}

		public void b(bool value) {
			useBiconnectedComponents = value;
		}

		public bool a() {
			return runOptimization;
		}

		public void a(bool value) {
			runOptimization = value;
		}

		public int i() {
			return rerouteIterations;
		}

		public void b(int value) {
			rerouteIterations = value;
		}

		public bool f() {
			return allowRandomization;
		}

		public void d(bool value) {
			allowRandomization = value;
		}

		public int c() {
			return embedderSetting;
		}

		public void a(int value) {
			embedderSetting = value;
		}

		public int b() {
			return embeddingTime;
		}

		public int g() {
			return reinsertionTime;
		}

		public int h() {
			return reroutingTime;
		}

		public void XV() {
			StringBuilder s = new StringBuilder();
			Ku.J<StringBuilder, string>(s, "\n***************************************", 521, 569);
			Ku.J<StringBuilder, string>(s, "********   PLANAR EMBEDDING    ********", 307, 259);
			Ku.J<StringBuilder, string>(s, "***************************************", 668, 684);
			sY.I(this, 0, s);
			s = new StringBuilder();
			Ku.J<StringBuilder, string>(s, "\nSETTINGS:", 282, 298);
			Ku.J<StringBuilder, string>(s, KlJ.r<object, object>("  use biconnected components: ", useBiconnectedComponents, 106, '7'), 994, 978);
			Ku.J<StringBuilder, string>(s, KlJ.r<object, object>("  edge rerouting enabled    : ", rerouteEdges, 401, 'ǌ'), 45, 29);
			// The default value of -1 is logged as having no bound.
			if (rerouteIterations != -1) {
				s.Append("  reroute iterations        : " + rerouteIterations);
			} else {
				Ku.J<StringBuilder, string>(s, "  no reroute iterations bound", 180, 132);
			}
			Ku.J<StringBuilder, string>(s, Hz.Xf.a<object, object, object>("  allow randomization       : ", allowRandomization, "\n", 617, 'ȕ'), 339, 355);
			sY.I(this, 3, s);
			// Only the settings log runs before this check, because it never touches
			// planarInformation.
			if (planarInformation == null) {
				throw new Exception("Forgot to set PlanarInformation!");
			}
			KXz multipleEdges = new KXz(planarInformation);
			multipleEdges.S();
			// The edges are captured before embedding, and this snapshot is what rerouting later
			// works on.
			se edges = new se(planarInformation.k().A());
			KMT reinserter = new KMT();
			reinserter.B(planarInformation.k());
			// Resetting the timer here makes embeddingTime cover only embedder creation and kf.
			timer.u();
			Kfc embedder;
			if (useBiconnectedComponents) {
				// XV always requests type 0, so the inner embedder is a KMv around a configured
				// Kfi.
				embedder = new KXQ(CreateEmbedder((KMQ) 0));
			} else {
				embedder = CreateEmbedder((KMQ) 0);
			}
			embedder.kf(planarInformation);
			embeddingTime = (int) timer.c();
			if (runOptimization) {
				KMo optimizer = new KMo();
				optimizer.TO(planarInformation);
			}
			KMJ rerouter = new KMJ(planarInformation);
			se hiddenEdges = embedder.g();
			sY.I(this, 3, "HANDLE MULTIPLE EDGES !");
			multipleEdges.q();
			reinserter.r(planarInformation, hiddenEdges);
			reinserter.jX();
			// Because the timer restarts here, reinsertionTime measures only rerouter.J on the
			// hidden edges and the check that follows.
			timer.u();
			sY.I(this, 0, Hz.Xf.a<object, object, object>("REINSERTION: ", hiddenEdges.W, "  graph edges", 1016, '΄'));
			rerouter.J(hiddenEdges);
			if (sY.J(this) && !planarInformation.p()) {
				throw new Exception("Combinatorial Embedder failed !");
			}
			reinsertionTime = (int) timer.c();
			timer.u();
			if (rerouteEdges) {
				sY.I(this, 0, "REROUTE EDGES");
				sY.I(this, 0, KlJ.r<object, object>("  number of crossings (before rerouting): ", planarInformation.J(), 476, 'Ɓ'));
				rerouter.J(rerouteIterations, edges);
				sY.I(this, 0, KlJ.r<object, object>("  number of crossings (after rerouting): ", planarInformation.J(), 705, 'ʜ'));
			}
			// reroutingTime is recorded even when rerouting is off.
			reroutingTime = (int) timer.c();
			Kwo outerFace = null;
			KwT faces = planarInformation.L();
			while (faces.W) {
				Kwo face = faces.hd();
				// On ties in A().c, the first face found stays the outer face.
				if (outerFace == null || outerFace.A().c < face.A().c) {
					outerFace = face;
				}
				faces.V();
			}
			planarInformation.d(outerFace);
			((KcX) planarInformation).I();
			sY.I(this, 0, "\n**********************************");
			sY.I(this, 0, "***** PLANAR EMBEDDING DONE! *****");
			sY.I(this, 0, "**********************************\n");
		}

		public void Xi() {
			planarInformation.N();
			planarInformation.YH();
		}

		protected Kfc CreateEmbedder(KMQ type) {
			switch (type) {
			// Type 0 passes allowRandomization and embedderSetting to Kfi. Any type other than 0
			// or 1 yields null.
			case (KMQ) 0:
				Kfi embedder = new Kfi();
				embedder.c(allowRandomization);
				embedder.a(embedderSetting);
				return new KMv(embedder);
			case (KMQ) 1:
				return new KMa();
			default:
				return null;
			}
		}

		int rerouteIterations = -1;
		int embedderSetting = 30;

		public KKf() {
			timer = new Ko();
		}
	}
}
