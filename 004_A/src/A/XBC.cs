/*
 * Prepares source1, adds CGS constraints for TBSTRATEGY, runs a TOS compacter built for
 * compactionStrategy, scales its coordinates by ySqueezeHeight1 into graph and records timings and
 * compacter results in stats1. source, stats and ySqueezeHeight must be set before doCompaction.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	//
	// This class determines the final coordinates of the nodes using the selected compactor.
	internal class XBC : BHS
	{
		virtual public int woCompVertCorners
		{
			get
			{
				return minVertexCorners;
			}
			
			set
			{
				this.minVertexCorners = value;
			}
			
		}
		virtual public PGS stats
		{
			set
			{
				this.stats1 = value;
			}
			
		}
		//
		// the factor by which the computed node coordinates are scaled
		virtual public int ySqueezeHeight
		{
			set
			{
				ySqueezeHeight1 = value;
			}
			
		}
		virtual public bool DEBUG
		{
			get
			{
				return _debug;
			}
			
			set
			{
				_debug = value;
			}
			
		}
		/// <summary>
		/// graph is derived here, so this setter must run before doCompaction.
		/// </summary>
		virtual public KGS source
		{
			set
			{
				this.source1 = value;
				this.graph = (FZE) this.source1.Q();
			}
			
		}
		//
		// Selects the compactor.
		virtual public short yCompactionStrategy
		{
			set
			{
				this.compactionStrategy = value;
			}
			
		}
		virtual public short yConstraintsStrategy
		{
			set
			{
				this.yConstraintsStrategy1 = value;
			}
			
		}
		//
		// Compaction strategy
		public const short FDSTRATEGY = (short) (0);
		//
		// Compaction strategy
		public const short TBSTRATEGY = (short) (1);
		//
		// Compaction strategy
		public const short PQTREE = (short) (2);
		private KGS source1;
		private FZE graph;
		private short yConstraintsStrategy1;
		private short compactionStrategy;
		public int ySqueezeHeight1;
		private bool _debug;
		private PGS stats1;
		/// <summary>
		/// Passed to the compacter; 3 unless woCompVertCorners changes it.
		/// </summary>
		private int minVertexCorners = 3;
		
		public XBC() : base()
		{
		}
		
		//
		// Computes the node coordinates and records the statistics of the compaction.
		public virtual void  doCompaction()
		{
			HDC.T(this, "------->>> Entering Compaction Phase");
			PNS timer = new PNS();
			ABE[] edges = graph.AS();
			for (int count = 0; count < edges.Length; count++)
			{
				ABE e = edges[count];
				// Edges for which source1.Q returns true are skipped; all others go to source1.EE.
				if (source1.Q(e))
					continue;

				source1.EE(e);
			}

			YBE vertIt = source1.Q().ZS();
			while (vertIt.O)
			{
				this.source1.S(vertIt.PE, 1);
				this.source1.S(vertIt.PE, 1.0);
				vertIt.G();
			}

			OBE nodes = graph.RE(NGS.S);
			if (yConstraintsStrategy1 == TBSTRATEGY)
			{
				JU dummyIt = source1.J();
				while (dummyIt.O)
				{
					ZSC chain = (ZSC) dummyIt.SE;
					if (nodes.M(chain))
					{
						KSE[] dummyNodes = new KSE[4];
						YBE crossIt = chain.S();
						while (crossIt.O)
						{
							ABE dummyEdge = crossIt.PE;
							// The slot comes from K(), which must lie in 0 to 3; a slot no edge
							// fills stays null when read below.
							if (source1.V(dummyEdge) == 1)
								dummyNodes[source1.SE(dummyEdge).K()] = dummyEdge.O;
							crossIt.G();
						}

						CGS xConstraints = new CGS(dummyNodes[1], dummyNodes[0], 2, 1, SGS.bdb);
						source1.S(xConstraints);
						CGS xConstraints2 = new CGS(dummyNodes[2], dummyNodes[1], 2, 1, SGS.bdc);
						source1.S(xConstraints2);
					}
					dummyIt.G();
				}
			}

			// stats1.V gets the reading taken before compaction, stats1.I the one after the
			// compacter calls.
			stats1.V = (int) timer.L();
			timer.V();

			TOS compacter = new TOS();
			compacter.S(minVertexCorners);
			switch (compactionStrategy)
			{
				
				case PQTREE:
				{
					compacter.S(new BGS());
					compacter.S(new GOS());
					break;
				}
				
				case TBSTRATEGY:
				{
					compacter.S(new QOS());
					compacter.S(new GOS());
					break;
				}
				
				case FDSTRATEGY:
				{
					compacter.S(new EGS());
					compacter.S(new GOS());
					break;
				}
				
				// An unknown value only logs, so the compacter runs with minVertexCorners alone.
				default:
				{
					HDC.T("Unknown Compactor !");
					break;
				}
				
			}
			
			IEE nodeCoordX = graph.XS();
			// nodeCoordX must then hold an RY for every graph node, since the loop below casts
			// each entry.
			compacter.S(source1);
			compacter.S(_debug);
			compacter.S(nodeCoordX);
			stats1.I = (int) timer.L();
			timer.V();

			// Both axes use ySqueezeHeight1; e.g. (3, 5) with 2 becomes (6, 10). Left at its
			// default 0, every node lands at (0, 0).
			int scaleX = ySqueezeHeight1;
			int scaleY = ySqueezeHeight1;
			REE nodeIt = graph.IS();
			while (nodeIt.O)
			{
				KSE node = nodeIt.RE;
				RY coord = (RY) nodeCoordX.Q(node);
				RY scaled = new RY(coord.T * scaleX, coord.R * scaleY);
				nodeCoordX.H(node, scaled);
				graph.LN(node, scaled.T, scaled.R);
				nodeIt.G();
			}

			graph.EC(nodeCoordX);
			stats1.Z = compacter.L();
			stats1.Q = compacter.R();
			stats1.M = compacter.K();
			stats1.D = compacter.S();
			
			HDC.T(this, "Prof: -> Total running time of compaction Phase: " + timer);
			
			HDC.T(this, "<<<------- Leaving Compaction Phase");
		}
	}
}
