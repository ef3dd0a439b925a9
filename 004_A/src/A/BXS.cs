/*
 * Derives one shared grid resolution from a prescribed size and, for each accepted node, a grid
 * size and an offset. F stores the model, makes three maps from the model's builder and runs two
 * passes over the nodes. The first pass marks which nodes S.R accepts and shrinks a candidate cell
 * size so each accepted node's slots fit. The second pass stores columns, rows and offsets for
 * those nodes. The accessors only read these maps, so F must run first; M hands all three maps to
 * the builder's EC.
 */
namespace A
{
	using DHC = HDC;
	using ZCC = MAC;
	
	internal class BXS : HGS
	{
		virtual public bool V()
		{
			return false;
		}
		private KGS model;
		private IEE handled;
		private IEE grid;
		private IEE offset;
		/// <summary>
		/// Number of cells per prescribed size, set between the two passes of F.
		/// </summary>
		private int resolution;
		private int prescribedSize;
		
		public BXS(int S)
		{
			prescribedSize = S;
		}
		
		public virtual void F(KGS S)
		{
			
			DHC.T(this, "Prescribed size model !");
			model = S;
			FZE builder = (FZE) S.Q();
			handled = builder.XS();
			grid = builder.XS();
			offset = builder.XS();
			double size = prescribedSize;
			
			OBE otherDimension = builder.RE(EHS.awb);
			OBE inset = builder.RE(JWS.bgs);
			REE i = builder.IS();
			while (i.O)
			{
				KSE n;
				n = i.RE;
				if (!S.R(n))
				{
					handled.U(n, false);
					i.G();
					continue;
				}
				handled.U(n, true);
				int[][] insets = S.L(n);
				int[] inAndOut = new int[4];
				// Per side, equal inside and outside counts are used as they are; otherwise the
				// larger one less (1 - middle value), not below 0. For example, inside 2, middle 0
				// and outside 5 give 4.
				for (int j = 0; j < 4; j++)
				{
					int inside = insets[j][0];
					int outside = insets[j][2];
					if (inside == outside)
					{
						inAndOut[j] = inside;
					}
					else if (inside < outside)
					{
						inAndOut[j] = System.Math.Max(0, outside - (1 - insets[j][1]));
					}
					else
					{
						inAndOut[j] = System.Math.Max(0, inside - (1 - insets[j][1]));
					}
				}
				
				int spacing = 0;
				if (otherDimension != null)
				{
					spacing = otherDimension.J(n);
				}
				
				int top = 0;
				int bottom = 0;
				int left = 0;
				int right = 0;
				if (inset != null)
				{
					JWS.DWS ins = (JWS.DWS) inset.Q(n);
					if (ins != null)
					{
						top = ins.S();
						bottom = ins.V();
						left = ins.L();
						right = ins.P();
					}
				}
				
				int verticalSlots;
				// Sides 1 and 3 bound the vertical slot count and sides 0 and 2 the horizontal
				// one; the larger of each pair is used.
				if (inAndOut[1] <= inAndOut[3])
				{
					verticalSlots = inAndOut[3];
				}
				else
				{
					verticalSlots = inAndOut[1];
				}
				
				int horizontalSlots;
				if (inAndOut[0] <= inAndOut[2])
				{
					horizontalSlots = inAndOut[2];
				}
				else
				{
					horizontalSlots = inAndOut[0];
				}
				
				double width = (builder.SN(n) - left - right) / 2d;
				double height = (builder.CN(n) - top - bottom) / 2d;
				// Spacing is clamped to the smaller half extent after insets, so subtracting it
				// keeps width and height at or above zero.
				if (spacing > System.Math.Min(width, height))
				{
					spacing = ZCC.S(System.Math.Floor(System.Math.Min(width, height)));
				}
				width -= spacing;
				height -= spacing;
				
				// These int.MaxValue starting values mean a direction with no slots places no
				// limit on size.
				double horizontalSize = 2147483647d;
				double verticalSize = 2147483647d;
				if (verticalSlots > 0)
				{
					verticalSize = height / verticalSlots;
				}
				if (verticalSize < size)
				{
					size = verticalSize;
				}
				if (horizontalSlots > 0)
				{
					horizontalSize = width / horizontalSlots;
				}
				if (horizontalSize < size)
				{
					size = horizontalSize;
				}
				i.G();
			}
			
			// Sizes above 1 are floored and smaller ones snap to a unit fraction; for example, 0.3
			// becomes 1/ceil(3.33) = 0.25.
			if (size == 0)
			{
				size = 1;
			}
			if (size > 1)
			{
				size = System.Math.Floor(size);
			}
			else
			{
				size = 1 / System.Math.Ceiling(1 / size);
			}
			// Example: prescribed 10 with candidate 3.7 floors to 3, which gives resolution
			// ceil(10/3) = 4 and a final size of 2.5 that divides the prescribed size exactly.
			resolution = ZCC.S(System.Math.Ceiling(prescribedSize / size));
			size = (double) prescribedSize / resolution;
			
			REE k = builder.IS();
			while (k.O)
			{
				KSE n = k.RE;
				if (S.R(n))
				{
					int spacing = 0;
					if (otherDimension != null)
					{
						spacing = otherDimension.J(n);
					}
					
					int top = 0;
					int bottom = 0;
					int left = 0;
					int right = 0;
					if (inset != null)
					{
						JWS.DWS ins = (JWS.DWS) inset.Q(n);
						if (ins != null)
						{
							top = ins.S();
							bottom = ins.V();
							left = ins.L();
							right = ins.P();
						}
					}
					
					double halfWidth = builder.SN(n) / 2d;
					double halfHeight = builder.CN(n) / 2d;
					// Doubling keeps columns and rows even, so columns * resolution / 2 is exact.
					// For example, half width 25 with prescribed 10 gives 6 columns; with
					// resolution 4, size 2.5 and spacing 0, offsetX is 12 - 10 = 2.
					int columns = ZCC.S(System.Math.Ceiling(halfWidth / prescribedSize)) * 2;
					int rows = ZCC.S(System.Math.Ceiling(halfHeight / prescribedSize)) * 2;
					if (spacing > System.Math.Min((2d * halfWidth - left - right) / 2d, (2d * halfHeight - top - bottom) / 2d))
					{
						spacing = ZCC.S(System.Math.Floor(System.Math.Min((2d * halfWidth - left - right) / 2d, (2d * halfHeight - top - bottom) / 2d)));
					}
					
					int offsetX = ZCC.S(columns * resolution / 2 - System.Math.Floor((halfWidth - spacing) / size));
					int offsetY = ZCC.S(rows * resolution / 2 - System.Math.Floor((halfHeight - spacing) / size));
					offset.H(n, new TAC(offsetX, offsetY));
					grid.H(n, new TAC(columns, rows));
				}
				k.G();
			}
		}
		
		/// <summary>
		/// Only nodes that S.R accepted during F get offset and grid entries, so call this and the
		/// other per-node accessors only for those nodes.
		/// </summary>
		public virtual int O(KSE S)
		{
			TAC t = (TAC) offset.Q(S);
			return t.ceh;
		}
		
		public virtual int G(KSE S)
		{
			TAC t = (TAC) offset.Q(S);
			return t.ceg;
		}
		
		public virtual bool D(KSE S)
		{
			return handled.M(S);
		}
		
		public virtual int H(KSE S)
		{
			
			TAC t = (TAC) grid.Q(S);
			return t.ceh;
		}
		
		public virtual int U(KSE S)
		{
			TAC t = (TAC) grid.Q(S);
			return t.ceg;
		}
		
		public virtual bool J(KSE S)
		{
			return D(S);
		}
		
		public virtual double I()
		{
			return resolution;
		}
		
		public virtual int Z()
		{
			return 1;
		}
		
		public virtual bool Q()
		{
			return true;
		}
		
		/// <summary>
		/// Requires F to have run first, since that is where model and the three maps are set.
		/// </summary>
		public virtual void M()
		{
			model.Q().EC(handled);
			model.Q().EC(grid);
			model.Q().EC(offset);
		}
	}
}
