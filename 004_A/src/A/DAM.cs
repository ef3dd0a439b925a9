/*
 * Runs an iterative relaxation over an MWB matrix built from the graph and the FUC distance. YL
 * first passes the graph's KB() collection to an OOM hider. It then resets every item and calls
 * Relax until the matrix total reaches zero. After that it repeatedly asks YZ.M for new pairs
 * through an OverlapCollector, relaxing again while any are added. Both loops also stop on the WV
 * abort check or once Relax sets timedOut, and hider.F() runs at the end.
 */
using System;
using AWKGraph = zaldaNia.jalsaTro.Algorithms.Graph;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public class DAM : JQ
	{
		internal const double M = 0.1;
		private const double MinImprovement = 0.0001;
		public static readonly Object QM = "y.layout.organic.OrganicRemoveOverlapsStage.FIXED_NODE_DPKEY";

		private long startTime = 0;
		private int rounds = 0;

		private long maxDuration = Int64.MaxValue;
		private double minimalDistance = 10;

		private bool timedOut = false;

		public DAM( VMC core ) : base(core)
		{
		}

		public DAM() : base()
		{
		}
    
		public virtual long EL
		{
			get
			{
				return maxDuration;
			}
			set
			{
				// Negative limits are stored as 0, so the elapsed-time check in Relax never
				// compares against a negative bound.
				maxDuration = Math.Max(0L, value);
			}
		}

		public virtual double FUC
		{
			get
			{
				return minimalDistance;
			}
			set
			{
				minimalDistance = value;
			}
		}

		/// <summary>
		/// Accepts every graph; no precondition is checked.
		/// </summary>
		public override bool PL( OFC graph )
		{
			return true;
		}

		public override void YL( OFC graph )
		{
			if ( LH != null )
				LH.YL( graph );

			// Per-run state is reset here because Relax reads startTime and keeps counting rounds
			// across all its calls within one run.
			startTime = VSM.P();
			timedOut = false;
			rounds = 0;

			OOM hider = new OOM( (AWKGraph)graph );
			hider.W( ((AWKGraph)graph).KB() );

			MWB nlm = new MWB( (AWKGraph)graph, minimalDistance );

			double remaining = Double.MaxValue;
			WV abort = WV.MC( (AWKGraph)graph );
			// Relax can return early with a positive total when progress stalls; the loop then
			// resets each item with I() and relaxes again.
			while ( !abort.J() && !timedOut && remaining > 0 )
			{
				EWB.G( nlm );
				for ( int i = 0; i < nlm.R(); i++ )
				{
					nlm.G(i).I();
				}
				remaining = this.Relax( nlm );
			}

			bool changed = true;
			while ( !abort.J() && !timedOut && changed )
			{
				EWB.G( nlm );
				// A fresh collector per pass makes changed reflect only pairs reported in this
				// pass; the loop ends on the first pass that adds none.
				OverlapCollector kc = new OverlapCollector( nlm );
				YZ.M( nlm.S(), kc );
				changed = kc.G();
				if ( changed )
				{
					for ( int i = 0; i < nlm.R(); i++ )
					{
						nlm.G(i).I();
					}
					this.Relax( nlm );
				}
			}

			nlm.U();
          
			hider.F();
		}

		/// <summary>
		/// Starts from the matrix total H() and sweeps every item, placing each at the w-weighted
		/// mean of its neighbours' coordinates, each offset by link.U() along the direction from
		/// neighbour to item, then folds each link's change into the returned total.
		/// </summary>
		private double Relax( MWB matrix )
		{
			double li = matrix.H();
			if ( li == 0 )
				return 0;

			// Seeding previous at twice the total guarantees the first sweep; afterwards a sweep
			// must cut the total by more than 0.01% of the previous value, e.g. 100 down to 99.995
			// drops only 0.005 (< 0.01) and returns.
			double previous = 2 * li;
			ZCB items = matrix.M();
			while ( li > 0 )
			{
				if ( !( previous - li > MinImprovement * previous ) )
					return li;
				rounds++;
				previous = li;
				for ( int n = 0; n < items.Count; n++ )
				{
					YWB item = (YWB)items.PB(n);
					// Items without a positive U() or already flagged by G() keep their position.
					if ( !( item.U() > 0 ) || item.G() )
						continue;

					double sumX = 0, sumY = 0, weights = 0;
					double maxFixed = double.MinValue;
					for ( int k = 0; k < item.K(); k++ )
					{
						ISB link = item.G(k);
						YWB other = link.G(item);
						double ox = other.P();
						double oy = other.I();
						if ( other.H() && oy > maxFixed )
							maxFixed = oy;
						double dx = item.P() - ox;
						double dy = item.I() - oy;
						double d = Math.Sqrt( dx * dx + dy * dy );
						if ( d == 0 )
						{
							// Coincident centres have no direction; push along the x axis.
							dx = 1;
							dy = 0;
							d = 1;
						}
						double f = link.U() / d;
						double w = link.L();
						sumX += w * ( ox + f * dx );
						sumY += w * ( oy + f * dy );
						weights += w;
					}
					item.I( sumX / weights );
					item.G( sumY / weights );

					for ( int k = 0; k < item.K(); k++ )
					{
						ISB link = item.G(k);
						double before = link.P();
						double after = link.H();
						// Each non-zero change is added to li and also passed to both link.G() and
						// link.M() through M(delta).
						double delta = after - before;
						YWB other = link.G(item);
						if ( other.H() && after >= before && after > 0 )
							item.G( true );
						if ( delta != 0 )
						{
							li += delta;
							link.G().M( delta );
							link.M().M( delta );
						}
					}

					// A flagged item whose U() has reached S() gets its P() value set 0.1 (M) past
					// the largest oy among its H() neighbours.
					if ( item.U() >= item.S() && item.G() )
						item.P( maxFixed + M );
				}

				// timeout
				if ( rounds == 1500 )
				{
					rounds = 0;
					if ( VSM.P() - startTime > maxDuration )
					{
						timedOut = true;
						return li;
					}
				}
			}
			return li;
		}

		private class OverlapCollector : YZ.QT
		{
			private readonly MWB matrix;
			private bool found;
			internal OverlapCollector( MWB matrix ) 
			{
				this.matrix = matrix;
			}						

			public virtual bool G()
			{
				return found;
			}

			public virtual void H( Object first, Object second )
			{
				YWB source = (YWB)first;
				YWB target = (YWB)second;

				// Pairs where both ends report H() are not added to the matrix and do not set
				// found.
				if ( source.H() && target.H() ) 
					return;

				matrix.G( source, target );
				this.found = true;
			}
		}
	} // DAM
} // namespace A
