/*
 * Places a node's children alternately on two levels. The first, third, fifth child and so on go
 * against a top border. Each child between two of them drops to a level border set by the larger
 * Q() of its neighbours and is packed against a running contour with chl / 2 spacing. Every placed
 * child shape is passed to the first child's BE. The parent shape is aligned by the alignment
 * field and given bounds from the children's I() range and the first connector's R. Its connectors
 * are then oriented by ConfigureConnectors from the KUC value and the node's constraint.
 */
namespace A
{
	public class JHC:NHC
	{
		private NHC.EHC alignment;
		/// <summary>
		/// Construct a layout stage using the default alignment.
		/// </summary>
		public JHC():this(NHC.SHC.S)
		{
		}
		
		/// <summary>
		/// Construct a layout stage using given alignment.
		/// </summary>
		public JHC(NHC.SHC S):base(S)
		{
			// The alignment field starts at NHC.EHC.S whatever S is. S reaches only the base
			// constructor, and TS can replace the field later.
			alignment = NHC.EHC.S;
		}

        protected override KUC NE(KSE S)
        {
            // Always KUC.L.
            return KUC.L;
        }

        protected override FYC PE(KSE S, KUC P)
        {
            FYC shape = ZE(S);
            // With no children, placement is skipped and only the connectors are oriented.
            if (S.VE != 0)
            {
                QU topBorder = new QU(0d);
                QU contour = new QU(0d);
                QU rootBorder = new QU(topBorder.U);
                shape.FE(topBorder, chl);
                shape.KE();
                double minMinX = double.MaxValue;
                double maxMaxX = double.MinValue;
                ABE firstEdge = S.AE;
                FYC firstShape = QE(firstEdge.G);
                // The first child is handled before the loop. It is placed against topBorder and
                // the empty contour, its connector is fixed, and its connector's R becomes x, the
                // third value of the final bounds.
                firstShape.W();
                firstShape.IE(topBorder, chl / 2d);
                firstShape.AE(contour, chl / 2d);
                HFC.DFC firstConnector = AE(firstEdge, firstShape);
                firstConnector.T(0);
                firstConnector.P();
                minMinX = System.Math.Min(minMinX, firstShape.I());
                maxMaxX = System.Math.Max(maxMaxX, firstShape.I());
                double x = firstConnector.S().R;
                firstShape.W();
                firstShape.QE(contour);
                firstShape.ME(rootBorder);
                FYC previousShape = firstShape;
                // Each pass takes edge as the previous top-level child, middleEdge as the child
                // between, and nextEdge as the next top-level child, then advances by two. Example
                // with four children: pass one handles 2 and 3, and pass two handles 4 with no
                // next, so its level comes from child 3 alone. With five children, pass three
                // finds no middle and breaks.
                ABE edge = S.AE;
                while (edge != null)
                {
                    ABE middleEdge = edge.SE;
                    if (middleEdge == null)
                    {
                        break;
                    }
                    ABE nextEdge = middleEdge.SE;
                    FYC middleShape = QE(middleEdge.G);
                    FYC nextShape = null;
                    if (nextEdge != null)
                    {
                        nextShape = QE(nextEdge.G);
                    }
                    QU levelBorder;
                    if (nextShape == null)
                    {
                        levelBorder = new QU(previousShape.Q());
                    }
                    else
                    {
                        // The next shape is placed on topBorder first, so its Q() can help set the
                        // level for the middle child.
                        nextShape.IE(topBorder, chl / 2d);
                        levelBorder = new QU(System.Math.Max(previousShape.Q(), nextShape.Q()));
                    }
                    middleShape.IE(levelBorder, chl / 2d);
                    double contourDistance = contour.IE(middleShape.F(3));
                    double levelDistance = contour.IE(new QU(topBorder.U, levelBorder.U, middleShape.I()));
                    // The middle shape moves by the smaller of its distance to the contour and to
                    // the level span, less chl / 2, so it keeps that gap to whichever is nearer.
                    middleShape.PE(System.Math.Min(contourDistance, levelDistance) - chl / 2d);
                    // The contour then covers the span from topBorder.U to levelBorder.U up to the
                    // middle child's I(), so the next pass packs against it.
                    contour.F(topBorder.U, levelBorder.U, middleShape.I());
                    if (nextShape != null)
                    {
                        // The next shape is pushed against the contour only after the middle child
                        // has extended it.
                        nextShape.AE(contour, chl / 2d);
                        HFC.DFC nextConnector = AE(nextEdge, nextShape);
                        nextConnector.T(0);
                        nextConnector.P();
                        minMinX = System.Math.Min(minMinX, nextShape.I());
                        maxMaxX = System.Math.Max(maxMaxX, nextShape.I());
                        nextShape.W();
                        nextShape.QE(contour);
                        nextShape.ME(rootBorder);
                        firstShape.BE(nextShape);
                    }
                    HFC.DFC middleConnector = AE(middleEdge, middleShape);
                    middleConnector.T(0);
                    middleConnector.P();
                    minMinX = System.Math.Min(minMinX, middleShape.I());
                    maxMaxX = System.Math.Max(maxMaxX, middleShape.I());
                    middleShape.W();
                    middleShape.ME(rootBorder);
                    middleShape.QE(contour);
                    firstShape.BE(middleShape);
                    edge = nextEdge;
                    // previousShape becomes null when there is no next child, but edge is then
                    // null too, so the loop ends.
                    previousShape = nextShape;
                }
                // After alignment, the parent's H() and J() join the min and max, so the bounds
                // span both the parent and the children.
                alignment.Z(shape, J, chl / 2d);
                minMinX = System.Math.Min(minMinX, shape.H());
                maxMaxX = System.Math.Max(maxMaxX, shape.J());
                QU bounds = new QU(minMinX, maxMaxX, x);
                shape.OE(bounds);
                shape.BE(firstShape);
            }
            // The sbyte cast of P selects the outer case in ConfigureConnectors.
            ConfigureConnectors(S, (sbyte)P, shape);
            return shape;
        }
		
