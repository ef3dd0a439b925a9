/*
 * Runs a planar embedding step on the graph and planar data set through b0, using edge cost maps
 * and a direction store given through the setters. Xk creates two temporary edge maps, attaches a
 * KXJ listener, fills one map with costs, configures and runs KwQ, picks a start edge and finishes
 * the embedding through D. At the end it removes the listener and releases the temporary maps and
 * the face map in turn. b0 must be called before Xk, since it also sets the graph cjj.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
    internal sealed partial class KXo : KKi
    {
        /// <summary>
        /// Taken from D.p() in b0.
        /// </summary>
        protected sv cjj;
        protected Kwp D;
        protected Kg I;
        protected bool w;
        private KXu cjk;
        private sp cjl;
        private sp G;
        private sp cjm;
        private si cjn;
        /// <summary>
        /// Passed on to D.J; defaults to KwM.n.
        /// </summary>
        private KwM cjo;
        /// <summary>
        /// Read from KwQ after the run of Xk.
        /// </summary>
        private int cjp;
        internal sp cjq;
        protected KwB V;
        public KXo()
		{
		    cjo = KwM.n;
            cjq = null;
			V = new Kwr();
		}

        # region Typical interface get and set methods

        [System.Runtime.CompilerServices.SpecialName]
        public void a(KwM b)
		{
			cjo = b;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void b0(Kwp b)
		{
			D = b;
			// The graph is derived here, so calling b0 replaces both D and cjj.
			cjj = (sv)(object) b.p();
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void a(KXu b)
		{
			cjk = b;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void d(sp b)
		{
			cjl = b;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void a(si b)
		{
			cjn = b;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public int b1()
		{
			return cjp;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void a(Kg b)
		{
			I = b;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void e(sp b)
		{
			G = b;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void c(sp b)
		{
			cjm = b;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool b)
		{
			w = b;
		}

        #endregion

        [System.Runtime.CompilerServices.SpecialName]
        public KwB a()
		{
			return V;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void a(KwB b)
		{
			V = b;
		}

        public void Xk()
		{
            // Both maps and the face map below are created on cjj and released at the end of Xk.
            sp newLeftCO = cjj.Jq();
            sp newRightCO = cjj.Jq();
            KYu cC = (KYu)(object) D.o();
            Kfp iPlC = new KXJ(cC, cjl, G, newLeftCO, newRightCO);
            cC.b(iPlC);
            // The left map is filled by F and the right map by u before KwQ reads them.
            F(newLeftCO);
            u(newRightCO);
            KMf algoC = new KMf();
            algoC.a(D);
            algoC.a(cjk);
            si conFaces = cjj.Jh();
            algoC.a(conFaces);
            KwQ debug = new KwQ();
            debug.b0(D);
            debug.a((Kg) newRightCO);
            debug.a(conFaces);
            debug.b(newLeftCO);
            debug.a(w);
            ((KKM) debug).a(V);
			sp removedEdges = cjj.Jq();
			debug.a(removedEdges);
			debug.Xk();
			// Starts from cjj.d and switches to the first edge that passes y and the se.k test on
			// its D.iT label.
			Kz currentlyBest = cjj.d;
			sK possibility = cjj.A();
			while(possibility.W)
			{
				Kz cRej = possibility.D;
				string testForSpecialType = D.iT(cRej);
				if(y(cRej) && testForSpecialType != null && se.k<string, string>(testForSpecialType, "^", 409, 489))
				{
					currentlyBest = cRej;
					break;
				}
				possibility.V();
			}
			D.J(removedEdges, currentlyBest, cjo);
			D.kk();
			cjp = debug.b1();
			D.kI();
			// The listener is removed before the maps it uses are released.
			cC.a(iPlC);
			cjj.Of(removedEdges);
			cjj.Of(newRightCO);
			cjj.Of(newLeftCO);
			cjj.OJ(conFaces);
		}

        /// <summary>
        /// True for a directed edge (direction not 0) that is not in G.
        /// </summary>
        private bool y(Kz b)
		{
			return !G.C(b) && cjk.a(b) != 0;
		}
        private bool S(Kz b)
		{
			return cjk.a(b) == 1;
		}
        private bool J(Kz b)
		{
			return cjk.a(b) == 2;
		}
        private bool N(Kz b)
		{
			return cjk.a(b) == 1 || cjk.a(b) == 2;
		}
        /// <summary>
        /// Checks the edge and its reverse from D.ij, so either half of a pair counts.
        /// </summary>
        private bool r(Kz b)
		{
		    Kz tempReverse = D.ij(b);
		    return cjl.C(b) || cjl.C(tempReverse);
		}
        private bool v(Kz b)
		{
		    Kz tempReverse = D.ij(b);
		    return cjm.C(b) || cjm.C(tempReverse);
		}
        /// <summary>
        /// The first test that matches decides the cost: in cjl 700, then directed 500, then in I
        /// 5, else 1. Example: a directed edge also in cjl gets 700, not 500.
        /// </summary>
        private void u(sp b)
		{
            sK afterwards = cjj.A();
            while(afterwards.W)
            {
                Kz before = afterwards.D;
                if(r(before))
                {
                    b.T(before, 700);
                }
                else if(N(before))
                {
                    b.T(before, 500);
                }
                else if(I.C(before) || I.C(D.ij(before)))
                {
                    b.T(before, 5);
                }
                else
                {
                    b.T(before, 1);
                }
                afterwards.V();
            }
		}
		protected void S(Kz b, string f, string g, string h)
		{
			if (se.k<string, string>(f, g, 579, 563))
			{
				D.YD(b, h);
				D.ib(b);
			}
		}
        /// <summary>
        /// All four strings must pass S for the same b.
        /// </summary>
        private bool C(int b, string f, string g, string h, string i)
		{
			return S(b, f) && S(b, g) && S(b, h) && S(b, i);
		}

        /// <summary>
        /// Needs f non-null with Jw.l at least 2; finds positions i and j in val for the first two
        /// chars, with j searched from i, and requires j - i to be 1 when b is 1 and 3 otherwise.
        /// </summary>
        private bool S(int b, string f)
		{
			if (f != null && Jw.l<string>(f, 'ɮ', 'ɛ') >= 2)
			{
				char ch1 = KcH.y<string>(f, 0, 263, 290);
				char ch2 = KcH.y<string>(f, 1, 918, 947);
				string val = "^>_<^>_<";
						int i = Keo.OXM.E<string>(val, ch1, 979, 'ΐ');
						int j = sH.qM.qT.O<string>(val, ch2, i, 41, 'f');
						if(b != 1)
						{
							return (j - i) == 3;
						}
						return (j - i) == 1;
			}
			return false;
		}
        /// <summary>
        /// A char is dropped when it equals the one before it, unless it is '&gt;' or '&lt;'; ch1
        /// starts as a space, so a leading space is dropped too.
        /// </summary>
        private string z(string b)
		{
			System.Text.StringBuilder tempBuilder = new System.Text.StringBuilder();
			char ch1 = ' ';
			for (int j = 0; j < Jw.l<string>(b, '\u036E', '\u035B'); ++j)
			{
				char ch2 = KcH.y<string>(b, j, 854, 883);
				if(ch2 == '>' || ch2 == '<' || ch2 != ch1)
				{
				    tempBuilder.Append(ch2);
				}
				ch1 = ch2;
			}
			return tempBuilder.ToString();
		}
    }
}
