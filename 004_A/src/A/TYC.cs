/*
 * Places each child of a node to the left or right of the parent, alternating unless a provider
 * under SE decides, and can put the last child in a separate position. KE assigns per-child
 * placement codes (0 for the last child, 1 left, 3 right) while L holds the graph. PE builds the
 * node's outline by moving each child against limits at the outermost edge points and against
 * running left and right borders, then merging every child into the node's shape. LYC is a
 * provider that answers left from the parent's placer and the parent and child positions, and
 * ChildOrderComparer sorts child edges by their transformed positions.
 */
using System;
using System.Collections;

namespace A
{
	
	public class TYC:NHC
	{
		
		public TYC():this(NHC.SHC.S)
		{
		}
		
		
		/// <summary>
		/// When true, the last child in order gets placement 0 and its own branch in PE instead of
		/// joining a side.
		/// </summary>
		private bool placeLastChildBelow = true;
		
		/// <summary>
		/// Gap between a side child and the limit at the outermost edge points; setting YE
		/// overwrites it.
		/// </summary>
		private double parentSpacing = 20.0d;
		
		/// <summary>
		/// Gap between a child and the border of children already placed on its side; setting YE
		/// overwrites it.
		/// </summary>
		private double childSpacing = 20.0d;
		
		public TYC(NHC.SHC shape):base(shape)
		{
		}
		

		public static readonly System.Object SE = "y.layout.tree.LeftRightPlacer.LEFT_RIGHT_DPKEY";
		
		public virtual double WE
		{
			get
			{
				return this.parentSpacing;
			}
			
			set
			{
				this.parentSpacing = value;
			}
			
		}
		
		public virtual double GE
		{
			get
			{
				return this.childSpacing;
			}
			
			set
			{
				this.childSpacing = value;
			}
			
		}
		
		/// <summary>
		/// Setting YE also overwrites WE and GE with the same value, so separate earlier settings
		/// are lost.
		/// </summary>
		public override double YE
		{
			set
			{
				base.YE = value;
				
				this.WE = value;
				this.GE = value;
			}
		}

