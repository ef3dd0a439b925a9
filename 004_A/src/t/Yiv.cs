using System;

namespace T
{
	/// <summary>
	/// Kandinsky node model.
	/// </summary>
	internal sealed class Yiv:YNZ
	{
		private Yps layoutGraph;
		private int directionCount;
		private int gridSize;
		private int nodeDiameter;

		public Yiv(int gridSize)
		{
			this.gridSize= gridSize;
		}

		public bool a9()
		{
			return false;
		}

		/// <summary>
		/// Initializes the node model.
		/// </summary>
		/// <param name="graph"> the graph to be laid out </param>
        public void a8(Yps graph) {
            fO.Y(this, (object)"Kandinsky Node Model !");
            this.layoutGraph= graph;
            this.nodeDiameter= 1;
            vt poxGraph = (vt) graph.p();
            fN nodeCursor = graph.p().xG();
            for (; nodeCursor.X; nodeCursor.v()) {
              fU n = nodeCursor.T;
              if (!graph.Nv(n)) {
                continue;
              }
              // Every placeable node gets a fixed size of one and a half grid cells in both
              // dimensions, whatever its prescribed size.
              poxGraph.c(nodeCursor.T, this.gridSize * 1.5, this.gridSize * 1.5);
              int[][] pn = graph.Ny(n);
              this.nodeDiameter= sA.wR.a(this.nodeDiameter, pn[0][0], 870, 803);
              this.nodeDiameter= sA.wR.a(this.nodeDiameter, pn[1][0], 255, 186);
              this.nodeDiameter= sA.wR.a(this.nodeDiameter, pn[2][0], 429, 488);
              this.nodeDiameter= sA.wR.a(this.nodeDiameter, pn[3][0], 465, 404);
              this.nodeDiameter= sA.wR.a(this.nodeDiameter, pn[0][2], 921, 988);
              this.nodeDiameter= sA.wR.a(this.nodeDiameter, pn[1][2], 380, 313);
              this.nodeDiameter= sA.wR.a(this.nodeDiameter, pn[2][2], 936, 1005);
              // The last port entry is taken as is, so the diameter never drops below the largest
              // value seen across all placeable nodes.
              this.nodeDiameter= Math.Max(this.nodeDiameter, pn[3][2]);
            }
            // Set after the loop, so both yK and yW report two cells for every node regardless of
            // the graph.
            this.directionCount= 2;
        }

        public bool yg(fU a) {
            return this.layoutGraph.Nv(a);
        }

		/// <summary>
		/// All dummy nodes can placed in both directions.
		/// </summary>
		public int yK(fU node)
		{
			return directionCount;
		}

		/// <summary>
		/// All dummy nodes can placed in both directions.
		/// </summary>
		public int yW(fU node)
		{
			return directionCount;
		}

        public bool yH(fU a) {
            return this.yg(a);
        }

		/// <summary>
		/// Returns the doubled diameter value.
		/// </summary>
		public double bg()
		{
			// Twice the diameter collected in a8; with a diameter of 3 this returns 6.
			return 2 * nodeDiameter;
		}

		public int bh()
		{
			return 2;
		}

		/// <summary>
		/// Returns true.
		/// </summary>
		public bool gb()
		{
			return true;
		}

		/// <summary>
		/// Returns the node diameter as cost.
		/// </summary>
		public int yv(fU a)
		{
			return nodeDiameter;
		}

		/// <summary>
		/// Returns the node diameter as cost.
		/// </summary>
		public int yU(fU a)
		{
			return nodeDiameter;
		}

		public void gL()
		{
		}
	}
}
