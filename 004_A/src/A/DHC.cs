/*
 * Lays out a parent node and its children. KE passes each child to P.G with 0. PE shifts each
 * child shape from P so its KE(2) side meets a fixed baseline and it keeps childSpacing from the
 * children placed before it. It then offsets the parent shape S.Q(T) to the middle of that row,
 * busSpacing beyond the smallest child LE, and adds bends at a shared bus coordinate to each
 * child's edge.
 */
using System;
using System.Collections;
namespace A
{
	public class DHC:HJC
	{
		private double childSpacing = 30;
		private double busSpacing = 30;
		public DHC()
		{
		}
		
		public virtual double JS
		{
			get
			{
				return busSpacing;
			}
			
			set
			{
				busSpacing = value;
			}
			
		}
		public virtual double HS
		{
			get
			{
				return childSpacing;
			}
			
			set
			{
				childSpacing = value;
			}
			
		}
		
		public virtual void KE(KSE S, WBE P)
		{
		    ABE edge;
		    for(edge = S.AE;edge != null;edge = edge.SE)
		    {
		        KSE child = edge.G;
		        P.G(child, 0);
		    }
		}
		
		public virtual IComparer UE()
		{
			return new HYC();
		}
		
		public virtual DUC.MUC PE(OBE S, OBE P, FZE L, KSE T, KUC R)
		{
			DUC.MUC shape = (DUC.MUC) S.Q(T);
			// A childless node's shape from S is returned without any offset.
			if (T.VE == 0)
			{
				return shape;
			}
			// baseline stays at QU(0d) while contour grows with each placed child.
			QU baseline = new QU(0d);
			QU contour = new QU(0d);
			double spacing = childSpacing;
			double minLE = System.Double.MaxValue;
			ABE edge;
			for (edge = T.AE; edge != null; edge = edge.SE)
			{
				KSE child = edge.G;
				L.QN(edge, new MBE());
				DUC.MUC childShape = (DUC.MUC) P.Q(child);
				double baselineDistance = childShape.KE(2).IE(baseline);
				childShape.FE(0d, baselineDistance);
				double contourDistance = contour.IE(childShape.KE(3));
				double gap = childShape.H - contour.U;
				// Subtracts the smaller of the contour distance and the gap to contour.U, then
				// adds spacing back, so the child keeps childSpacing from the nearest part placed
				// so far.
				childShape.FE(- (System.Math.Min(contourDistance, gap) - spacing), 0d);
				contour.BE(childShape.KE(1));
				contour.BE(new QU(System.Double.MinValue, 20d, childShape.H));
				minLE = System.Math.Min(minLE, childShape.LE);
			}
			double contourU = contour.U;
			// Example: contour.U 100 and spacing 30 give center 65, the middle of the row plus one
			// trailing spacing.
			double center = (contourU + spacing) * 0.5;
			double rootValue = L.YC(T);
			double shapeRE = shape.RE;
			shape.FE(center - rootValue, minLE - shapeRE - busSpacing);
			// The bus lies halfway into the busSpacing gap: minLE 50 and busSpacing 30 give 35.
			double busCoordinate = minLE - busSpacing * 0.5;
			for (edge = T.AE; edge != null; edge = edge.SE)
			{
				KSE child = edge.G;
				DUC.MUC childShape = (DUC.MUC) P.Q(child);
				// Each child gets two points on the bus coordinate, one at its own H and one at
				// the edge's YN(edge).S. The edge's ZC path is then added and the child joins the
				// parent shape.
				childShape.SE(childShape.H, childShape.U, childShape.H, busCoordinate);
				childShape.G(childShape.H, busCoordinate);
				childShape.SE(childShape.H, childShape.U, L.YN(edge).S, busCoordinate);
				childShape.G(L.YN(edge).S, busCoordinate);
				childShape.BE(L.ZC(edge));
				shape.NE(childShape);
			}
			// Only a positive T.FE lets R add extra points offset by HS, with each of cases 1 to 3
			// ending in shape.O(). The values -2, -1 and 0, and any other value, add nothing.
			if (T.FE > 0)
			{
				switch ((sbyte) R)
				{
					
					case 1: 
						shape.G(shape.H, shape.LE - HS);
						shape.G(shape.TE, shape.U);
						shape.O();
						break;
					
					case 2: 
						shape.G(shape.H, shape.LE - HS);
						shape.G(shape.PE - HS, shape.U);
						shape.G(shape.H, shape.RE);
						shape.O();
						break;
					
					case 3: 
						shape.G(shape.H, shape.LE - HS);
						shape.G(shape.PE, shape.U);
						shape.O();
						break;
					
					case - 1: 
						break;
					
					case - 2: 
						break;
					
					case 0: 
						break;
					
					default: 
						break;
					
				}
			}
			return shape;
		}
		
		public virtual FHC LE(DUC S, FZE P, KSE L)
		{
			// Always returns null.
			return null;
		}
		
		/// <summary>
		/// Delegates to UE, so overriding UE changes both.
		/// </summary>
		public virtual IComparer FE()
		{
			return UE();
		}
	}
}
