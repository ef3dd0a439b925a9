namespace E{
	/// <summary>
	/// Allocates some space in free regions for nodes when activated.
	/// </summary>
	internal sealed partial class Aov 
	{		
		/// <summary>
		/// The key to later store the reserved regions into.
		/// </summary>
		public static readonly string i = "MIN_DIST_DP_KEY";
		
		
		/// <summary>
		/// Constructs a new EdgeSpacer.
		/// </summary>
		public Aov(hY graph, int nodeGridWidth) 
		{
			// gridWidth is used as a divisor when each SGH is built, so it must not be zero.
			this.graph = graph;
			this.gridWidth = nodeGridWidth;
			this.sourceDirections = graph.SU();
			this.targetDirections = graph.SU();
			this.sourcePoints = graph.SU();
			this.targetPoints = graph.SU();
			this.spacingInfos = graph.SP();
			// The spacing map is registered under key i so other steps can look it up; RemoveMaps
			// removes the key and the map again.
			graph.K(i, spacingInfos);
		}

	
		/// <summary>
		/// Creates and registers SpacingInfo for each node.
		/// </summary>
		/// <param name="node">The node the spacing info describes.</param>
		/// <param name="nodeHX">The upper left x-coordinate of the node.</param>
		/// <param name="nodeHY">The upper left y-coordinate of the node.</param>
		/// <param name="width">The node's width.</param>
		/// <param name="height">The node's height.</param>
		/// <returns>The newly created object.</returns>
		public Aov.SGH m(YG node, double nodeHX, 
			double nodeHY, double width, double height)
		{
			// After c has run the maps are released and this field is null.
			if (this.spacingInfos == null)
			{
				return null;
			}
			Aov.SGH spaceInfo = new Aov.SGH(this, node, nodeHX, nodeHY, width, height);
			
			this.spacingInfos.v(node, spaceInfo);
			// The node is moved to the bounds returned by g on the new info, so its reserved space
			// takes effect right away.
			graph.u(node, spaceInfo.g());
			
			return spaceInfo;
		}

		/// <summary> 
		/// Removes the registered maps from the graph.
		/// </summary>
		private void RemoveMaps()
		{
			graph.Sw(sourceDirections);
			graph.Sw(targetDirections);
			graph.Sw(sourcePoints);
			graph.Sw(targetPoints);
			graph.SA(i);
			graph.SF(spacingInfos);
			spacingInfos = null;
		}
	

		/// <summary>
		/// Restores the nodes that reserved space and removes the registered maps.
		/// </summary>
		public void c() 
		{
			if (this.spacingInfos != null)
			{
				
				// Edge directions and end points are recorded for all edges before any node is
				// restored, because restoring moves nodes and would change what GetDirection
				// reads.
				for (Yo edgeEnum = graph.SS();edgeEnum.r;)
				{
					Az edge = edgeEnum.l;				
					this.sourceDirections.v(edge,
						this.GetDirection(edge, true));
					this.targetDirections.v(edge,	
						this.GetDirection(edge, false));
					this.sourcePoints.v(edge, graph.cE(edge));
					this.targetPoints.v(edge, graph.cO(edge));
					edgeEnum.v();
				}
				Yu nodes =graph.SK();
				while (nodes.r)
				{
					YG node = nodes.y;
					// Nodes without registered info are left untouched.
					SGH si =(SGH) this.spacingInfos.E(node);
					
					if (si != null) 
						si.K();
					nodes.v();
				}
				
				// The maps are removed only after every node has been restored, since K reads the
				// stored points and directions.
				this.RemoveMaps();
			}
		}
		

		/// <summary>
		/// Calculates the direction of an edge.
		/// </summary>
		/// <param name="edge">The edge to get the direction form.</param>
		/// <param name="isSource">true, if the direction back to the source is requested, false, if the direction to the target is requested.</param>
		/// <returns>The direction of an edge.</returns>
		private AhQ GetDirection(Az edge, bool isSource)
		{
			AI c = graph.cb(edge);
			// For the target side the point list is reversed, so the first two points are always
			// taken from the end being asked about.
			if (!isSource) 
				c.L();
			Ah r1 = (Ah) c.F();
			Ah r2 = (Ah) c.F();
			// Equal x means a vertical first segment; the y order picks between V and E. Otherwise
			// the x order picks x or w.
			if (r1.W == r2.W) 
			{
				if (r1.O < r2.O)
					return AhQ.V;					
				
				return AhQ.E;
			} 
			
			if (r1.W < r2.W)
				return AhQ.x;
			
			else 
				return AhQ.w;
		}
	

		/// <summary>
		/// Provides some information about the edges entering and leaving a node.
		/// </summary>
		public sealed partial class SGH
		{
			/// <summary>
			/// Construct a new instance of EdgeSpacingInfo
			/// </summary>
			/// <param name="owner">The spacer that owns this object.</param>
			/// <param name="node">The node to describe.</param>
			/// <param name="nodeHX">The upper left x-coordinate of the node.</param>
			/// <param name="nodeHY">The upper left y-coordinate of the node.</param>
			/// <param name="width">The node's width.</param>
			/// <param name="height">The node's height.</param>
			public SGH(Aov owner, YG node, double nodeHX, double nodeHY, double width, double height)
			{
				this.owner = owner;
				this.node = node;

				this.reserved = new int[4]; // NORTH, WEST, SOUTH, EAST

				// Each value is clamped to at least 0 before the padding to the grid is computed.
				int d1 = Auj.A(0, jA.sU(Acj.J(nodeHX, 'ˢ', 680)), 'ɴ', 578);
				int d2 = Auj.A(0, jA.sU(Acj.J(nodeHY, 'ʥ', 751)), 'ē', 293);
   
				int d3 = Auj.A(0, jA.sU(Acj.J(width, 'ñ', 187)), 'Ƈ', 433);
				int d4 = Auj.A(0, jA.sU(Acj.J(height, 'ɲ', 568)), 'ǳ', 453);
			
				// Compute the total spacing from each boundary so that it ends
				// on a multiple of the grid size.
				int extHX = (d1%owner.gridWidth == 0)? 0 : owner.gridWidth - d1%owner.gridWidth;
				int extHY = (d2%owner.gridWidth == 0)? 0 : owner.gridWidth - d2%owner.gridWidth;

				// An odd number of grid units is made even on the smaller side.
				if ((d1+extHX+d2+extHY)/owner.gridWidth % 2 == 1)
				{
					if (extHX <= extHY)
						extHX += owner.gridWidth;
					else
						extHY += owner.gridWidth;
				}

				int extLX = (d3%owner.gridWidth == 0)? 0 : owner.gridWidth - d3%owner.gridWidth;
				int extLY = (d4%owner.gridWidth == 0)? 0 : owner.gridWidth - d4%owner.gridWidth;

				// The same rounding and evening are applied to the second pair independently.
				if ((d3+extLX+d4+extLY)/owner.gridWidth % 2 == 1)
				{
					if (extLX <= extLY)
						extLX += owner.gridWidth;
					else
						extLY += owner.gridWidth;
				}

				// set node boundaries			
				reserved[0] = d1 + extHX;
				reserved[1] = d2 + extHY;
				reserved[2] = d3 + extLX;
				reserved[3] = d4 + extLY;
				// save former bend positions for resetting later
				this.oldBends = owner.graph.y(node);
			}
			
			/**
			 * Returns the reserved space to the top of the node.
			 */
			public int a()
			{
				return reserved[0];	// getTop()
			}
			
			/**
			 * Returns the reserved space to the left of the node.
			 */
			public int h()
			{
				return reserved[1];		// getLeft()
			}
			
			/**
			 * Returns the reserved space to the bottom of the node.
			 */
			public int c()
			{
				return reserved[2];	// getBottom()
			}
			
			/**
			 * Returns the reserved space to the right of the node.
			 */
			public int b()
			{
				return reserved[3];		// getRight()
			}
					
		
			/// <summary>
			/// Kills the edge segments reserved.
			/// </summary>
			public void K()
			{			
				// When no side reserves space the node and its edges are left as they are.
				if (!this.y())  
					return;
				Ah g = owner.graph.F(node);
				// The new center is taken before the old bends are restored, shifted by the bottom
				// and top reservations.
				Ah newNodeCenter = new Ah(g.W + this.c(), g.O +	this.a());					
				// restore node position and edge bend positions
				owner.graph.u(node,  oldBends);
				owner.graph.D(node,  newNodeCenter); 
						
				// move the stored source points
				for (Yo edgeEnum = node.OO(); edgeEnum.r; edgeEnum.v())
				{
					Az edge = edgeEnum.l;
					Ah tmp = (Ah) owner.sourcePoints.E(edge);
					AhQ di = (AhQ) owner.sourceDirections.E(edge);
					
					// Each end point moves by the reservation of the side its stored direction
					// names; an edge whose direction matches none keeps its point.
					if (di.qH(AhQ.E))
						owner.graph.K(edge,  new Ah(tmp.W, tmp.O + this.a()));				
					else 
						if (di.qH(AhQ.V))
						owner.graph.K(edge,  new Ah(tmp.W, tmp.O - this.h()));							
					else 
						if (di.qH(AhQ.w))
						owner.graph.K(edge,  new Ah(tmp.W + this.c(), tmp.O));							
					else 
						if (di.qH(AhQ.x))
						owner.graph.K(edge,  new Ah(tmp.W - this.b(), tmp.O));						
				}

				// move the stored target points
				for (Yo edgeEnum = node.OW(); edgeEnum.r; edgeEnum.v())
				{
					Az edge = edgeEnum.l;
					Ah ll = (Ah) owner.targetPoints.E(edge);
					AhQ di2 = (AhQ) owner.targetDirections.E(edge);
					
					if (di2.qH(AhQ.E))
						owner.graph.o(edge, 
							new Ah(ll.W, ll.O + this.a()));				
					
					else 
						if (di2.qH(AhQ.V))
						
						owner.graph.o(edge, 
							new Ah(ll.W, ll.O - this.h()));						
					
					else 
						if (di2.qH(AhQ.w))
						
						owner.graph.o(edge, 
							new Ah(ll.W + this.c(), ll.O));						
					
					else 
						if (di2.qH(AhQ.x))
						
						owner.graph.o(edge, 
							new Ah(ll.W - this.b(), ll.O));										
				}										
			}			
			
						
			/**
			 * Returns the old bendpath of an edge including its sourceport and targetport.
			 */
			public As d()
			{
				return this.oldBends;
			}
			
			/**
			 * Returns <code>true</code> if any reserved space is used. Returns <code>false</code> otherwise.
			 */
			public bool y()
			{
				// Reservations are never negative, because each is a clamped value plus
				// non-negative padding, so any positive entry means space is in use.
				for (int i = 0; i < reserved.Length;  i++) 
					if (reserved[i] > 0) 
						return true;		
				return false;
			}
	
			
			/// <summary>
			/// The old node configuration. Node x-y-position, old bendpath of an edge including its sourceport and targetport.
			/// </summary>
			private As oldBends; // oldBends

			/// <summary>
			/// The spacer that owns this object.
			/// </summary>
			private readonly Aov owner;
			
			/// <summary>
			/// The node to describe.
			/// </summary>
			private YG node;
			
			/// <summary>
			/// sizes of reserved areas
			/// </summary>
			private int[] reserved;
		
		}//class EdgeSpacingInfoImpl

		/// <summary>
		/// The graph.
		/// </summary>
		hY graph; 
		
	
		/// <summary>
		/// contains the width of a grid-unit.
		/// </summary>
		int gridWidth;
		

		/// <summary>
		/// Maps each node to its spacing info.
		/// </summary>
		Yv spacingInfos;

		/// <summary>
		/// Maps each edge to its direction at the source.
		/// </summary>
		Yj sourceDirections; 
		
		/// <summary>
		/// Maps each edge to its direction at the target.
		/// </summary>
		Yj targetDirections;
		
		/// <summary>
		/// Maps each edge to its source point.
		/// </summary>
		Yj sourcePoints;
		
		/// <summary>
		/// Maps each edge to its target point.
		/// </summary>
		Yj targetPoints;
	
	}//class EdgeSpacer
}