		/// <summary>
		/// Orients the connectors of the edges of <code>node</code>.
		/// </summary>
		private void ConfigureConnectors(KSE S, sbyte P, FYC L)
		{
			// Connectors are fetched and L.W() runs even when the method returns early because
			// S.IE is null.
			HFC.JFC connectors = IE(S, L);
			L.W();
			
			if (S.IE == null)
			{
				return ;
			}
			RHE constraint = ME(S);
			// Outer cases 0 to 3 come from the KUC value, and each ends with an index 1 call to T,
			// F, P or R. Before that, constraint.J values 8, 2 and 4, or 1 in case 3, add index 0
			// calls marked true. Any other outer value changes nothing.
			switch (P)
			{
				
				case 0: 
					switch ((sbyte) constraint.J)
					{
						
						case 8: 
							connectors.T(0, true);
							break;
						
						case 2: 
							connectors.P(0, true);
							connectors.R(0, true);
							break;
						
						case 4: 
							connectors.R(0, true);
							break;
						
						default: 
							break;
						
					}
					connectors.T(1);
					break;
				
				case 1: 
					switch ((sbyte) constraint.J)
					{
						
						case 8: 
							connectors.T(0, true);
							connectors.L(0, true);
							break;
						
						case 2: 
							connectors.P(0, true);
							connectors.R(0, true);
							connectors.L(0, true);
							break;
						
						case 4: 
							connectors.R(0, true);
							connectors.L(0, true);
							break;
						
						default: 
							connectors.L(0, true);
							break;
						
					}
					connectors.F(1);
					break;
				
				case 2: 
					switch ((sbyte) constraint.J)
					{
						
						case 8: 
							connectors.T(0, true);
							connectors.L(0, true);
							connectors.T(1, true);
							break;
						
						case 2: 
							connectors.P(0, true);
							connectors.R(0, true);
							connectors.L(0, true);
							connectors.R(1, true);
							break;
						
						case 4: 
							connectors.R(0, true);
							connectors.L(0, true);
							connectors.R(1, true);
							break;
						
						default: 
							connectors.L(0, true);
							connectors.T(1, true);
							break;
						
					}
					connectors.P(1);
					break;
				
				case 3: 
					switch ((sbyte) constraint.J)
					{
						
						case 1: 
							connectors.L(0, true);
							break;
						
						case 2: 
							connectors.P(0, true);
							connectors.T(0, true);
							connectors.L(0, true);
							break;
						
						case 4: 
							connectors.R(0, true);
							connectors.L(0, true);
							break;
						
						default: 
							connectors.T(0, true);
							connectors.L(0, true);
							break;
						
					}
					connectors.R(1);
					break;
				
				default: 
					break;
				
			}
			L.W();
		}
		
		/// <summary>
		/// Alignment later used by Z in PE.
		/// </summary>
		public virtual NHC.EHC TS
		{
			get
			{
				return alignment;
			}
			
			set
			{
				alignment = value;
			}
			
		}
	}
}
