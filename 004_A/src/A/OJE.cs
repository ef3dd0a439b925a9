/*
 * Runs a graph layout in stages held in three pluggable fields. The finder fills a node map from
 * graph.XS(), and an edge map from graph.BC() gets true for each edge whose two ends have
 * different values in that node map. AV, when set, runs while a KDC built from the flagged edges
 * is active. Then the optional placer and the optional router each receive both maps. The finder
 * is required, while a null placer or router is simply skipped. Both maps are made at the start of
 * PF and passed to graph.SC and graph.EC once every stage has used them.
 */
using System;
namespace A
{
	public class OJE:JG
	{
		internal OJE.IJE partitionFinder;
		internal OJE.ZJE partitionPlacer;
		internal OJE.QJE interEdgeRouter;
		
		public OJE()
		{
		}
		
		public override bool RF(FZE graph)
		{
			return LK(graph);
		}
		
		public override void PF(FZE graph)
		{
			// The finder is checked before any map is created, so a missing finder leaves the
			// graph untouched.
			if (this.partitionFinder == null)
			{
				throw new System.InvalidOperationException("PartitionFinder must not be null");
			}
			IEE partition = graph.XS();
			this.partitionFinder.L(graph, partition);
			XBE interEdges = graph.BC();
			YBE edgeCursor = graph.ZS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				// Every edge gets an explicit true or false entry, compared with ==, so the later
				// stages can read the flag for any edge.
				interEdges.U(edge, !(partition.J(edge.O) == partition.J(edge.G)));
				edgeCursor.G();
			}
			if (this.AV != null)
			{
				// There is no try/finally here, so if AV.PF throws, hider.Q is never called.
				KDC hider = new KDC(graph);
				hider.J(new UBE(graph.ZS(), (OBE) interEdges));
				AV.PF(graph);
				hider.Q();
			}
			if (this.partitionPlacer != null)
			{
				this.partitionPlacer.P(graph, partition, interEdges);
			}
			if (this.interEdgeRouter != null)
			{
				this.interEdgeRouter.I(graph, partition, interEdges);
			}
			// Both maps are handed on only here, after the placer and router have finished with
			// them.
			graph.SC(interEdges);
			graph.EC(partition);
		}
		virtual public OJE.IJE EX
		{
			set
			{
				partitionFinder = value;
			}
			
			get
			{
				return partitionFinder;
			}
			
		}
		virtual public OJE.ZJE SX
		{
			set
			{
				partitionPlacer = value;
			}
			
			get
			{
				return partitionPlacer;
			}
			
		}
		virtual public OJE.QJE CX
		{
			set
			{
				interEdgeRouter = value;
			}
			
			get
			{
				return interEdgeRouter;
			}
			
		}
		public interface IJE
		{
			void L(FZE graph, IEE partition);
		}
		
		/// <summary>
		/// Placer that runs its own JZE layouter between KDC.J and KDC.Q calls built from the
		/// flagged edges, the same pattern PF uses around AV. The partition argument is not read.
		/// </summary>
		public class YJE : OJE.ZJE
		{
			internal JZE layouter;
			public YJE()
			{
				layouter = new JZE();
				// QG is set only on the layouter created here. A layouter assigned through L keeps
				// its own settings.
				layouter.QG = LME.K;
			}
			
			public virtual void P(FZE graph, OBE partition, OBE interEdges)
			{
				KDC hider = new KDC(graph);
				hider.J(new UBE(graph.ZS(), interEdges));
				this.layouter.PF(graph);
				hider.Q();
			}
			
			public virtual JZE L
			{
				set
				{
					layouter = value;
				}
				
				get
				{
					return layouter;
				}
				
			}
		}
		
		public interface ZJE
		{
			void P(FZE graph, OBE partition, OBE interEdges);
		}
		
		public class UJE : OJE.IJE
		{
			/// <summary>
			/// The minimum defaults to 0 and the maximum to int.MaxValue.
			/// </summary>
			internal int minimumPartitionCount;
			internal int maximumPartitionCount = System.Int32.MaxValue;
			public UJE()
			{
			}
			
