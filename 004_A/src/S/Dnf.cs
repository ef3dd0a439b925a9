using System;

namespace S
{
	/// <summary>
	/// 	<para>A grid based size model that records, for every node, its size and offset
	/// measured in grid units derived from the given grid base.</para>
	/// </summary>
	internal sealed class Dnf:Dnn
	{
		private DRL graphContext;
		private eX fixedMap;
		private eX sizeMap;
		private eX offsetMap;
		private int cellCount;
		private int gridBase;
		/// <summary>
		/// 	<para>Constructs an instance for the given grid base.</para>
		/// </summary>
		/// <param name="gridBase" type="int"> 
		/// the actual size of one grid square in pixel
		/// </param>
		public Dnf(int gridBase )
		{
			this.gridBase=gridBase;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a8(DRL context)
		{
			eH.Q(this,"Prescribed size model !");
			graphContext=context;
			KX layoutGraph = (KX) context.p();
			fixedMap=layoutGraph.pN();
			sizeMap=layoutGraph.pN();
			offsetMap=layoutGraph.pN();
			// The snap factor starts at the grid base, so it never exceeds one grid square.
			double gridSnapFactor = gridBase;
			Db nodeMap = layoutGraph.Od(bD.L);
			Db gridInfos = layoutGraph.Od((object)DnM.A);
			eR nodeCursor = layoutGraph.pL();
			// find the smallest snap factor over all participating nodes
			while (nodeCursor.L)
			{
				eP node = nodeCursor.A;
				// Nodes that do not take part are still marked in fixedMap so Ge can answer for
				// every node.
				if(!context.CA(node))
				{
					fixedMap.C(node,false);
					nodeCursor.h();
					continue;
				}
				fixedMap.C(node,true);
				int[][] eqCond = context.CG(node);
				int[] insets = new int[4];
				for(int i = 0; i < 4; i++)
				{
					int a1 = eqCond[i][0];
					int a2 = eqCond[i][2];
					// When both bounds agree the value is used as is; otherwise the larger one is
					// adjusted by the middle entry.
					if( a1 != a2)
					{
						int larger;
						if(a1 < a2)
						{
							larger = a2;
						}
						else
						{
							larger = a1;
						}
						insets[i] = Tv.Nqr.s(0, larger-(1-eqCond[i][1]), 'ʕ',754);
					}
					else
					{
						insets[i] = a1;
					}
				}
				int border = 0;
				if(nodeMap != null)
				{
					border = nodeMap.m(node);
				}
				int topInset = 0;
				int bottomInset = 0;
				int leftInset = 0;
				int rightInset = 0;
				if(gridInfos != null)
				{
					Object o = gridInfos.u(node);
					if (o != null)
					{
						DnM.NtM info = ((DnM.NtM) o);
						topInset = info.a();
						bottomInset = info.h();
						leftInset = info.c();
						rightInset = info.b();
					}
				}
				int heightDivisor = insets[1] > insets[3] ? insets[1] : insets[3];
				int widthDivisor = insets[0] > insets[2] ? insets[0] : insets[2];
				// Half sizes are used because the border and the grid offsets below are measured
				// from the node centre.
				double width = (layoutGraph.J(node) - leftInset - rightInset)/2d;
				double height = (layoutGraph.Y(node) - topInset - bottomInset)/2d;
				// The border is capped by a value taken from the half width and half height of the
				// inner area before it is subtracted from both.
				if(border > DXH.S(width, height, 'ϗ', 978))
				{
					border = eC.De(Pn.I(DXH.S(width, height, 'ɠ', 613), 102, '\u0006'));
				}
				width -= border;
				height -= border;
				// Starting at int.MaxValue means a side with a zero divisor never lowers the snap
				// factor.
				double sizeX = int.MaxValue;
				double sizeY = int.MaxValue;
				if(heightDivisor > 0)
				{
					sizeY = height/heightDivisor;
				}
				if(sizeY < gridSnapFactor)
				{
					gridSnapFactor = sizeY;
				}
				if(widthDivisor > 0)
				{
					sizeX = width/widthDivisor;
				}
				if(sizeX < gridSnapFactor)
				{
					gridSnapFactor = sizeX;
				}
				nodeCursor.h();
			}
			// A zero snap factor would make the divisions below divide by zero, so it falls back
			// to one.
			if(gridSnapFactor == 0d)
			{
				gridSnapFactor = 1d;
			}
			if(gridSnapFactor > 1d)
			{
				gridSnapFactor = Pn.I(gridSnapFactor, 52, 'T');
			}
			else
			{
				gridSnapFactor = 1d/DKX.NFt.H(1d/gridSnapFactor,648,'ʅ');
			}
			
			// The cell count is rounded up so cells are never larger than the snap factor; the
			// snap factor is then recomputed so cellCount cells exactly fill one grid base, e.g.
			// gridBase 10 and snap 3 give 4 cells of 2.5.
			cellCount = eC.De(System.Math.Ceiling(gridBase/gridSnapFactor));
			gridSnapFactor = (double)gridBase/(double)cellCount;
			
			// store size and offset of every participating node
			nodeCursor = layoutGraph.pL();
			while(nodeCursor.L)
			{
				eP node = nodeCursor.A;
				// The size and offset maps hold entries only for participating nodes, so Gb, GA,
				// Gf and Gi should only be asked about nodes for which Ge returns true.
				if(context.CA(node))
				{
					int border = 0;
					if(nodeMap != null)
					{
						border = nodeMap.m(node);
					}
					int topInset = 0;
					int bottomInset = 0;
					int leftInset = 0;
					int rightInset = 0;
					if(gridInfos != null)
					{
						Object o = gridInfos.u(node);
						if (o != null)
						{
							DnM.NtM info = ((DnM.NtM) o);
							topInset = info.a();
							bottomInset = info.h();
							leftInset = info.c();
							rightInset = info.b();
						}
					}
					double halfWidth = layoutGraph.J(node)/2d;
					double halfHeight = layoutGraph.Y(node)/2d;
					// Each half size is converted to grid squares and doubled, so stored widths
					// and heights are always even.
					int nodeWidth = eC.De(DKX.NFt.H(halfWidth/gridBase,722,'˟'))*2;
					int nodeHeight = eC.De(DKX.NFt.H(halfHeight/gridBase,464,'ǝ'))*2;
					double innerWidth = (2d*halfWidth - leftInset - rightInset)/2d;
					double innerHeight = (2d*halfHeight - topInset - bottomInset)/2d;
					if(border > DXH.S(innerWidth, innerHeight, 'ư', 437))
					{
						border = eC.De(Pn.I(DXH.S(innerWidth, innerHeight, 'Õ', 208), 828, '͜'));
					}
					// The offset is half the node's size in cells minus its half size less the
					// border, in cells; the inner half extent only caps the border above.
					int sublayerStartSizeX = eC.De(nodeWidth*cellCount/2 - Pn.I((halfWidth-border) / gridSnapFactor, 126, '\u001E'));
					int sublayerStartSizeY = eC.De(nodeHeight*cellCount/2 - Pn.I((halfHeight-border) / gridSnapFactor, 880, '̐'));
					offsetMap.h(node,new DnP(sublayerStartSizeX,sublayerStartSizeY));
					sizeMap.h(node,new DnP(nodeWidth,nodeHeight));
				}
				nodeCursor.h();
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a9()
		{
			return false;
		}
		
		/// <summary>
		/// <para>Returns the horizontal offset stored for the node.</para>
		/// </summary>
		public int Gb(eP node)
		{
			DnP size = (DnP)offsetMap.u(node);
			return size.N;
		}
		
		
		/// <summary>
		/// <para>Returns the vertical offset stored for the node.</para>
		/// </summary>
		public int GA(eP node)
		{
			DnP size = (DnP)offsetMap.u(node);
			return size.h;
		}
		
		/// <summary>
		/// <para>Returns whether the node took part in the size calculation.</para>
		/// </summary>
		public bool Ge(eP node)
		{
			return fixedMap.q(node);
		}
		
		
		/// <summary>
		/// <para>Returns the width stored for the node.</para>
		/// </summary>
		public int Gf(eP node)
		{
			DnP size = (DnP)sizeMap.u(node);
			return size.N;
		}
		
		
		/// <summary>
		/// <para>Returns the height stored for the node.</para>
		/// </summary>
		public int Gi(eP node)
		{
			DnP size = (DnP)sizeMap.u(node);
			return size.h;
		}
		
		
		/// <summary>
		/// <para>Returns whether the node took part in the size calculation.</para>
		/// </summary>
		public bool Gd(eP node)
		{
			return this.Ge(node);
		}
		
		/// <summary>
		/// <para>Returns the number of grid cells per grid base.</para>
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double bg()
		{
			return cellCount;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public int bh()
		{
			return 1;
		}
		
		public bool db()
		{
			return true;
		}
		
		/// <summary>
		/// Releases the three maps made in a8, so this should be called only after a8 and once the
		/// lookups are no longer needed.
		/// </summary>
		public void dA()
		{
			graphContext.p().DX(fixedMap);
			graphContext.p().DX(sizeMap);
			graphContext.p().DX(offsetMap);
		}
	}
}
