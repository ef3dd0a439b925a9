/*
 * Lays out a graph as a pipeline of configurable stages. LXS keeps the settings, and PF uses them
 * to build the pipeline and run it on the graph. PF first puts temporary data on the graph: a
 * partition orientation provider, edge weights and work maps. It then prepares the groups, runs an
 * MGS layouter with two stages chosen by simpleMode plus an EHS compactor, and finally removes its
 * maps and puts back the orientation provider that was there before.
 */
namespace A
{
	/// <summary>
	/// Holds the layout settings. Each setter only stores its value, and PF reads the values only
	/// when it runs, so a change applies to the next PF call.
	/// </summary>
	internal class LXS : YCE
	{
		/// <summary>
		/// When true, PF uses the TSC/WGS stages and allocates one node map. When false, it builds
		/// an ABC helper graph with the BBC/DBC stages and three node maps. The flag is also passed
		/// to the group handler.
		/// </summary>
		private bool simpleMode = false;

		/// <summary>
		/// Passed to the layouter directly, and to the compactor through M().
		/// </summary>
		private int spacing = 25;
		private bool optimizeRoutes = true;
		private int optimizationLimit = 50;
		protected short big = 1;
		/// <summary>
		/// bih and bij start at 0 and are passed to the compactor in PF.
		/// </summary>
		protected short bih;
		protected short bii = 1;
		protected short bij;
		/// <summary>
		/// Cast to int when it is passed to the compactor.
		/// </summary>
		private short compactionLevel = 2;
		/// <summary>
		/// Read by the alignment stage only, so it has no effect in simple mode.
		/// </summary>
		protected DGS bil;
		private bool alternativeCompaction = false;
		private bool postProcessing = true;
		private bool alignNodes;
		private bool fixedPorts;
		private bool optionFlag;
		/// <summary>
		/// Both group fields are replaced on every PF call by whatever the graph holds under RXS.Q
		/// and RXS.M, which may be null.
		/// </summary>
		private OBE sourceGroups;
		private OBE targetGroups;
		private SUE defaultInsets = null;
		/// <summary>
		/// Set only by the constructor; registered on the graph only while PF runs.
		/// </summary>
		private AJE partitionOrientation = null;
		private bool extendedMode = false;
		private bool layoutFlag = false;

		public LXS(AJE orientation)
		{
			this.bil = new JGS();
			this.partitionOrientation = orientation;
		}

		public virtual SUE D()
		{
			return this.defaultInsets;
		}

		public virtual void S(SUE value)
		{
			this.defaultInsets = value;
		}

		public virtual bool S()
		{
			return this.optionFlag;
		}

		public virtual void T(bool value)
		{
			this.optionFlag = value;
		}

		public virtual bool T()
		{
			return this.fixedPorts;
		}

		public virtual void R(bool value)
		{
			this.fixedPorts = value;
		}

		public virtual bool G()
		{
			return this.layoutFlag;
		}

		public virtual void S(bool value)
		{
			this.layoutFlag = value;
		}

		public virtual bool I()
		{
			return this.extendedMode;
		}

		public virtual void I(bool value)
		{
			this.extendedMode = value;
		}

		/// <summary>
		/// PF reads this getter, not the field, for the compactor, so an override changes compactor
		/// spacing but not layouter spacing.
		/// </summary>
		public virtual int M()
		{
			return this.spacing;
		}

		public virtual void P(int value)
		{
			this.spacing = value;
		}

		public virtual bool O()
		{
			return this.simpleMode;
		}

		public virtual void L(bool value)
		{
			this.simpleMode = value;
		}

		public virtual short Q()
		{
			return this.big;
		}

		public virtual void S(short value)
		{
			this.big = value;
		}

		public virtual short J()
		{
			return this.bih;
		}

		public virtual void P(short value)
		{
			this.bih = value;
		}

		public virtual short P()
		{
			return this.bii;
		}

		public virtual void T(short value)
		{
			this.bii = value;
		}

		public virtual short F()
		{
			return this.bij;
		}

		public virtual void R(short value)
		{
			this.bij = value;
		}

		public virtual short R()
		{
			return this.compactionLevel;
		}

		public virtual void L(short value)
		{
			this.compactionLevel = value;
		}

		public virtual bool U()
		{
			return this.optimizeRoutes;
		}

		public virtual void P(bool value)
		{
			this.optimizeRoutes = value;
		}

