/*
 * VRC runs a planar embedding on the XPC set through YK, which must be called before KK. KK logs
 * the settings and creates an inserter through the factory K(BJC), optionally wrapped in SWC. It
 * inserts, optionally post-processes, handles multiple edges and reinserts the edges the inserter
 * removed. If enabled, it then reroutes and passes the face with the largest K().ZK to
 * planarInfo.U. Timer readings after insertion, reinsertion and rerouting are exposed through Z, S
 * and T.
 */
using System;
using Yap = zaldaNia.jalsaTro.Algorithms;


namespace A
{
	internal class VRC : TNC
	{
		public VRC() : base()
		{
			// defaults
            timer = new RMK();
		}

		//	ACCESSORS
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void YK(XPC K)
        {
            planarInfo = K;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool U()
        {
            return rerouting;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void I(bool K)
        {
            rerouting = K;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool O()
        {
            return biconnectedComponents;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void Z(bool K)
        {
            biconnectedComponents = K;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool K()
        {
            return postProcessing;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void K(bool K)
        {
            postProcessing = K;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual int L()
        {
            return rerouteIterations;
        }

        /// <summary>
        /// A value of -1, the default, means no bound. KK then logs that no bound is set and passes
        /// -1 on to reinserter.K.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void Z(int K)
        {
            rerouteIterations = K;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool F(){
            return randomization;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void U(bool K)
        {
            randomization = K;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual int I()
        {
            return maxAttempts;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual void K(int K)
        {
            maxAttempts = K;
        }

        /// <summary>
        /// The three timing getters return 0 until KK has run, then the timer.I() readings from
        /// their phases.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int Z()
        {
            return insertionTime;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual int S()
        {
            return reinsertionTime;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual int T()
        {
            return reroutingTime;
        }
		// END OF ACCESSORS
		
		public virtual void KK()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append("\n***************************************");
			stringBuilder.Append("********   PLANAR EMBEDDING    ********");
			stringBuilder.Append("***************************************");
			TBZ.U(this, 0, stringBuilder);
			
			// print settings
			stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append("\nSETTINGS:");
			stringBuilder.Append("  use biconnected components: " + biconnectedComponents);
			stringBuilder.Append("  edge rerouting enabled    : " + rerouting);
			// -1 is the "no limit" marker used by the rerouteIterations field.
			if (rerouteIterations != - 1)
			{
				stringBuilder.Append("  reroute iterations        : " + rerouteIterations);
			}
			else
			{
				stringBuilder.Append("  no reroute iterations bound");
			}
			stringBuilder.Append("  allow randomization       : " + randomization + "\n");
			TBZ.U(this, 3, stringBuilder);

			// The settings are logged before this check, so they appear even when KK fails here.
			if (planarInfo == null)
			{
				throw new Exception("Forgot to set PlanarInformation!");
			}
			IW edgeCheck = IW.KK(planarInfo.D());

			edgeCheck.M();
			// multiEdges.K() runs before insertion and multiEdges.Z() after it, so these two calls
			// must stay on either side of the inserter.
			EMC multiEdges = new EMC(planarInfo);
			multiEdges.K();
			// The edge list is taken before any insertion and is used only as the edge set for
			// rerouting.
			SV allEdges = new SV(planarInfo.D().DC());
			PJC edgeHandler = new PJC();
			edgeHandler.K(planarInfo.D());
			// timer.T() is called before each measured phase, and timer.I() is read right after
			// it.
			timer.T();

			KHC inserter = null;
			if (biconnectedComponents)
			{
				// handle each biconnected component separately
				inserter = new SWC(K((BJC) 0));
			}
			else
			{
				// The factory is always asked for case 0, so the inserter is an MJC built with the
				// UHC strategy settings.
				inserter = K((BJC) 0);
			}
			inserter.TK(planarInfo);
			insertionTime = (int) timer.I();

			if (postProcessing)
			{
				PMC pMC = new PMC();
				pMC.L(planarInfo);
			}

			edgeCheck.M();
			UJC reinserter = new UJC(planarInfo);
			// These are the edges the inserter left out; they go to the edge handler first and
			// then to reinsertion.
			SV removedEdges = inserter.D();
			TBZ.U(this, 3, "HANDLE MULTIPLE EDGES !");
			multiEdges.Z();
			edgeHandler.K(planarInfo, removedEdges);
			edgeHandler.K();
			timer.T();
			TBZ.U(this, 0, "REINSERTION: " + removedEdges.Count + "  graph edges");
			reinserter.Z(removedEdges);

			// The embedding check only runs when TBZ.F(this) holds.
			if (TBZ.F(this) && !planarInfo.J())
			{
				throw new Exception("Combinatorial Embedder failed !");
			}

			reinsertionTime = (int) timer.I();
			timer.T();

			// reroute edges in current graph
			if (!edgeCheck.M() && rerouting)
			{
				TBZ.U(this, 0, "REROUTE EDGES");
				TBZ.U(this, 0, "  number of crossings (before rerouting): " + planarInfo.F());
				reinserter.K(rerouteIterations, allEdges);
				TBZ.U(this, 0, "  number of crossings (after rerouting): " + planarInfo.F());
			}

			reroutingTime = (int) timer.I();
			edgeCheck.M();

			// Ties keep the first face found. With no faces, null is passed to planarInfo.U.
			OJC largestFace = null;
			for (FJC faces = planarInfo.V(); faces.M; faces.G())
			{
				OJC face = faces.BK();
				if (largestFace == null || largestFace.K().ZK < face.K().ZK)
				{
					largestFace = face;
				}
			}

			planarInfo.U(largestFace);
			planarInfo.M();

			TBZ.U(this, 0, "\n**********************************");
			TBZ.U(this, 0, "***** PLANAR EMBEDDING DONE! *****");
			TBZ.U(this, 0, "**********************************\n");
		}

		public virtual void CK()
		{
			planarInfo.T();
			planarInfo.UK();
		}

		// FACTORY METHOD
		// SUBCLASSES MAY OVERWRITE THIS TO EXTEND THE ALGORITHM
		protected virtual KHC K(BJC K)
		{
			// Case 1 gives RRC, case 0 gives MJC, and any other value returns null.
			switch ((int) K)
			{
				
				case 1:
				{
					return new RRC();
				}
				
				case 0:
				{
                    UHC strategy = new UHC();
                    // randomization and maxAttempts are read at creation time, so they must be set
                    // before KK.
                    strategy.I(this.randomization);
                    strategy.K(this.maxAttempts);
                    return new MJC(strategy);
				}
				
				default:
				{
					return null;
				}
				
			}
		}
		// END OF FACTORY METHOD
		
		
		
		//	PRIVATE FIELDS
		private XPC planarInfo;
		private bool randomization = false; // default !
		private bool rerouting;
		private bool biconnectedComponents;
		private bool postProcessing;
		private int rerouteIterations = - 1; // no limit
		/// <summary>
		/// This is the default attempt count handed to the UHC strategy through strategy.K.
		/// </summary>
		private int maxAttempts = 30;
		private RMK timer;
		private int insertionTime;
		private int reinsertionTime;
		private int reroutingTime;
	}
}