			public virtual void L(FZE graph, IEE partition)
			{
				// The maximum grows by one for each array entry beyond the first. For example, a
				// maximum of 5 with 3 entries gives 7. With the default int.MaxValue and 2
				// entries, the sum wraps to int.MinValue, and the check below restores
				// int.MaxValue.
				int componentCount = PEE.S(graph).Length;
				int maximum = this.maximumPartitionCount;
				if (componentCount > 1)
				{
					maximum += componentCount - 1;
					if (maximum <= 0)
					{
						maximum = this.maximumPartitionCount;
					}
				}
				// The minimum is capped at graph.XE. For example, a minimum of 10 with XE 4 passes
				// 4.
				FEE.S(graph, partition, false, System.Math.Min(this.minimumPartitionCount, graph.XE), maximum, null);
			}
			
			public virtual int T
			{
				set
				{
					maximumPartitionCount = value;
				}
				
				get
				{
					return maximumPartitionCount;
				}
				
			}
			public virtual int R
			{
				set
				{
					minimumPartitionCount = value;
				}
				
				get
				{
					return minimumPartitionCount;
				}
				
			}
		}
		
		public interface QJE
		{
			void I(FZE graph, OBE partition, OBE interEdges);
		}
		
		/// <summary>
		/// Router stage built on DG. Depending on routeInterEdgesOnly, it either runs the router in
		/// POE.S mode without registering anything, or registers the flag map under key J and runs
		/// it in POE.P mode.
		/// </summary>
		public class JJE : OJE.QJE
		{
			internal DG router;
			private bool routeInterEdgesOnly;
			public JJE()
			{
				router = new DG();
			}
			
			public virtual object J
			{
				set
				{
					router.FT = value;
				}
				
				get
				{
					return router.FT;
				}
				
			}
			public virtual bool Z
			{
				set
				{
					routeInterEdgesOnly = value;
				}
				
				get
				{
					return routeInterEdgesOnly;
				}
				
			}
			public virtual void I(FZE graph, OBE partition, OBE interEdges)
			{
				// The map already registered under the key is read first, so it can be put back
				// after routing.
				System.Object key = this.J;
				OBE previous = graph.RE(key);
				if (!this.routeInterEdgesOnly)
				{
					this.router.MF = POE.S;
				}
				else
				{
					graph.LC(key, interEdges);
					this.router.FT = key;
					this.router.MF = POE.P;
				}
				this.router.PF(graph);
				// Only the selective path removes the key and re-registers the saved map. The
				// other path never changed the registration.
				if (this.routeInterEdgesOnly)
				{
					graph.TC(key);
					if (previous != null)
					{
						graph.LC(key, previous);
					}
				}
			}
			
			public virtual DG H
			{
				set
				{
					router = value;
				}
				
				get
				{
					return router;
				}
				
			}
		}
		
		/// <summary>
		/// Router stage that always registers the flag map under key J, runs MYE in POE.P mode,
		/// removes the key and restores any earlier map. KEE is set to 0.0 only on the router
		/// created in the constructor.
		/// </summary>
		public class HJE : OJE.QJE
		{
			internal MYE router;
			
			public HJE()
			{
				router = new MYE();
				router.KEE = 0.0;
			}
			
			public virtual object J
			{
				set
				{
					router.FT = value;
				}
				
				get
				{
					return router.FT;
				}
				
			}
			
			public virtual void I(FZE graph, OBE partition, OBE interEdges)
			{
				System.Object key = this.J;
				OBE previous = graph.RE(key);
				graph.LC(key, interEdges);
				this.router.FT = key;
				this.router.MF = POE.P;
				this.router.PF(graph);
				graph.TC(key);
				if (previous != null)
				{
					graph.LC(key, previous);
				}
			}
			
			public virtual MYE U
			{
				set
				{
					router = value;
				}
				
				get
				{
					return router;
				}
				
			}
		}
		
