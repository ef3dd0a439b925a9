/*
 * Node model that, in a8, makes one pass over the placeable nodes to shrink a shared node
 * diameter, starting from the grid size, by how many ports each side must fit into the node's free
 * half-extent. It turns that diameter into an integer grid subdivision, then makes a second pass
 * to store per-node grid sizes and costs. Both passes read the spacing that Yip registers under
 * Yip.cko and the distance provider under Zx.p, when these are present. The query methods read the
 * three node maps filled in a8, so a8 must run before them and gL, which disposes those maps,
 * after them.
 */
using System;

namespace T
{
	/// <summary>
	/// Node model that derives the grid size of each node from its prescribed size.
	/// </summary>
	internal sealed class YiG:YNZ
	{
		private Yps layoutGraph;
		/// <summary>
		/// Filled for every node of the graph with whether it is placeable; only placeable nodes
		/// also get entries in gridSizes and costs.
		/// </summary>
		private fA placeableNodes;
		private fA gridSizes;
		private fA costs;
		private int subdivision;
		private int gridSize;

		public YiG(int gridSize)
		{
			this.gridSize= gridSize;
		}

		/// <summary>
		/// Initializes the node model.
		/// </summary>
		/// <param name="graph"> the graph to be laid out </param>
        public void a8(Yps graph) {
            fO.Y(this, (object)"Prescribed size model !");
            this.layoutGraph= graph;
            vt poxGraph = (vt) graph.p();
            this.placeableNodes= poxGraph.xV();
            this.gridSizes= poxGraph.xV();
            this.costs= poxGraph.xV();
            // Starts at the grid size and can only decrease during the first pass, ending as the
            // smallest candidate over all placeable nodes.
            double nodeDiameter = this.gridSize;
            Yl diameterProvider = poxGraph.mg(Zx.p);
            Yl minDistProvider = poxGraph.mg((object) Yip.cko);
            fN nodeCursor = poxGraph.xG();
            while (nodeCursor.X) {
              fU node = nodeCursor.T;
              if (!graph.Nv(node)) {
                this.placeableNodes.N(node, false);
                nodeCursor.v();
                continue;
              }
              this.placeableNodes.N(node, true);
              int[][] ports = graph.Ny(node);
              int[] counts = new int[4];
              // Derives one port count per side from the side's first, middle and last entries;
              // when first equals last, that value is used directly, otherwise the larger one is
              // adjusted by the middle entry.
              for (int i= 0; i < 4; i++) {
                int first = ports[i][0];
                int last = ports[i][2];
                if (first != last) {
                  if (first < last) {
                    counts[i] = last;
                  }else {
                    counts[i] = first;
                  }
                  counts[i]= sA.wR.a(0, counts[i] - (1 - ports[i][1]), 292, 353);
                }else {
                  counts[i] = first;
                }
              }
              int actualDistance = 0;
              if (diameterProvider != null) {
                actualDistance = diameterProvider.T(node);
              }
              int heightOver = 0;
              int heightUnder = 0;
              int heightLeft = 0;
              int heightRight = 0;
              if (minDistProvider != null) {
                Yip.bQx minDist = (Yip.bQx) minDistProvider.S(node);
                if (minDist != null) {
                  heightOver = minDist.a();
                  heightUnder = minDist.h();
                  heightLeft = minDist.c();
                  heightRight = minDist.b();
                }
              }
              int heightPorts;
              if (counts[1] > counts[3]) {
                heightPorts = counts[1];
              }else {
                heightPorts = counts[3];
              }
              int widthPorts;
              if (counts[0] > counts[2]) {
                widthPorts = counts[0];
              }else {
                widthPorts = counts[2];
              }
              // Half of the node's width and height after the registered spacing on both sides is
              // taken off; these bound the room the ports share.
              double s3= (poxGraph.j(node) - heightLeft - heightRight) / 2d;
              double s4= (poxGraph.r(node) - heightOver - heightUnder) / 2d;
              if(actualDistance > Yts.J(s3, s4, 841, 'ͦ'))
              {
				actualDistance= fR.G(Yts.U(Yts.J(s3, s4, 289, 'Ď'), 963, 'ϲ'));
              }
              s3-= actualDistance;
              s4-= actualDistance;
		
              // The MaxValue defaults keep a side with no ports from lowering the diameter.
              double d1= int.MaxValue, d2= int.MaxValue;
		
              if(heightPorts > 0) // avoid div by zero
              {
				d2= s4 / heightPorts; 
              }
		
              if(d2 < nodeDiameter)
              {
				nodeDiameter= d2;
              }
		
              if(widthPorts > 0)  // avoid div by zero
              {
				d1= s3 / widthPorts; 
              }
		
              if(d1 < nodeDiameter)
              {
				nodeDiameter= d1;
              }
              nodeCursor.v();
            }
            // A zero diameter would make the division below infinite, so it is raised to 1.
            if(nodeDiameter == 0d)
            {
              nodeDiameter= 1d;
            }
            if(nodeDiameter > 1d)
            {
              nodeDiameter= Yts.U(nodeDiameter, 989, 'Ϭ');
            }
            else
            {
              nodeDiameter= 1d / hJ.wf.h(1d / nodeDiameter, 955, 917);
            }
            // Rounds up so the grid size splits into whole cells no larger than the diameter; for
            // example, grid size 10 and a diameter of 3 at this point give subdivision 4 and a
            // final diameter of 2.5.
            this.subdivision= fR.G(Math.Ceiling(this.gridSize / nodeDiameter));
            nodeDiameter= (double) this.gridSize / (double) this.subdivision;
            fN cursor = poxGraph.xG();
            while (cursor.X) {
              fU node = cursor.T;
              if (graph.Nv(node)) {
                int distance = 0;
                if (diameterProvider != null) {
                  distance = diameterProvider.T(node);
                }
                int over = 0;
                int under = 0;
                int leftSpace = 0;
                int rightSpace = 0;
                if (minDistProvider != null) {
                  Yip.bQx minDist = (Yip.bQx) minDistProvider.S(node);
                  if (minDist != null) {
                    over = minDist.a();
                    under = minDist.h();
                    leftSpace = minDist.c();
                    rightSpace = minDist.b();
                  }
                }
                double halfWidth = poxGraph.j(node) / 2d;
                double halfHeight = poxGraph.r(node) / 2d;
                // Each grid extent is a derived value times 2, so width and height are always
                // even.
                int width = fR.G(hJ.wf.h(halfWidth / this.gridSize, 403, 445)) * 2;
                int height = fR.G(hJ.wf.h(halfHeight / this.gridSize, 972, 994)) * 2;
                if (distance > Yts.J((2d * halfWidth - leftSpace - rightSpace) / 2d, (2d * halfHeight - over - under) / 2d, 94, 'q')) {
                  distance = fR.G(Yts.U(Yts.J((2d * halfWidth - leftSpace - rightSpace) / 2d, (2d * halfHeight - over - under) / 2d, 676, 'ʋ'), 251, 'Ê'));
                }
                // The cost sets half the grid extent, counted in subdivided cells, against the
                // half-size less the distance, counted in final diameters.
                int xCost = fR.G(width * this.subdivision / 2 - Yts.U((halfWidth - distance) / nodeDiameter, 613, 'ɔ'));
                int yCost = fR.G(height * this.subdivision / 2 - Yts.U((halfHeight - distance) / nodeDiameter, 536, 'ȩ'));
                this.costs.U(node, new YiY(xCost, yCost));
                this.gridSizes.U(node, new YiY(width, height));
              }
              cursor.v();
            }
          }
		