		public override void KE(KSE root, WBE placements)
		{
			// L is set only for the loop and cleared in finally, even when the provider or the
			// placements call throws.
			this.L = ((FZE) root.H);
			try
			{
				int lastIndex = root.VE - 1;
				int index = 0;
				
				// Without a provider the sides alternate, starting left; e.g. four children with
				// the flag on get 1, 3, 1, 0. With a provider, its answer replaces the toggled
				// value for every child.
				bool left = true;
				
				OBE leftRightProvider = this.L.RE(TYC.SE);
				
				ABE edge = root.AE;
				while (edge != null)
				{
					KSE child = edge.G;
					
					if (leftRightProvider != null)
					{
						left = leftRightProvider.M(child);
					}

					sbyte placement;
					if (this.placeLastChildBelow && index == lastIndex)
					{
						placement = 0;
					}
					else if (left)
					{
						placement = 1;
					}
					else
					{
						placement = 3;
					}
					left = (!left);

					placements.G(child, this.DE((KUC) placement));
					++index;

					edge = edge.SE;
				}
			}
			finally
			{
				this.L = null;
			}
		}
		
		
		/// <summary>
		/// KE assigns placements itself, so this per-node placement hook is not expected to be
		/// reached.
		/// </summary>
		protected override KUC NE(KSE node)
		{
			throw new System.InvalidOperationException("Should not be called");
		}
		
		
		protected override FYC PE(KSE node, KUC placement)
		{
			FYC shape = this.ZE(node);
			// A second shape from ZE supplies the starting position Q() for the left and right
			// borders.
			FYC otherShape = this.ZE(node);
			
			// A leaf returns its shape with the connector constraints applied.
			if (node.VE == 0)
			{
				this.ConfigureConnectors(node, (sbyte) placement, shape);
				return shape;
			}

			ABE firstEdge = node.AE;
			// With no first edge, the shape is returned without connector constraints.
			if (firstEdge == null)
			{
				return shape;
			}

		    OBE leftRightProvider = this.L.RE(TYC.SE);
		    double maxY = System.Double.NegativeInfinity;
		    double minY = System.Double.PositiveInfinity;
		    double minX = System.Double.PositiveInfinity;
		    double maxX = System.Double.NegativeInfinity;

		    // Scans the edge points: minX and maxX come from T and minY from R, while maxY comes
		    // later from the children's Z().
		    for (ABE edge = firstEdge; edge != null; edge = edge.SE)
		    {
		        RY point = this.VE(edge);
		        
		        if (minY > point.R)
		        {
		            minY = point.R;
		        }
		        if (minX > point.T)
		        {
		            minX = point.T;
		        }
		        if (maxX < point.T)
		        {
		            maxX = point.T;
		        }
		    }
		    
		    // The side borders start at otherShape.Q() and grow with placed children; the limits
		    // sit at the outermost edge points.
		    QU leftBorder = new QU(System.Double.MinValue, System.Double.MaxValue, otherShape.Q());
		    QU rightBorder = new QU(System.Double.MinValue, System.Double.MaxValue, otherShape.Q());
		    QU leftLimit = new QU(System.Double.MinValue, System.Double.MaxValue, minX);
		    QU rightLimit = new QU(System.Double.MinValue, System.Double.MaxValue, maxX);
		    
		    bool left = true;
		    
			int lastIndex = node.VE - 1;
			int index = 0;
			
			YBE cursor = node.JE();
			while (cursor.O)
			{
				ABE childEdge = cursor.PE;
				KSE child = childEdge.G;
				
				if (leftRightProvider != null)
				{
					left = leftRightProvider.M(child);
				}
				
				FYC childShape = this.QE(child);
				
				// The last child moves along the first coordinate so that I() meets its edge
				// point's T (e.g. T 50 and I 30 give 20). It then moves by -distance on the second
				// coordinate, where distance is the smaller gap to either side border less
				// childSpacing; e.g. gaps 35 and 50 with spacing 20 give 15.
				if (this.placeLastChildBelow && index == lastIndex)
				{
					double shift = this.VE(childEdge).T - childShape.I();
					childShape.LE(shift);
					double leftGap = childShape.ZE(0, leftBorder);
					double rightGap = childShape.ZE(0, rightBorder);
					double distance = System.Math.Min(leftGap, rightGap) - this.childSpacing;
					childShape.SE(distance);
					HFC.DFC connector = this.AE(childEdge, childShape);
					childShape.W();
					connector.P();
				}
				else if (left)
				{
					// A left child is placed beside leftLimit at parentSpacing and gets its
					// connector set. It is then moved past leftBorder at childSpacing, and its L
					// side is merged into that border for the next left child.
					childShape.VE(leftLimit, this.parentSpacing);
					HFC.DFC connector = this.AE(childEdge, childShape);
					connector.F(0);
					childShape.W();
					childShape.IE(leftBorder, this.childSpacing);
					connector.P();
					childShape.ME(leftBorder);
					
					left = (!left);
				}
				else
				{
					// A right child mirrors the left branch with rightLimit, direction T, and
					// connector R(0).
					childShape.AE(rightLimit, this.parentSpacing);
					HFC.DFC connector = this.AE(childEdge, childShape);
					connector.R(0);
					childShape.W();
					childShape.IE(rightBorder, this.childSpacing);
					connector.P();
					childShape.ME(rightBorder);
					
					left = (!left);
				}
				
				maxY = System.Math.Max(maxY, childShape.Z());
				// Merging also writes back both shapes, so the child's final position reaches its
				// original outline.
				shape.BE(childShape);
				
				index++;
				cursor.G();
			}
			
			
			// The outline spans minX to maxX and minY to maxY; e.g. minX 10, maxX 70, minY 5 and
			// maxY 45 give K(10, 5, 60, 40).
			shape.K(minX, minY, maxX - minX, maxY - minY);
			this.ConfigureConnectors(node, (sbyte) placement, shape);
			return shape;
		}
		
