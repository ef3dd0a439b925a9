/*
 * Computes a per-node size and offset on a shared grid so that every node in a group fits at one
 * common scale. a8 walks the group's graph twice. The first pass marks each node in or out of the
 * group and shrinks the scale until each member's shapes fit inside its bounds less insets. The
 * scale is then rounded to a whole map size, and the second pass stores each member's grid size
 * and offset. The accessors read those three per-node maps, so a8 must run first, and fR releases
 * the maps.
 */
using System;
namespace E{
using System.Runtime.CompilerServices;
using Math = System.Math;


    /// <summary> Specialization for prescrebing a uniform node size for all nodes in a graph.</summary>
    sealed class AoW : AoM
    {
		/// <summary>
		/// NodeSize is both the starting upper bound for the scale in a8 and the unit in which node
		/// widths and heights are counted.
		/// </summary>
		public AoW(int size)
        {
			NodeSize = size;
        }

        public void  a8(AhY grp)
        {
			Yt.F(this, "Prescribed size model !");
            mGroup = grp;
            // The descriptor, size and offset maps are created on the group's graph and handed
            // back to it in fR.
            hY g=(hY)grp.p();
			mDescriptor = g.SP();
			mSize = g.SP();
			mOffset = g.SP();
			// The scale only ever decreases from NodeSize as each member node contributes
			// candidate scales.
			double scale = NodeSize;
			Ax diameterDp = g.Mf(xG.J);
			Ax invariantDP = g.Mf((object)Aov.i);
			Yu nc = g.SK();
			while(nc.r)
			{
				YG n = nc.y;
				if(!grp.qp(n))
				{
					mDescriptor.q(n, false);
				}
				else
				{
					mDescriptor.q(n, true);
					int[][] shapeArray=grp.qO(n);
					int[] shapeSize=new int[4];
					for(int i=0; i < 4; i++)
					{
						int l=shapeArray[i][0];
						int r=shapeArray[i][2];
						// When the first and third entries agree, that value is the shape size;
						// otherwise the larger one, corrected by the middle entry, passes through
						// the helper.
						if(l == r)
						{
							shapeSize[i]=l;
						}
						else
						{
							int extent = (l < r) ? r : l;
							shapeSize[i] = Auj.A(0, extent - (1 - shapeArray[i][1]), '˽', 715);
						}
					}
					// Insets from the two data providers stay zero for a node when a provider is
					// missing or returns null.
					int insets=0;
					if(diameterDp != null)
					{
						insets = diameterDp.C(n);
					}
					int insetsTop=0;
					int insetsBottom=0;
					int insetsLeft=0;
					int insetsRight=0;
					if(invariantDP != null)
					{
						Aov.SGH ni=(Aov.SGH) invariantDP.E(n);
						if(ni != null)
						{
							insetsTop=ni.a();
							insetsBottom=ni.h();
							insetsLeft=ni.c();
							insetsRight=ni.b();
						}
					}
					// use size of maximal width
					int w2=(shapeSize[0] > shapeSize[2])?shapeSize[
						0]:shapeSize[2]; // use size of maximal height
                    int h2 = (shapeSize[1] > shapeSize[3])?shapeSize[
						1]:shapeSize[3];
					double w=(g.A(n) - insetsLeft - insetsRight) / 2.0;
					double h=(g.m(n) - insetsTop - insetsBottom) / 2.0;
					// reserve space for diameter...
					if(insets > Ajd.U(w, h, 'ó', 'µ'))
					{
						insets = jA.sU(AoQ.J(Ajd.U(w, h, 'ǭ', 'ƫ'), 6, 35));
					}
					w -= insets;
					h -= insets;
					// minimal scale such that all shapes fit
					double scaleX=2.147483647E+009;  // Integer.MAX_VALUE;
					double scaleY=2.147483647E+009;  // Integer.MAX_VALUE;
					if(h2 > 0)
					{
						scaleY = h / h2;
					}
					if(scaleY < scale)
					{
						scale = scaleY;
					}
					if(w2 > 0)
					{
						scaleX = w / w2;
					}
					if(scaleX < scale)
					{
						scale = scaleX;
					}
				}
				nc.v();
            } 
			// A zero scale is reset to 1.0 before it is inverted or divided into NodeSize.
			if(scale == 0)
			{
				scale = 1.0;
			}
			if(scale > 1.0)
			{
				scale = AoQ.J(scale, 980, 1009);
			}
			else
			{
				scale = 1.0 / Acj.J(1.0 / scale, 'ϑ', 923);
			}
			// Rounding up makes mapSize a whole number, and scale is then recomputed to match. For
			// example, NodeSize 10 and scale 3 give ceil(3.33) = 4, so scale becomes 2.5.
			mapSize = jA.sU(Math.Ceiling(NodeSize / scale));
			scale = (double) NodeSize / (double) mapSize;
			Yu nodes = g.SK();
			while(nodes.r)
			{
				YG n = nodes.y;
				if(grp.qp(n))
				{
					int insets=0;
					if(diameterDp != null)
					{
						insets = diameterDp.C(n);
					}
					int insetsTop=0;
					int insetsBottom=0;
					int insetsLeft=0;
					int insetsRight=0;
					if(invariantDP != null)
					{
						Aov.SGH ni=(Aov.SGH) invariantDP.E(n);
						if(ni != null)
						{
							insetsTop=ni.a();
							insetsBottom=ni.h();
							insetsLeft=ni.c();
							insetsRight=ni.b();
						}
					}
					double halfWidth = g.A(n) / 2.0;
					double halfHeight = g.m(n) / 2.0;
					// Half extents are measured in NodeSize units and multiplied by two, so width
					// and height are even grid counts.
					int width = jA.sU(Acj.J(halfWidth / NodeSize, 'Ś', 272)) * 2;
					int height = jA.sU(Acj.J(halfHeight / NodeSize, 'Ζ', 988)) * 2;
					double innerHalfWidth = (2.0 * halfWidth - insetsLeft - insetsRight) / 2.0;
					double innerHalfHeight = (2.0 * halfHeight - insetsTop - insetsBottom) / 2.0;
					if(insets > Ajd.U(innerHalfWidth, innerHalfHeight, 'Ĩ', 'Ů'))
					{
						insets = jA.sU(AoQ.J(Ajd.U(innerHalfWidth, innerHalfHeight, 'Ţ', 'Ĥ'), 820, 785));
					}
					// The offset is half the node's grid extent in map units, minus its
					// inset-reduced half size converted through the final scale.
					int offsetX = jA.sU(width * mapSize / 2 - AoQ.J((halfWidth - insets) / scale, 70, 99));
					int offsetY = jA.sU(height * mapSize / 2 - AoQ.J((halfHeight - insets) / scale, 1015, 978));
					mOffset.v(n, new AoE(offsetX, offsetY));
					mSize.v(n, new AoE(width, height));
				}
				nodes.v();
			}
		}
		
