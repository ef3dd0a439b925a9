using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// A layerer that delegates to a core layerer and uses a layer estimator
	/// when the graph consists of several parts.
	/// </summary>
	public class TAE : RNE
	{
	    /// <summary>
		/// The core layering algorithm.
		/// </summary>
		private RNE layerer;

		/// <summary>
		/// The layer estimator.
		/// </summary>
		private LRE estimator;

		/// <summary>
		/// The comparer used to order the parts of the graph.
		/// </summary>
		private IComparer orderer;
		
		
		/// <summary>
		/// Creates a new instance using the given core layerer.
		/// </summary>
		/// <param name="layerer">
		/// The core layering algorithm.
		/// </param>
		public TAE(RNE layerer) : this(layerer, (LRE) new TRE(), null)
		{
		}
		
		
		/// <summary>
		/// Creates a new instance using the given core layerer.
		/// </summary>
		/// <param name="layerer">
		/// The core layering algorithm.
		/// </param>
		/// <param name="estimator">The layer estimator to use.</param>
		/// <param name="orderer">A comparer that orders the parts of the graph.
		/// Can be <code>null</code>, if the default order should be used.
		/// </param>
		public TAE(RNE layerer, LRE estimator, IComparer orderer)
		{
			if (layerer == null)
			{
				throw new System.ArgumentNullException();
			}
			if (estimator == null)
			{
				throw new System.ArgumentNullException();
			}
			this.orderer = orderer;
			this.estimator = estimator;
			this.layerer = layerer;
		}
		
		/// <summary>
		/// Assigns the layers of the graph, one part after another if the
		/// graph consists of more than one part.
		/// </summary>
		/// <seealso cref="TRE"/>
		public virtual void AZ(FZE graph, WVE layers, GVE layoutData)
		{
			RNE coreLayerer = this.BU;
			LRE layerEstimator = this.MY;
			IEE partIds = graph.XS();
			try
			{
				// A single part is layered directly. Any other count, zero included, takes the
				// per-part path.
				int partCount = PEE.S(graph, partIds);
				if (partCount != 1)
				{
					VSE[] parts = new VSE[partCount];
					for (int i = 0; i < parts.Length; i++)
					{
						parts[i] = new VSE();
					}
                    REE cursor = graph.IS();
                    while (cursor.O)
					{
                        KSE node = cursor.RE;

                        // Each node goes into the list for its part, indexed by the part id taken
                        // from partIds.
                        parts[partIds.J(node)].M((object) node);

                        cursor.G();
					}

                    this.QY(parts, partIds);

                    VDC hider = new VDC(graph, partIds);
					for (int i = 0; i < partCount; i++)
					{
						// The part id comes from the first node of the sorted list, so the order
						// set by QY decides the processing order. An empty list would break here.
						object partId = partIds.Q(parts[i].GS());

					    // Only the current part is kept visible while the core layerer runs. The
					    // estimator then merges the part's layers into the shared result.
					    hider.Q(partId);

						WVE partLayers = layers.T();

						coreLayerer.AZ(graph, partLayers, layoutData);
						layerEstimator.P(graph, layoutData, partLayers, layers);
					}
					hider.G();
				}
				else
				{
					coreLayerer.AZ(graph, layers, layoutData);
				}
			}
			finally
			{
				// The part-id map is disposed even when layering throws.
				graph.EC(partIds);
			}
		}
		
		/// <summary>
		/// Sorts the given parts using the comparer returned by <see cref="DY"/>,
		/// if one is set.
		/// </summary>
		/// <param name="parts">
		/// The node lists of the parts.
		/// </param>
		/// <param name="partIds">
		/// The part index of each node.
		/// </param>
		protected virtual void QY(VSE[] parts, OBE partIds)
		{
			IComparer comparer = this.DY;
			if (comparer != null)
			{
                TLE.Z((Array)parts, comparer);
			}
		}
		
		/// <summary>
		/// Gets or sets the core layering algorithm.
		/// </summary>
		public virtual RNE BU
		{
            get
            {
                return this.layerer;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                this.layerer = value;
            }
		}
		
        /// <summary>
        /// Gets or sets the layer estimator.
        /// </summary>
        public virtual LRE MY
        {
            get
            {
                return this.estimator;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this.estimator = value;
            }
        }

        /// <summary>
        /// Gets or sets the comparer that orders the parts of the graph.
        /// </summary>
        public virtual IComparer DY
        {
            get
            {
                return this.orderer;
            }
            set
            {
                this.orderer = value;
            }
        }
	}
}