		public virtual int H()
		{
			return this.optimizationLimit;
		}

		public virtual void S(int value)
		{
			this.optimizationLimit = value;
		}

		public virtual DGS K()
		{
			return this.bil;
		}

		public virtual void S(DGS value)
		{
			this.bil = value;
		}

		public virtual void F(bool value)
		{
			this.alternativeCompaction = value;
		}

		public virtual void K(bool value)
		{
			this.postProcessing = value;
		}

		public virtual void Z(bool value)
		{
			this.alignNodes = value;
		}

		/// <summary>
		/// Returns whether orthogonal layout style can be used for the specified graph.
		/// </summary>
		/// <param name="graph">the graph to query for layoutability</param>
		public virtual bool RF(FZE graph)
		{
			// No check is made, so every graph is accepted.
			return true;
		}

		public virtual void PF(FZE graph)
		{
			// Saves any existing orientation provider and its value for this graph, so they can be
			// restored at the end of PF.
			OBE oldOrientationProvider = graph.RE("PARTITION_ORIENTATION_DPKEY");
			AJE oldOrientation = oldOrientationProvider == null ? null : (AJE) oldOrientationProvider.Q(graph);
			graph.LC("PARTITION_ORIENTATION_DPKEY", TDC.L(this.partitionOrientation));
			new PNS();
			// Every edge gets weight 5 before the group handler runs. The map is also registered
			// under EHS.awb so later stages can find it.
			IEE edgeWeights = graph.XS();
			graph.LC(EHS.awb, edgeWeights);
			REE cursor = graph.IS();
			while (cursor.O)
			{
				edgeWeights.G(cursor.RE, 5);
				cursor.G();
			}
			IXS groupHandler = new IXS();
			XBE insetsMap = (XBE) graph.RE(EUE.TE);
			// The listener merges the insets of grouped nodes in the graph's EUE.TE map.
			groupHandler.P((EUS) new InsetsMergeListener(this, graph, insetsMap));
			groupHandler.S(this.simpleMode);
			this.sourceGroups = graph.RE(RXS.Q);
			this.targetGroups = graph.RE(RXS.M);
			IEE workMap = graph.XS();
			// Prepares the groups before the stages are built. It uses workMap, which both
			// branches and the post-processing step read.
			groupHandler.S(graph, workMap, this.sourceGroups, this.targetGroups, edgeWeights);
			MGS layouter = new MGS();
			layouter.S(this.spacing);
			layouter.L(this.G());
			layouter.S(this.defaultInsets);
			XBE originalNodes = null;
			XBE simpleMap = null;
			ABC helperGraph = null;
			XBE layerMap = null;
			XBE nodeInfo = null;
			UHS firstStage;
			NHS secondStage;
			if (this.simpleMode)
			{
				simpleMap = graph.BC();
				TSC simpleStage = new TSC();
				simpleStage.S(true);
				simpleStage.S(simpleMap);
				firstStage = simpleStage;
				WGS placementStage = new WGS();
				placementStage.P(simpleMap);
				placementStage.P(100);
				placementStage.S(20);
				secondStage = placementStage;
			}
			else
			{
				helperGraph = new ABC((zaldaNia.jalsaTro.Algorithms.Graph) graph);
				originalNodes = graph.BC();
				layerMap = graph.BC();
				nodeInfo = graph.BC();
				// Fills helperGraph, layerMap, workMap and nodeInfo. The routing and alignment
				// stages set up below read these structures.
				groupHandler.S(graph, helperGraph, layerMap, workMap, nodeInfo);
				BBC routingStage = new BBC();
				routingStage.CE(helperGraph);
				routingStage.P(layerMap);
				routingStage.P(true);
				routingStage.S(workMap);
				routingStage.R(originalNodes);
				routingStage.L(nodeInfo);
				routingStage.S(this.optimizeRoutes);
				routingStage.S(groupHandler.P());
				routingStage.S(this.optimizationLimit);
				firstStage = routingStage;
				DBC alignmentStage = new DBC();
				alignmentStage.P(this.alignNodes);
				alignmentStage.S(helperGraph);
				alignmentStage.T(layerMap);
				alignmentStage.S(this.extendedMode);
				alignmentStage.S((OBE) originalNodes);
				alignmentStage.S(workMap);
				alignmentStage.R(nodeInfo);
				alignmentStage.L(groupHandler.P());
				alignmentStage.S(this.bil);
				secondStage = alignmentStage;
			}
			EHS compactor = new EHS();
			compactor.P(this.alternativeCompaction);
			compactor.J(this.M());
			compactor.S(this.bih);
			compactor.P(this.bij);
			compactor.S((int) this.compactionLevel);
			compactor.S(true);
			layouter.S(firstStage);
			layouter.S(secondStage);
			layouter.S((BHS) compactor);
			layouter.S((NUS) new PUS());
			// True only when the graph has a provider under JDE.S.
			layouter.S(!(graph.RE(JDE.S) == null));
			layouter.K(this.fixedPorts);
			// NF is called before PF runs the layout on the graph.
			layouter.NF();
			layouter.PF(graph);
			// Post-processing reads workMap, so it must run before workMap is disposed below.
			if (this.postProcessing)
			{
				groupHandler.S(graph, workMap);
			}
			// Releases the structures allocated in the matching branch above. Maps from BC are
			// freed with SC, and maps from XS with EC.
			if (this.simpleMode)
			{
				graph.SC(simpleMap);
			}
			else
			{
				helperGraph.S();
				graph.SC(originalNodes);
				graph.SC(layerMap);
				graph.SC(nodeInfo);
			}
			graph.EC(workMap);
			groupHandler.S((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			// The EHS.awb key is removed before the edge weight map it points to is disposed.
			graph.TC(EHS.awb);
			graph.EC(edgeWeights);
			// Restores the graph's earlier state: the key is removed if it was absent, or
			// re-registered with the saved orientation.
			if (oldOrientationProvider == null)
			{
				graph.TC("PARTITION_ORIENTATION_DPKEY");
			}
			else
			{
				graph.LC("PARTITION_ORIENTATION_DPKEY", TDC.L(oldOrientation));
			}
		}

		protected virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Passes the lengths of graph.NC and graph.PC to HDC.T as text.
			HDC.T("Node Map Count: " + graph.NC.Length);
			HDC.T("Edge Map Count: " + graph.PC.Length);
			return;
		}

		/// <summary>
		/// Does nothing. L() does nothing either, and Z() always returns 0.
		/// </summary>
		public virtual void S(KGS value)
		{
			return;
		}

		public virtual void L()
		{
			return;
		}

		public virtual int Z()
		{
			return 0;
		}

		/// <summary>
		/// Receives group events from IXS. Only BE changes data; the other callbacks are empty.
		/// </summary>
		private class InsetsMergeListener : EUS
		{
			private readonly FZE graph;

			private readonly XBE insetsMap;

			private readonly LXS owner;

			public virtual void SE(ABE source, ZSC[] targetEdges, ZSC[] sourceEdges)
			{
			}

			/// <summary>
			/// Merges the target's insets into its sources. A source with no insets is given
			/// targetInsets.F(). Otherwise K is raised to the maximum for every source, T only for
			/// the first source and R only for the last. Example: target K=4, T=6, R=3 with two
			/// sources (K=2, T=1, R=5) and (K=7, T=0, R=1) gives (K=4, T=6, R=5) and (K=7, T=0,
			/// R=3). If the target has no insets, nothing changes.
			/// </summary>
			public virtual void BE(ABE target, ABE[] sources)
			{
				SUE targetInsets = (SUE) this.insetsMap.Q(target);
				if (targetInsets != null)
				{
					int i;
					for (i = 0; i < sources.Length; i++)
					{
						ABE source = sources[i];
						SUE sourceInsets = (SUE) this.insetsMap.Q(source);
						if (sourceInsets == null)
						{
							this.insetsMap.H(source, targetInsets.F());
						}
						else
						{
							double left = System.Math.Max(sourceInsets.K, targetInsets.K);
							sourceInsets.K = left;
							if (i == 0)
							{
								double top = System.Math.Max(sourceInsets.T, targetInsets.T);
								sourceInsets.T = top;
							}
							if (i == sources.Length - 1)
							{
								double right = System.Math.Max(sourceInsets.R, targetInsets.R);
								sourceInsets.R = right;
							}
						}
					}
				}
			}

			public virtual void EE(ABE[] sources, ABE target)
			{
			}

			public virtual void CE(ABE source, ZSC[] targetEdges, ZSC[] sourceEdges)
			{
			}

			internal InsetsMergeListener(LXS owner, FZE graph, XBE insetsMap)
			{
				this.owner = owner;
				this.graph = graph;
				this.insetsMap = insetsMap;
			}
		}
	}
}