		/// <summary>
		/// As in KYC, constraints are added only when IE is non-null, chosen by the placement code
		/// and the sbyte value of edgeInfo.J; case 2 alone has a default branch, and W() runs after
		/// any choice.
		/// </summary>
		private void  ConfigureConnectors(KSE node, sbyte placement, FYC shape)
		{
			if (node.IE != null)
			{
				RHE edgeInfo = this.ME(node);
				HFC.JFC connector = this.IE(node, shape);
				
				switch (placement)
				{
					
					case 0: 
						switch ((sbyte) edgeInfo.J)
						{
							
							case 4: 
								connector.R(0, true);
								break;
							
							case 2: 
								connector.P(0, true);
								connector.R(0, true);
								break;
							
							case 8: 
								connector.T(0, true);
								break;
							
							}
						break;
					
					case 1: 
						switch ((sbyte) edgeInfo.J)
						{
							
							case 1: 
								connector.L(0, true);
								break;
							
							case 2: 
								connector.P(0, true);
								break;
							
							case 8: 
								connector.T(0, true);
								connector.L(1, true);
								break;
							
							}
						break;
					
					case 2: 
						switch ((sbyte) edgeInfo.J)
						{
							
							case 1: 
								connector.L(0, true);
								connector.T(1, true);
								break;
							
							case 2: 
								connector.P(0, true);
								connector.R(1, true);
								break;
							
							case 8: 
								connector.T(1, true);
								break;
							
							default: 
								connector.R(1, true);
								break;
							
							}
						break;
					
					case 3: 
						switch ((sbyte) edgeInfo.J)
						{
							
							case 1: 
								connector.L(0, true);
								break;
							
							case 2: 
								connector.P(0, true);
								break;

						    case 4:
						        connector.R(0, true);
						        connector.L(0, true);
						        break;
						}
						break;
				}
				
				shape.W();
			}
		}
		
		public virtual bool BC
		{
			get
			{
				return this.placeLastChildBelow;
			}
			
			set
			{
				this.placeLastChildBelow = value;
			}
			
		}
		
		public sealed class LYC:PO
		{
			/// <summary>
			/// Maps a parent node to its placer; M reads it for the child's parent.
			/// </summary>
			private OBE placers;
			
			public LYC(OBE provider)
			{
				this.placers = provider;
			}
			
			/// <summary>
			/// Returns true when the parent's placer is an NHC and the parent-minus-child position
			/// delta, put through NHC.SC with the placer's HE, has a positive T; any other placer
			/// value gives false. A child whose IE is null throws NullReferenceException.
			/// </summary>
			public  override bool M(System.Object obj)
			{
				KSE child = (KSE) obj;
				KSE parent = child.IE.O;
				
				FZE graph = (FZE) child.H;
				
				FQE childLayout = graph.IC(child);
				FQE parentLayout = graph.IC(parent);
				
				RY delta = new RY(parentLayout.R - childLayout.R, parentLayout.K - childLayout.K);
				
				System.Object placerObject = this.placers.Q(parent);
				if (placerObject is NHC)
				{
					NHC placer = (NHC) placerObject;
					delta = NHC.SC(placer.HE, delta);
					
					return delta.T > 0.0d;
				}
				return false;
			}
		}
		
		
		public override System.Collections.IComparer UE()
		{
			return new TYC.ChildOrderComparer(this);
		}
		
		private sealed class ChildOrderComparer:IComparer
		{
			private readonly TYC placer;
			
			public ChildOrderComparer(TYC placer)
			{
				this.placer = placer;
			}
			
			public  int Compare(System.Object o1, System.Object o2)
			{
				KSE v1 = ((ABE) o1).G;
				KSE v2 = ((ABE) o2).G;
				
				FZE graph = (FZE) v1.H;
				
				// Delta from v1 to v2 in YC and OC, put through NHC.SC with the placer's Q. A
				// positive R (e.g. 12) sorts o1 first, a negative R sorts o2 first, and zero ties;
				// NaN returns 1.
				RY delta = new RY(graph.YC(v2) - graph.YC(v1), graph.OC(v2) - graph.OC(v1));
				
				delta = NHC.SC(this.placer.Q, delta);
				
				if (delta.R == 0.0d)
				{
					return 0;
				}
				if (delta.R > 0.0d)
				{
					return - 1;
				}
				return 1;
			}
		}
	}
}