		/// <summary>
		/// Router stage built on TYE. It either builds per-edge constraint maps or passes the flag
		/// map through settings keys. Either way, the call to TYE is wrapped by RouteWithMargins.
		/// </summary>
		public class DJE : OJE.QJE
		{
			private TYE router;
			private System.Object interEdgeKey;
			private bool routeInterEdgesOnly;
			private double marginRatio;
			public DJE()
			{
				TYE.LYE pathSettings = new TYE.LYE();
				pathSettings.KQ = LOE.P;
				pathSettings.MSE = 0.75;
				router = new TYE();
				router.MEE = pathSettings;
				this.interEdgeKey = ADE.T;
				routeInterEdgesOnly = false;
				// A ratio of -1 makes both margins negative for any positive width and height. So
				// by default RouteWithMargins creates no frame nodes.
				marginRatio = - 1.0;
			}
			
			public virtual bool Z
			{
				set
				{
					routeInterEdgesOnly = value;
				}
				
				get
				{
					return routeInterEdgesOnly;
				}
				
			}
			public virtual System.Object Q
			{
				set
				{
					interEdgeKey = value;
				}
				
				get
				{
					return interEdgeKey;
				}
				
			}
			public virtual TYE M
			{
				set
				{
					router = value;
				}
				
				get
				{
					return router;
				}
				
			}
			public virtual double D
			{
				set
				{
					marginRatio = value;
				}
				
				get
				{
					return marginRatio;
				}
				
			}
			
			public virtual void I(FZE graph, OBE partition, OBE interEdges)
			{
				if (!routeInterEdgesOnly)
				{
					this.RouteWithFixedPorts(graph, interEdges);
				}
				else
				{
					this.RouteMarkedEdges(graph, interEdges);
				}
			}
			
			private void RouteMarkedEdges(FZE graph, OBE interEdges)
			{
				// The key is written only into settings of type TYE.LYE, WOE or VGE. Other
				// settings types are left as they are. The key is removed afterwards, and no
				// earlier value is restored.
				graph.LC(interEdgeKey, interEdges);
				YCE settings = router.MEE;
				if (settings is TYE.LYE)
				{
					((TYE.LYE) settings).JN = interEdgeKey;
				}
				else if (settings is WOE)
				{
					((WOE) settings).JN = interEdgeKey;
				}
				settings = router.DEE;
				if (settings is VGE)
				{
					((VGE) settings).JN = interEdgeKey;
				}
				this.RouteWithMargins(graph);
				graph.TC(interEdgeKey);
			}
			
			private void RouteWithFixedPorts(FZE graph, OBE interEdges)
			{
				// Existing constraint maps are saved, so they can be re-registered once the
				// temporary ones are removed.
				OBE targetConstraints = graph.RE(VHE.P);
				OBE sourceConstraints = graph.RE(VHE.S);
				XBE sourceMap = graph.BC();
				XBE targetMap = graph.BC();
				KHE constraintFactory = new KHE();
				YBE edgeCursor = graph.ZS();
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					bool isInterEdge = interEdges.M(edge);
					System.Object sourceConstraint;
					if (sourceConstraints != null)
					{
						sourceConstraint = sourceConstraints.Q(edge);
					}
					else
					{
						sourceConstraint = null;
					}
					// An existing constraint is always copied. A flagged edge without one gets no
					// entry, while any other edge gets a fresh one from KHE.S, with true for the
					// map under VHE.S and false for the map under VHE.P.
					if (sourceConstraint != null)
					{
						sourceMap.H(edge, sourceConstraint);
					}
					else if (!isInterEdge)
					{
						sourceMap.H(edge, constraintFactory.S(graph, edge, true, false));
					}
					System.Object targetConstraint;
					if (targetConstraints != null)
					{
						targetConstraint = targetConstraints.Q(edge);
					}
					else
					{
						targetConstraint = null;
					}
					if (targetConstraint != null)
					{
						targetMap.H(edge, targetConstraint);
					}
					else if (!isInterEdge)
					{
						targetMap.H(edge, constraintFactory.S(graph, edge, false, false));
					}
					edgeCursor.G();
				}
				graph.LC(VHE.S, sourceMap);
				graph.LC(VHE.P, targetMap);
				this.RouteWithMargins(graph);
				graph.TC(VHE.P);
				graph.TC(VHE.S);
				graph.SC(targetMap);
				graph.SC(sourceMap);
				if (sourceConstraints != null)
				{
					graph.LC(VHE.S, sourceConstraints);
				}
				if (targetConstraints != null)
				{
					graph.LC(VHE.P, targetConstraints);
				}
			}
			
