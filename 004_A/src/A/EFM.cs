/*
 * Wraps the core stage LH. Before LH runs, group nodes selected from the PFM.I provider are handed
 * to an OOM hider, and the three PFM data providers are detached from the graph. Afterwards the
 * providers are reattached, hider.F() is called and the NFM layouter runs on the hider's graph. GL
 * and PEC expose the two halves of this sequence separately and must be called in that order on
 * the same graph.
 */
using System;
using AWKGraph = zaldaNia.jalsaTro.Algorithms.Graph;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class EFM : JQ
	{
		private OOM hider; 
		private GCC groupKeys, nodeIds, parentIds;

		private NFM layouter;  

		public EFM() : base()
		{
			layouter = new NFM();
			// IEC reads and writes this flag, so by default EEC selects every group node.
			layouter.KEC = true;
		}

		public EFM( VMC core ) : this()
		{
			LH = core;
		} 

		public virtual bool IEC
		{
			get
			{
				return layouter.KEC;
			}
			set{ layouter.KEC = value; }
		}

		public virtual void GL( OFC graph )
		{
			this.EEC((AWKGraph)graph);
			REC( (AWKGraph)graph );									
		}

		public virtual void PEC( OFC graph )
		{
			LEC( (AWKGraph)graph );
			UEC();
		}

		internal virtual void EEC(AWKGraph graph)
		{
			// Without a group provider nothing is selected and hider stays null, which makes UEC
			// do nothing.
			GCC groups = graph.LC( PFM.I );

			if ( groups != null )
			{
				bool hideAll = IEC;
				JSM usedParents = new JSM();
				// When IEC is false, only group nodes whose id appears as some node's parent id
				// are selected; a group no node names as parent is skipped.
				if ( !hideAll )
				{
					GCC parentProvider = graph.LC( PFM.M );
					SCC it = graph.AB();
					while ( it.J )
					{
						usedParents.K( parentProvider.F( it.LC ) );
						it.Q();
					}
				}

				hider = new OOM(graph);
				GCC ids = graph.LC( PFM.G );
				SCC node = graph.AB();
				while ( node.J )
				{
					DBC elem = node.LC;
					if ( groups.K(elem) && ( hideAll || usedParents.Contains( ids.F(elem) ) ) )
						hider.W(elem);
					node.Q();
				}
			}

		}

		internal virtual void UEC()
		{
			if ( hider != null )
			{
				hider.F();
				layouter.YL( (OFC)hider.T );
				hider = null;
			}
		}


		public virtual UFM YK
		{
			get
			{
				return layouter.YK;
			}
			set{ layouter.YK = value;  }
		}

		/// <summary>
		/// Must run after EEC, which still reads these three providers from the graph.
		/// </summary>
		internal virtual void REC( AWKGraph graph )
		{
			groupKeys = graph.LC( PFM.I );
			nodeIds = graph.LC( PFM.G );
			parentIds = graph.LC( PFM.M );
			if ( groupKeys != null )
			{
				graph.UM( PFM.I );
			}
			if ( nodeIds != null ) 
			{
				graph.UM( PFM.G );
			}
			if ( parentIds != null )
			{
				graph.UM( PFM.M );
			}
		}

		internal virtual void LEC( AWKGraph graph )
		{
			if ( groupKeys != null )
			{
				graph.EM( PFM.I, groupKeys );
			}
			if ( nodeIds != null )
			{
				graph.EM( PFM.G, nodeIds );
			}
			if ( parentIds != null )
			{
				graph.EM( PFM.M, parentIds );
			}

			// Clearing the stash keeps a repeated call from reattaching the same providers twice.
			groupKeys = null;
			nodeIds = null;
			parentIds = null;
		}

		// layout
		public override bool PL( OFC graph )
		{
			bool li = true;
			// With no core stage set, both PL and YL do nothing and PL reports true.
			if ( LH != null )
			{
				this.EEC( (AWKGraph)graph );
				REC( (AWKGraph)graph );									
				li = LH.PL(graph);
				LEC( (AWKGraph)graph );
				UEC();
			}
			return li;
		}

		public override void YL( OFC graph )
		{
			if ( LH != null )
			{
				this.EEC( (AWKGraph)graph );
				REC( (AWKGraph)graph );									
				LH.YL(graph);
				LEC( (AWKGraph)graph );
				UEC();
			}
		}

	} // EFM
} // namespace A
