/*
 * Turns the layout held by source into bend strings per edge. construct builds a solver graph with
 * two end nodes a and b, one node per graph node whose FE is below 4 and one per source item.
 * solveNetwork runs CEC on it and reads the result back through coeff and vType, which construct
 * fills, so construct must run first. doLayout keeps that order, optionally filters edges through
 * GBC for LGS, and hands every map it made to SC or EC once nothing reads it.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	
	//
	// Computes the bends of the edges by building a flow network and solving it.
	//  
	internal class WBC : NHS
	{
		/// <summary>
		/// Set with source by the Source setter; coeff, vType, bends and yNodes are all created on
		/// it.
		/// </summary>
		protected Graph graph;
		
		protected KGS source;
		
		/// <summary>
		/// Maps each segment to the solver edge whose solution value becomes its '&lt;' count;
		/// filled in construct, read in solveNetwork.
		/// </summary>
		private XBE coeff;
		/// <summary>
		/// Written only for segments whose O node got a solver node in construct.
		/// </summary>
		private XBE vType;
		private int numBends;
		private bool optimize;
		
		public WBC() : base()
		{
		}

		/// <summary>
		/// Half the total length of all bend strings from the last solveNetwork call.
		/// </summary>
		public virtual int NumBends
		{
			get
			{
				return numBends;
			}
		}

		
		public virtual KGS Source
		{
			set
			{
				this.source = value;
				// Must run before doLayout, since the maps are created on graph.
				graph = source.Q();
			}
			
		}

		//
		// Builds and solves the network, stores the resulting bends at the source
		// and optionally runs an additional optimization step.
		public virtual void  doLayout()
		{
			HDC.T(this, 1, "------->>> Entering Layout Phase");
			
			PNS timer = new PNS();
			PNS timer1 = new PNS();
			
			Graph solverGraph = new Graph();
			IEE solverCoordY = solverGraph.XS();
			XBE lowDummy = solverGraph.BC();
			XBE highDummy = solverGraph.BC();


			construct(solverGraph, solverCoordY, lowDummy, highDummy);
			HDC.T(this, 3, "Prof: ---> Constructing network took " + timer1);
			
			XBE bends = graph.BC();
			solveNetwork(solverGraph, solverCoordY, lowDummy, highDummy, bends);
			
			if (optimize)
			{
				LGS p1 = new LGS();
				OBE ye = graph.RE(NGS.S);
				EYS yNodes = source.M();
				// GBC gets bends, the ye map and source.M(), and decides which edges p1 handles.
				p1.S(source, new GBC(bends, ye, yNodes));
			}
			
			// bends is handed to source before graph.SC(bends) below.
			source.S(bends, graph.ZS().PE, SGS.bda);
			
			graph.SC(bends);
			graph.SC(vType);
			graph.SC(coeff);
			
			solverGraph.EC(solverCoordY);
			solverGraph.SC(lowDummy);
			solverGraph.SC(highDummy);
			
			HDC.T(this, 1, "Prof: -> Total running time of layout Phase: " + timer);
			HDC.T(this, 1, "<<<------- Leaving Layout Phase");
		}
		
		private void construct(Graph solverGraph, IEE solverCoordY, XBE lowDummy, XBE highDummy)
		{
			// Upper value for segment edges whose aux item is not in ye; e.g. graph.SS of 10 gives
			// 40.
			int k = 4 * graph.SS;
			KSE a = solverGraph.IE();
			KSE b = solverGraph.IE();
			this.vType = graph.BC();
			this.coeff = graph.BC();
			IEE yNodes = graph.XS();
			YSC dummyEdges = this.source.G();
			OBE ye = graph.RE(NGS.S);
			REE nIt = graph.IS();
			while (nIt.O)
			{
				KSE an = nIt.RE;
				// Only these nodes get a solver node, fed from a with upper value 4 - FE; e.g. FE
				// 1 gives 3.
				if (an.FE < 4)
				{
					KSE yNode = solverGraph.IE();
					solverCoordY.H(yNode, TYPE_BINARY);
					ABE e0 = solverGraph.ZE(a, yNode);
					lowDummy.H(e0, TYPE_BINARY);
					highDummy.G(e0, 4 - an.FE);
					yNodes.H(an, yNode);
				}
				nIt.G();
			}
			QSC outIt = this.source.J();
			while (outIt.O)
			{
				ZSC edge = outIt.FE();
				KSE sNode = solverGraph.IE();
				solverCoordY.H(sNode, TYPE_BINARY);
				// Each item gets one sNode: CE below 4 links from a with 4 - CE, CE above 4 links
				// to b with CE - 4, and source.H() links to b with CE + 4; CE exactly 4 on another
				// item adds no link.
				if (edge.S().CE < 4 && source.H() != edge)
				{
					ABE e1 = solverGraph.ZE(a, sNode);
					lowDummy.H(e1, TYPE_BINARY);
					highDummy.G(e1, 4 - edge.S().CE);
				}
				if (edge.S().CE > 4 && source.H() != edge)
				{
					ABE e2 = solverGraph.ZE(sNode, b);
					lowDummy.H(e2, TYPE_BINARY);
					highDummy.G(e2, edge.S().CE - 4);
				}
				if (source.H() == edge)
				{
					ABE e3 = solverGraph.ZE(sNode, b);
					lowDummy.H(e3, TYPE_BINARY);
					highDummy.G(e3, edge.S().CE + 4);
				}
				dummyEdges.EE(edge, sNode);
				outIt.G();
			}
			// A second pass is needed because uNode below is looked up in dummyEdges, which the
			// first pass fills for every item.
			QSC outIt2 = this.source.J();
			while (outIt2.O)
			{
				ZSC edge2 = outIt2.FE();
				KSE sNode = (KSE) dummyEdges.Q(edge2);
				YBE eIt = edge2.S();
				while (eIt.O)
				{
					ABE segment = eIt.PE;
					ZSC auxEdge = source.U(source.D(segment));
					KSE uNode = (KSE) dummyEdges.Q(auxEdge);
					ABE e4 = solverGraph.ZE(sNode, uNode);
					lowDummy.H(e4, TYPE_GENERAL);
					this.coeff.H(segment, e4);
					if (!ye.M(auxEdge))
						highDummy.H(e4, k);
					else
						highDummy.H(e4, TYPE_BINARY);
					// Null for nodes skipped by the first loop, so those segments get no vType
					// entry.
					KSE yNode = (KSE) yNodes.Q(segment.O);
					if (yNode != null)
					{
						ABE e5 = solverGraph.ZE(yNode, sNode);
						lowDummy.H(e5, TYPE_BINARY);
						highDummy.H(e5, TYPE_BOUNDED);
						this.vType.H(segment, e5);
					}
					eIt.G();
				}
				outIt2.G();
			}
			graph.EC(yNodes);
			// Sum of the upper values on a's edges; a gets it and b its negation, e.g. edges of 3
			// and 1 give +4 and -4.
			int yConstant = 0;
			YBE it = a.JE();
			while (it.O)
			{
				yConstant += highDummy.J(it.PE);
				it.G();
			}
			solverCoordY.G(a, yConstant);
			solverCoordY.G(b, - yConstant);
		}
		
		//
		// <summary>
		// Solves the constructed network and derives the bends of each edge from the solution.
		// </summary>
		// <param name="bends"> resulting bends of each edge</param>
		protected virtual void  solveNetwork(Graph solverGraph, IEE solverCoordY, XBE lowDummy, XBE highDummy, XBE bends)
		{
			PNS timer = new PNS();
			numBends=0;
			
			XBE x = solverGraph.BC();
			CEC p = new CEC();
			p.S(solverGraph, null, highDummy, lowDummy, solverCoordY, x, null);
			HDC.T(this, 3, "Prof: ---> Solving Network took " + timer);
			
			timer.V();
			HDC.T(this, 5, "Bends of edges: ");

			YBE edgeIt = graph.ZS();
			while (edgeIt.O)
			{
				ABE edge = edgeIt.PE;
				System.Text.StringBuilder buf = new System.Text.StringBuilder();
				// upperY, read from the solver edge of source.D(edge), becomes '>' and lowerY
				// becomes '<'; e.g. 2 and 1 give ">><", adding 3 to numBends.
				int lowerY = x.J(this.coeff.Q(edge));
				int upperY = x.J(this.coeff.Q(source.D(edge)));
				CorrectedToString(buf, (double) upperY, '>');
				CorrectedToString(buf, (double) lowerY, '<');
				numBends += buf.Length;
				bends.H(edge, buf.ToString());
				// Matches construct, where vType is written only when the segment's O node had FE
				// below 4.
				if (edge.O.FE >= 4)
				{
					source.P(edge, 1);
				}
				else
				{
					int first = x.J(this.vType.Q(edge));
					source.P(edge, first + 1);
				}
				edgeIt.G();
			}
			
			// Integer division, so an odd total rounds down.
			numBends /= 2;

			solverGraph.SC(x);
			HDC.T(this, 1, "Stat: Number of bends: " + numBends);
			HDC.T(this, 3, "Prof: ---> Parsing ILP solution took " + timer);
		}
		
		//
		// The given builder is appended the character ch the number 'integerValue' of times. 
		// <param name="builder"> StringBuilder that is to be appended.</param>
		// <param name="integerValue"> number of time that ch is to be appended.</param>
		// <param name="ch"> character that is to be appended.</param>
		private static void  CorrectedToString(System.Text.StringBuilder builder, double integerValue, char ch)
		{
			// The 0.001 offset absorbs small solver error: 2.9995 floors to 3, 2.0 stays 2, and
			// anything below 0.999 appends nothing.
			int i = MAC.S(System.Math.Floor(integerValue + ROUND_OFF));
			for (int d = 0; d < i; d++)
				builder.Append(ch);
		}
		
		//
		// Switches on an additional optimization step after the network has been solved.
		public virtual bool Optimize
		{
			get
			{
				return optimize;
			}
			
			set
			{
				optimize = value;
			}
			
		}
		
		private static double ROUND_OFF = 0.001;
		private static readonly System.Nullable<int> TYPE_BINARY = new System.Nullable<int>(0);
		private static readonly System.Nullable<int> TYPE_GENERAL = new System.Nullable<int>(1);
		private static readonly System.Nullable<int> TYPE_BOUNDED = new System.Nullable<int>(3);
		
		//
		// Selects the edges that are handled by the optimization step.
		sealed private class GBC : PO
		{
			private readonly XBE bends;
			private readonly OBE yNodes;
			private readonly EYS dummyEdges;
			
			public GBC(XBE bends, OBE yNodes, EYS dummyEdges)
			{
				this.bends = bends;
				this.yNodes = yNodes;
				this.dummyEdges = dummyEdges;
			}
			
			
			/// <summary>
			/// Accepts an edge with a non-empty bend string, or when yNodes (the ye map) holds
			/// dummyEdges.G of the edge or of dummyEdges.U(edge).
			/// </summary>
			public override bool M(object candidate)
			{
				ABE edge = (ABE) candidate;
				
				// edges with bends are always accepted
				return ((System.String) bends.Q(edge)).Length > 0 || yNodes.M(dummyEdges.G(edge)) || yNodes.M(dummyEdges.G(dummyEdges.U(edge)));
			}
		}
	}
}