			/// <summary>
			/// Places four bars of thickness 10 around the DC bounds, with margins chosen so the
			/// enlarged area keeps the bounds' width/height ratio. For example, 200x100 with
			/// marginRatio 0.1 gives ratio 2, verticalMargin 10, extended height 120 and
			/// horizontalMargin (240 - 200) / 2 = 20, so the enlarged area is 240x120. A zero
			/// height is treated as ratio 1.
			/// </summary>
			private void RouteWithMargins(FZE graph)
			{
				HY bounds = graph.DC();
				double width = bounds.T;
				double height = bounds.L;
				double ratio;
				if (height != 0.0)
				{
					ratio = width / height;
				}
				else
				{
					ratio = 1.0;
				}
				double horizontalMargin;
				double verticalMargin;
				if (ratio > 1.0)
				{
					verticalMargin = height * marginRatio;
					double extendedHeight = 2.0 * verticalMargin + height;
					horizontalMargin = (extendedHeight * ratio - width) / 2.0;
				}
				else
				{
					horizontalMargin = width * marginRatio;
					double extendedWidth = 2.0 * horizontalMargin + width;
					verticalMargin = (extendedWidth / ratio - height) / 2.0;
				}
				double thickness = 10.0;
				KSE top = null;
				KSE left = null;
				KSE bottom = null;
				KSE right = null;
				// A pair of bars is made only when its margin is non-negative. The top/bottom pair
				// is widened by the clamped horizontal margin plus both thicknesses, while the
				// left/right pair spans only the height plus the clamped vertical margins, so the
				// two pairs meet without overlapping.
				if (verticalMargin >= 0.0)
				{
					double horizontalExtent = System.Math.Max(horizontalMargin, 0.0);
					top = graph.IE();
					graph.TN(top, width + 2.0 * horizontalExtent + 2.0 * thickness, thickness);
					graph.RN(top, bounds.S - horizontalExtent - thickness, bounds.P - verticalMargin - thickness);
					bottom = graph.IE();
					graph.TN(bottom, width + 2.0 * horizontalExtent + 2.0 * thickness, thickness);
					graph.RN(bottom, bounds.S - horizontalExtent - thickness, bounds.P + height + verticalMargin);
				}
				if (horizontalMargin >= 0.0)
				{
					double verticalExtent = System.Math.Max(verticalMargin, 0.0);
					left = graph.IE();
					graph.TN(left, thickness, height + 2.0 * verticalExtent);
					graph.RN(left, bounds.S - horizontalMargin - thickness, bounds.P - verticalExtent);
					right = graph.IE();
					graph.TN(right, thickness, height + 2.0 * verticalExtent);
					graph.RN(right, bounds.S + width + horizontalMargin, bounds.P - verticalExtent);
				}
				// While the router runs, the GIC.S provider is wrapped so that missing values fall
				// back to the key. The original provider is restored right after.
				OBE previous = graph.RE(GIC.S);
				if (previous != null)
				{
					graph.LC(GIC.S, new KeyFallbackProvider(previous));
				}
				router.PF(graph);
				if (previous != null)
				{
					graph.LC(GIC.S, previous);
				}
				// Bars are passed to graph.QE in the reverse order of their creation, and a bar
				// that was never created is skipped.
				if (right != null)
				{
					graph.QE(right);
				}
				if (left != null)
				{
					graph.QE(left);
				}
				if (bottom != null)
				{
					graph.QE(bottom);
				}
				if (top != null)
				{
					graph.QE(top);
				}
			}
			
			/// <summary>
			/// Q returns the wrapped provider's value, or the key itself when that value is null.
			/// </summary>
			private sealed class KeyFallbackProvider : PO
			{
				public KeyFallbackProvider(OBE provider)
				{
					wrapped = provider;
				}
				
				private readonly OBE wrapped;
				public override System.Object Q(System.Object key)
				{
					System.Object value = wrapped.Q(key);
					if (value != null)
					{
						return value;
					}
					return key;
				}
			}
		}
	}
}
