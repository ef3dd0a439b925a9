/*
 * Delegates the orthogonal layout to an AHS core and handles special cases around it. PF hides
 * some edges, configures a JZE router, and runs the base pipeline, which calls TK. It then unhides
 * those edges, processes them with JHE, and can place their labels with VX. TK lays out a graph
 * with SS zero or BS one without the core, and in the BS-one case hands the work to an LUE
 * configured with this stage's options.
 */
using System;

namespace A
{
	/// <summary> Layout stage that delegates an orthogonal layout to a core layouter
	/// and handles labels of edges which were hidden during the layout.
	/// </summary>
	/// <seealso cref="A.EUE"/>
	public class NUE:NO
	{
		private AHS coreLayouter;
		private double qualityLevel;
		private bool labelingEnabled;
		private bool labelingRequired;
		private EZE labelTranslator;
		private SUE defaultDistances;
		private bool distanceOption;

		public NUE()
		{
			coreLayouter = new AHS();
			labelTranslator = new HDE();
			EF = false;
			XK = false;
			// Starts with the core's own SF, JK and PK settings. Setting ABE to 1 turns on both
			// core quality flags.
			SF = coreLayouter.SF;
			JK = coreLayouter.JK;
			PK = coreLayouter.PK;
			this.ABE = 1d;
			AJE aje = new AJE();
			YK = aje;
			aje.YF = false;
		}

		public static readonly object TE = LUE.TE;

		virtual public bool SBE
		{
			get
			{
				return distanceOption;
			}
			
			set
			{
				this.distanceOption = value;
			}
			
		}
		virtual public bool VBE
		{
			get
			{
				return coreLayouter.I();
			}
			
			set
			{
				coreLayouter.R(value);
			}
			
		}
		virtual public bool CBE
		{
			get
			{
				return coreLayouter.R();
			}
			
			set
			{
				coreLayouter.L(value);
			}
			
		}
		/// <summary>Hook for providing a custom default distances instance. </summary>
		protected virtual SUE AD()
		{
			return new SUE();
		}

		/// <summary>Gets or sets the default distances. </summary>
		virtual public SUE ZD
		{
			get
			{
				if (defaultDistances == null)
				{
					defaultDistances = AD();
				}
				return defaultDistances;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				defaultDistances = value;
			}
			
		}
		virtual public bool NK
		{
			get
			{
				EZE labelLayoutTranslator = QK;
				HDE translator = labelLayoutTranslator as HDE;
				if (translator != null)
				{
					return translator.IW;
				}
				if (labelingRequired)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			
			set
			{
				this.labelingRequired = value;
				DM = labelingEnabled;
			}
			
		}
		virtual public bool DM
		{
			get
			{
				EZE labelLayoutTranslator = QK;
				HDE translator = labelLayoutTranslator as HDE;
				if (translator != null)
				{
					if (!translator.ZW)
					{
						return false;
					}
					return translator.KW;
				}
				if (labelingEnabled)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			
			set
			{
				this.labelingEnabled = value;
				if (labelingEnabled || labelingRequired)
				{
					QK = labelTranslator;
					HDE translator = QK as HDE;
					if (translator != null)
					{
						translator.ZW = labelingEnabled;
						translator.KW = labelingEnabled;
						translator.IW = labelingRequired;
					}
					BF = true;
				}
				else
				{
					BF = false;
				}
			}
			
		}
		virtual public double ABE
		{
			get
			{
				return qualityLevel;
			}
			
			set
			{
				// Thresholds: a value of at least 0.5 turns on T, and a value of at least 0.2
				// turns on S. For example, 0.3 gives T false and S true.
				coreLayouter.T((value < 0.5?0:1) != 0);
				coreLayouter.S((value < 0.2?0:1) != 0);
				qualityLevel = value;
			}
			
		}
		virtual public int OF
		{
			get
			{
				return coreLayouter.T();
			}
			
			set
			{
				coreLayouter.P(value);
			}
			
		}
		public override EZE JK
		{
			set
			{
				base.JK = value;
			}
			
		}
		public override bool LK(FZE graph)
		{
			return coreLayouter.LK(graph);
		}
		/// <summary>
		/// The layout algorithm itself.
		/// </summary>
		public override void TK(FZE graph)
		{
			if (graph.SS == 0)
			{
				// With SS zero, IS().RE is placed at the origin through LN and no core runs.
				graph.LN(graph.IS().RE, 0d, 0d);
				return;
			}
			if (graph.BS == 1)
			{
				LUE singleLayouter = new LUE();
				singleLayouter.DM = DM;
				singleLayouter.OF = OF;
				singleLayouter.CBE = CBE;
				singleLayouter.JBE = VBE;
				singleLayouter.SBE = SBE;
				singleLayouter.NK = NK;
				singleLayouter.PF(graph);
				return;
			}
			// The default distances, current router and SBE option are pushed to the core on every
			// run.
			this.coreLayouter.S(ZD);
			this.coreLayouter.JK = JK;
			this.coreLayouter.P(SBE);
			this.coreLayouter.TK(graph);
		}
		
		public override void PF(FZE graph)
		{
			UBE hiddenEdges = new UBE();
			XBE hiddenMap = TJC.R();
			KDC hider = new KDC(graph);
			if (!this.XK)
			{
				OIC checker = new OIC(graph);
				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					// Edges with BE whose source satisfies checker.D are recorded and hidden
					// before the layout. checker.W is called after the scan.
					if (edge.BE && checker.D(edge.O))
					{
						hiddenEdges.M((object) edge);
						hiddenMap.U(edge, true);
						hider.J(edge);
					}
					edges.G();
				}
				checker.W();
			}

			if (this.JK is JZE)
			{
				JZE router = (JZE) this.JK;
				// Both router spacings follow OF. RG is on when labeling is either required or
				// enabled.
				router.AG = OF;
				router.IG = OF;
				bool option;
				if (NK)
				{
					option = true;
				}
				else
				{
					option = DM;
				}
				router.RG = option;
			}

			base.PF(graph);
			// When hiddenEdges.G holds, the method returns without unhiding or post-processing.
			if (hiddenEdges.G)
			{
				return;
			}

			hider.Q();
			// JHE.PN temporarily holds a provider built from hiddenMap, and any previous value is
			// restored afterwards.
			OBE previous = graph.RE(JHE.PN);
			graph.LC(JHE.PN, TDC.K(hiddenMap));
			new JHE().PF(graph);
			graph.TC(JHE.PN);
			if (previous != null)
			{
				graph.LC(JHE.PN, previous);
			}

			// Labels of hidden edges are placed only if BF is set, QK is an HDE and its KW is
			// true. VX.BA receives an empty first list.
			if (!BF)
			{
				return;
			}
			if (!(QK is HDE))
			{
				return;
			}
			if (!((HDE) QK).KW)
			{
				return;
			}

			MBE labels = new MBE();
			YBE hidden = hiddenEdges.DS();
			while (hidden.O)
			{
				UQE[] edgeLabels = graph.MC(hidden.PE);
				for (int i = 0; i < edgeLabels.Length; i++)
				{
					labels.M((object) edgeLabels[i]);
				}
				hidden.G();
			}
			VX labeler = new VX();
			labeler.BA(graph, new MBE(), labels);
		}
	}
}