        public bool a9()
        {
			return false;
        }

		public int Ok(YG pNode)
		{
			AoE offset = (AoE) mOffset.E(pNode);
			return offset.G;
		}
		public int Op(YG pNode)
		{
			AoE offset = (AoE) mOffset.E(pNode);
			return offset.V;
		}

		public bool Og(YG pNode)
		{
			return mDescriptor.Z(pNode);
		}

		public int OS(YG pNode)
		{
			AoE size = (AoE) mSize.E(pNode);
			return size.G;
		}
		public int Oa(YG pNode)
		{
			AoE size = (AoE) mSize.E(pNode);
			return size.V;
		}

		public bool Of(YG pNode)
		{
			return Og(pNode);
		}

		/// <summary>
		/// mapSize is only meaningful after a8 has run.
		/// </summary>
		public double bg()
		{
			return mapSize;
		}
		public int bh()
		{
			return 1;
		}

		public bool fJ()
		{
			return true;
		}
		public void fR()
		{
			// Ok, Op, OS, Oa and Og read these maps, so they depend on a8 having run and fR not
			// yet having run.
			mGroup.p().SF(mDescriptor);
			mGroup.p().SF(mSize);
			mGroup.p().SF(mOffset);
		}	
   
		AhY mGroup;

		Yv mDescriptor;
		Yv mOffset;
		Yv mSize;

		int mapSize;
		int NodeSize;
    }
}