        public bool a9() {
            return false;
        }
        public int yv(fU a) {
            // Only placeable nodes have an entry in costs, so this lookup is for nodes that yg
            // accepts.
            YiY data= (YiY) this.costs.S(a);
            return data.J;
        }
        public int yU(fU a) {
            YiY data= (YiY) this.costs.S(a);
            return data.r;
        }
		
    public bool yg(fU a) {
      return this.placeableNodes.A(a);
    }

        public int yK(fU a) {
            YiY data= (YiY) this.gridSizes.S(a);
            return data.J;
        }

        public int yW(fU a) {
            YiY data= (YiY) this.gridSizes.S(a);
            return data.r;
        }

        public bool yH(fU a) {
            return this.yg(a);
        }

		/// <summary>
		/// Returns the grid subdivision.
		/// </summary>
        public double bg()
        {
            // The subdivision count, not the diameter, is what this returns.
            return subdivision;
        }

		public int bh()
		{
			return 1;
		}

		/// <summary>
		/// Returns true.
		/// </summary>
		public bool gb()
		{
			return true;
		}

		/// <summary>
		/// Disposes the node maps.
		/// </summary>
		public void gL()
		{
			// Releases the three maps created in a8; the size and cost queries have no data after
			// this call.
			this.layoutGraph.p().WX(this.placeableNodes);
			this.layoutGraph.p().WX(this.gridSizes);
			this.layoutGraph.p().WX(this.costs);
		}
	}
}
