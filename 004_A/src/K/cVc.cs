/*
 * Size model that keeps each node's prescribed size. a8 goes over the active nodes twice. The
 * first pass finds a grid scale small enough that each side's ports fit inside the node's half
 * size once insets and border are removed. That scale is rounded and turned into an integer
 * resolution. The second pass stores, for each active node, a size in even grid units and an
 * offset, which TI/TV and Tr/TG read back. Inactive nodes get only an activeNodes flag.
 */
namespace k
{
	/// <summary> Size model that keeps the prescribed sizes of the nodes.</summary>
	internal sealed class cVc:car
	{
		private cit graph;
		private He activeNodes;
		private He nodeSizes;
		private He nodeOffsets;
		private int resolution;
		private int elementSize;
		
		public cVc(int size)
		{
			elementSize = size;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a8(cit layoutGraph)
		{
			HO.a(this, "Prescribed size model !");
			graph = layoutGraph;
			Xa baseGraph = (Xa) layoutGraph.p();
			activeNodes = baseGraph.HK();
			nodeSizes = baseGraph.HK();
			nodeOffsets = baseGraph.HK();
			double scale = elementSize;
			HV borders = baseGraph.Nc(cWW.H);
			HV insets = baseGraph.Nc(caz.j);
			HN nodes = baseGraph.Hg();
			while (nodes.j)
			{
				Hg node = nodes.W;
				if (layoutGraph.bG(node))
				{
					activeNodes.h(node, true);
					// For each side, the count is entry 0 when it equals entry 2. Otherwise it
					// comes from cyQ.D with 0 and the larger of the two, minus one, plus entry 1.
					// Example: entries 3, 0, 5 give cyQ.D(0, 4).
					int[][] connections = layoutGraph.bT(node);
					int[] counts = new int[4];
					for (int side = 0; side < 4; side++)
					{
						int first = connections[side][0];
						int last = connections[side][2];
						if (first == last)
						{
							counts[side] = first;
						}
						else
						{
							int larger = first < last ? last : first;
							counts[side] = cyQ.D(0, larger - (1 - connections[side][1]), 893, 791);
						}
					}
					int border = 0;
					if (borders != null)
					{
						border = borders.M(node);
					}
					int top = 0;
					int bottom = 0;
					int left = 0;
					int right = 0;
					if (insets != null)
					{
						caz.DAw nodeInsets = (caz.DAw) insets.F(node);
						if (nodeInsets != null)
						{
							top = nodeInsets.a();
							bottom = nodeInsets.h();
							left = nodeInsets.c();
							right = nodeInsets.b();
						}
					}
					// Sides 1 and 3 limit the height; sides 0 and 2 limit the width.
					int heightCount = counts[1] > counts[3] ? counts[1] : counts[3];
					int widthCount = counts[0] > counts[2] ? counts[0] : counts[2];
					double halfWidth = (baseGraph.t(node) - left - right) / 2d;
					double halfHeight = (baseGraph.e(node) - top - bottom) / 2d;
					// If the border is larger than what NF.xH.j gives for the two half sizes, it
					// is replaced by that value, rounded.
					if (border > NF.xH.j(halfWidth, halfHeight, 486, 'ǿ'))
					{
						border = Hr.GD(Hg.FH.Fs.S(NF.xH.j(halfWidth, halfHeight, 342, 'ŏ'), 'Þ', '_'));
					}
					halfWidth -= border;
					halfHeight -= border;
					// The int.MaxValue start means a direction with no ports leaves the scale as
					// it is.
					double widthScale = int.MaxValue;
					double heightScale = int.MaxValue;
					if (heightCount > 0)
					{
						heightScale = halfHeight / heightCount;
					}
					// The scale only ever shrinks from elementSize, so it ends as the smallest
					// value over all active nodes and both directions. Example: a half height of
					// 12 with 4 ports brings an element size of 10 down to 3.
					if (heightScale < scale)
					{
						scale = heightScale;
					}
					if (widthCount > 0)
					{
						widthScale = halfWidth / widthCount;
					}
					if (widthScale < scale)
					{
						scale = widthScale;
					}
				}
				else
				{
					activeNodes.h(node, false);
				}
				nodes.G();
			}
			
			// A node with no room left gives a scale of 0. It is replaced by 1 so that the
			// division by scale below never divides by zero.
			if (scale == 0d)
			{
				scale = 1d;
			}
			if (scale > 1d)
			{
				scale = Hg.FH.Fs.S(scale, 'Ɏ', 'ˏ');
			}
			else
			{
				scale = 1d / lW.Ks.N(1d / scale, 1005, 987);
			}
			// Example: an element size of 10 and a scale of 3 give a resolution of ceil(3.33),
			// which is 4. The scale is then recomputed as 2.5, so that resolution steps of scale
			// make up exactly one element.
			resolution = Hr.GD(System.Math.Ceiling(elementSize / scale));
			scale = (double) elementSize / resolution;
			
			nodes = baseGraph.Hg();
			while (nodes.j)
			{
				Hg node = nodes.W;
				if (layoutGraph.bG(node))
				{
					int border = 0;
					if (borders != null)
					{
						border = borders.M(node);
					}
					int top = 0;
					int bottom = 0;
					int left = 0;
					int right = 0;
					if (insets != null)
					{
						caz.DAw nodeInsets = (caz.DAw) insets.F(node);
						if (nodeInsets != null)
						{
							top = nodeInsets.a();
							bottom = nodeInsets.h();
							left = nodeInsets.c();
							right = nodeInsets.b();
						}
					}
					double halfWidth = baseGraph.t(node) / 2d;
					double halfHeight = baseGraph.e(node) / 2d;
					// These half sizes include the insets, unlike the first pass. The units are
					// doubled, so they are always even and units*resolution/2 divides exactly in
					// integer math.
					int widthUnits = Hr.GD(lW.Ks.N(halfWidth / elementSize, 999, 977)) * 2;
					int heightUnits = Hr.GD(lW.Ks.N(halfHeight / elementSize, 688, 646)) * 2;
					if (border > NF.xH.j((2d * halfWidth - left - right) / 2d, (2d * halfHeight - top - bottom) / 2d, 780, '\u0315'))
					{
						border = Hr.GD(Hg.FH.Fs.S(NF.xH.j((2d * halfWidth - left - right) / 2d, (2d * halfHeight - top - bottom) / 2d, 747, '˲'), '/', '®'));
					}
					// The offset is half the node's grid extent minus its border-reduced half size
					// measured in scale units. Example: 2 units, resolution 4, half width 10,
					// border 0 and scale 2.5 give 4 minus S(4).
					int offsetX = Hr.GD(widthUnits * resolution / 2 - Hg.FH.Fs.S((halfWidth - border) / scale, '˾', 'ɿ'));
					int offsetY = Hr.GD(heightUnits * resolution / 2 - Hg.FH.Fs.S((halfHeight - border) / scale, 'Ʌ', '˄'));
					nodeOffsets.D(node, new caM(offsetX, offsetY));
					nodeSizes.D(node, new caM(widthUnits, heightUnits));
				}
				nodes.G();
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a9()
		{
			return false;
		}
		
		/// <summary>
		/// Offsets and sizes are written only for active nodes in a8.
		/// </summary>
		public int Tr(Hg node)
		{
			caM offset = (caM) nodeOffsets.F(node);
			return offset.G;
		}
		
		public int TG(Hg node)
		{
			caM offset = (caM) nodeOffsets.F(node);
			return offset.D;
		}
		
		public bool TX(Hg node)
		{
			return activeNodes.J(node);
		}
		
		public int TI(Hg node)
		{
			caM size = (caM) nodeSizes.F(node);
			return size.G;
		}
		
		public int TV(Hg node)
		{
			caM size = (caM) nodeSizes.F(node);
			return size.D;
		}
		
		public bool Tc(Hg node)
		{
			return TX(node);
		}
		
		/// <summary>
		/// Holds the resolution computed in a8, and 0 before a8 has run.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double bg()
		{
			return resolution;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int bh()
		{
			return 1;
		}
		
		public bool cK()
		{
			return true;
		}
		
		public void co()
		{
			// All three maps were created from this same graph in a8.
			graph.p().Uy(activeNodes);
			graph.p().Uy(nodeSizes);
			graph.p().Uy(nodeOffsets);
		}
	}
}
