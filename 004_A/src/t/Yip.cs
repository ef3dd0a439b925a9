using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	/// <summary>
	/// The DirectedOrthogonalGridManager helps to identify the sides of the nodes 
	/// depending on the direction of the incident edges
	/// </summary>
	internal sealed class Yip
	{
		private vt graph;
		private int gridSpacing;
		private fA minDistMap;
		private fY sourceOrientations;
		private fY targetOrientations;
		private fY sourcePoints;
		private fY targetPoints;

		/// <summary>
		/// Creates a DirectedOrthogonalGridManager for the given graph and grid spacing.</summary>
		/// <param name="graph">the graph whose nodes get additional space</param>
		/// <param name="gridSpacing">the grid spacing the additional space is rounded to</param>
		public Yip(vt graph, int gridSpacing)
		{
			this.graph= graph;
			this.gridSpacing= gridSpacing;
			sourceOrientations= graph.xO();
			targetOrientations= graph.xO();
			sourcePoints= graph.xO();
			targetPoints= graph.xO();

			minDistMap= graph.xV();
			graph.W(Yip.cko, minDistMap);
		}

		/// <summary>
		/// Registers the space around the given node and enlarges the node accordingly.
		/// <param name="nodeInfo">the node. A former registration will be overwritten without notice</param>
		/// </summary>
		public Yip.bQx r(fU nodeInfo,
			double topH, double botH, double leftH, double rightH)
		{
			if (null == minDistMap)
			{
				return null;
			}
			else
			{
				// A former registration for the node is replaced in the map, and the node is
				// enlarged right away, so the enlarged size is in place before layout runs.
				Yip.bQx hm= new Yip.bQx(this, nodeInfo, topH, botH, leftH, rightH);
				minDistMap.U(nodeInfo, hm);
				graph.i(nodeInfo, hm.g());
				return hm;
			}
		}

		private void DisposeMaps()
		{
			graph.WK(sourceOrientations);
			graph.WK(targetOrientations);
			graph.WK(sourcePoints);
			graph.WK(targetPoints);
	
			graph.WO(cko);
			graph.WX(minDistMap);
			minDistMap = null;
		}
		
		/// <summary>
		/// Orientation is read from the first two points of the edge path, reversed first when the
		/// target end is wanted, so it describes the segment leaving the node.
		/// </summary>
		private Yxv GetOrientation(YZ edge,bool atSource)
		{
			Yi points= graph.Wh(edge);
			if(!atSource)
			{
				points.g();
			}
			Yp c1= (Yp)points.A();
			Yp c2= (Yp)points.A();
			
			// Equal first coordinates mean a vertical segment; the second coordinate decides
			// between the two vertical directions.
			if(c1.h==c2.h)
			{
				if(c1.A<c2.A)
				{
					return Yxv.v;
				}
				else
				{
					return Yxv.cgx;
				}
			}
			else if(c1.h<c2.h)
			{
				return Yxv.Y;
			}
			else
			{
				return Yxv.p;
			}
		}

		public void M()
		{
			// Once DisposeMaps has run the maps are released and minDistMap is null, so a second
			// call does nothing.
			if(minDistMap!=null)
			{
				fp edgeCursor= graph.xx();
				while(edgeCursor.X)
				{
					YZ edge= edgeCursor.k;
					sourceOrientations.U(edge, GetOrientation(edge,true));
					targetOrientations.U(edge, GetOrientation(edge,false));
					// Ports and orientations are captured for all edges before any node is shrunk,
					// because restoring a node moves the node and would change what GetOrientation
					// reads.
					sourcePoints.U(edge, graph.WK(edge));
					targetPoints.U(edge, graph.WO(edge));
					edgeCursor.v();
				}
				fN nc= graph.xG();
				while(nc.X)
				{
					fU n= nc.T;
					Yip.bQx no= (Yip.bQx)minDistMap.S(n);
					if(no!=null)
					{
						no.w();
					}
					nc.v();
				}
				// Disposal comes last because every bQx.w call above still reads the edge maps.
				DisposeMaps();
			}
		}
		
		public static readonly string cko= "MIN_DIST_DP_KEY";
		public sealed class bQx
		{
			private fU node;
			private int[] spacing;
			private YD originalSize;
			private readonly Yip manager;
			
            public bQx(Yip manager, fU node, double top, double bottom, double left, double right) {
              this.manager = manager;
              this.node = node;
              this.spacing = new int[4];
              int t1 = sA.wR.a(0, fR.G(hJ.wf.h(top, 324, 362)), 449, 388);
              int t2 = sA.wR.a(0, fR.G(hJ.wf.h(bottom, 458, 484)), 503, 434);
              int t3 = sA.wR.a(0, fR.G(hJ.wf.h(left, 775, 809)), 152, 221);
              int t4 = sA.wR.a(0, fR.G(hJ.wf.h(right, 486, 456)), 587, 526);
              int sst1;
              // Each side is padded up to the next multiple of the grid spacing; with spacing 10
              // and top 23, sst1 is 7 and the top becomes 30.
              if (t1 % manager.gridSpacing != 0) {
                sst1 = manager.gridSpacing - t1 % manager.gridSpacing;
              }else {
                sst1 = 0;
              }
              int sst2;
              if (t2 % manager.gridSpacing != 0) {
                sst2 = manager.gridSpacing - t2 % manager.gridSpacing;
              }else {
                sst2 = 0;
              }
              // When top plus bottom spans an odd number of grid cells, one more cell is added to
              // the side with less padding, so the extra height is always an even number of cells
              // and the node stays centred on the grid. Example: 30 + 10 is 4 cells and stays, 30
              // + 20 is 5 and becomes 6.
              if ((t1 + sst1 + t2 + sst2) / manager.gridSpacing % 2 == 1) {
                if (sst1 <= sst2) {
                  sst1 += manager.gridSpacing;
                }else {
                  sst2 += manager.gridSpacing;
                }
              }
              int sst3;
              if (t3 % manager.gridSpacing != 0) {
                sst3 = manager.gridSpacing - t3 % manager.gridSpacing;
              }else {
                sst3 = 0;
              }
              int sst4;
              if (t4 % manager.gridSpacing != 0) {
                sst4 = manager.gridSpacing - t4 % manager.gridSpacing;
              }else {
                sst4 = 0;
              }
              // The same even-cell rule applies to left plus right.
              if ((t3 + sst3 + t4 + sst4) / manager.gridSpacing % 2 == 1) {
                if (sst3 <= sst4) {
                  sst3 += manager.gridSpacing;
                }else {
                  sst4 += manager.gridSpacing;
                }
              }
              this.spacing[0] = t1 + sst1;
              this.spacing[1] = t2 + sst2;
              this.spacing[2] = t3 + sst3;
              this.spacing[3] = t4 + sst4;
              // The size is captured before the manager enlarges the node, so w can restore it
              // later.
              this.originalSize = manager.graph.B(node);
            }

			/// <summary>
			/// Returns the height over the node (with spacing included).
			/// </summary>
			public int a()
			{
				return spacing[0];
			}

			/// <summary>
			/// Returns the height under the node (with spacing included). </summary>
			public int h()
			{
				return spacing[1];
			}
			
			/// <summary>
			/// Returns the width left of the node (with spacing included). </summary>
			public int c()
			{
				return spacing[2];
			}

			/// <summary>
			/// Returns the width right of the node (with spacing included). </summary>
			public int b()
			{
				return spacing[3];
			}

			/// <summary>
			/// Returns the size of the node enlarged by the space around it.
			///  </summary>
			public YD g()
			{
				vt p= (vt) this.node.X;
				double newX= p.j(this.node);
				double newY= p.r(this.node);
				// Entries 0 and 1, top and bottom, add to the height; entries 2 and 3, left and
				// right, add to the width.
				for(int i= 0; i < spacing.Length; i++)
				{
					if(i == 0 || i == 1)
					{
						newY+= spacing[i];
					}
					else
					{
						newX+= spacing[i];
					}
				}
			
				return new YD(newX, newY);
			}

			/// <summary>
			/// Returns the original size of the node.
			/// </summary>
			public YD d()
			{
				return this.originalSize;
			}

			/// <summary>
			/// Corrects the positions for the edges.
			/// </summary>
            public void w() {
              // A node without any extra space was never effectively enlarged, so it has nothing
              // to restore.
              if (!this.s()) {
                return;
              }
              Yp original = this.manager.graph.t(this.node);
              // The position is shifted by the left and top space, so the original box sits where
              // it was inside the enlarged box.
              Yp originalDelay = new Yp(original.h + this.c(), original.A + this.a());
              this.manager.graph.i(this.node, this.originalSize);
              this.manager.graph.c(this.node, originalDelay);
              fp outEdges = this.node.V();
              while (outEdges.X) {
                YZ xfu = outEdges.k;
                Yp o = (Yp)this.manager.sourcePoints.S(xfu);
                Yxv bv = (Yxv)this.manager.sourceOrientations.S(xfu);
                // Each stored port is moved back by the space on the side the edge leaves from,
                // keeping the port on the border of the shrunken node.
                if (bv.NR(Yxv.cgx)) {
                  this.manager.graph.r(xfu, new Yp(o.h, o.A + this.a()));
                }else if (bv.NR(Yxv.v)) {
                  this.manager.graph.r(xfu, new Yp(o.h, o.A - this.h()));
                }else if (bv.NR(Yxv.p)) {
                  this.manager.graph.r(xfu, new Yp(o.h + this.c(), o.A));
                }else if (bv.NR(Yxv.Y)) {
                  this.manager.graph.r(xfu, new Yp(o.h - this.b(), o.A));
                }
                outEdges.v();
              }
              fp inEdges = this.node.M();
              while (inEdges.X) {
                YZ xfu = inEdges.k;
                Yp bt = (Yp)this.manager.targetPoints.S(xfu);
                Yxv uh = (Yxv)this.manager.targetOrientations.S(xfu);
                if (uh.NR(Yxv.cgx)) {
                  this.manager.graph.P(xfu, new Yp(bt.h, bt.A + this.a()));
                }else if (uh.NR(Yxv.v)) {
                  this.manager.graph.P(xfu, new Yp(bt.h, bt.A - this.h()));
                }else if (uh.NR(Yxv.p)) {
                  this.manager.graph.P(xfu, new Yp(bt.h + this.c(), bt.A));
                }else if (uh.NR(Yxv.Y)) {
                  this.manager.graph.P(xfu, new Yp(bt.h - this.b(), bt.A));
                }
                inEdges.v();
              }
            }
			
            public bool s() {
              for(int i= 0; i < spacing.Length; i++)
              {
                if(spacing[i]>0)
                {
                  return true;
                }
              }
              return false;
            }
		}

	}
}
