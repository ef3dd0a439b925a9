namespace A
{
	public class ZHC : TTE
	{
		private sbyte mode = 0;
		private double gapRatio = 0.5;
		private bool reversed = false;
		
		public ZHC() : this((NUC) 0, 0.5)
		{
		}
		
		public ZHC(NUC S) : this(S, 0.5)
		{
		}
		
		public ZHC(NUC S, double P)
		{
			mode = (sbyte) S;
			gapRatio = P;
			reversed = false;
		}
		
		public virtual void Q(FZE S, KSE P)
		{
			if (P.IE != null)
			{
				M(S, P, P.IE);
			}
			int i = 0;
			// i is the edge's position along the AE/SE chain, which modes 2 to 5 use for spacing.
			for (ABE edge = P.AE; edge != null; ++i, edge = edge.SE)
			{
				D(S, P, edge, i);
			}
		}
		
		protected virtual void M(FZE S, KSE P, ABE L)
		{
			NQE edgeLayout = S.ZC(L);
			switch (mode)
			{
				case 1:
					{
						// Checks run in order: no constraint gives RY.L, D leaves Z unchanged, and
						// W gives RY.L. Then H, O and U pick an offset of half V or F, with the
						// remaining case at minus half F.
						RHE constraint = O(S, L);
						if (constraint == null)
						{
							edgeLayout.Z = RY.L;
							return ;
						}
						if (constraint.D)
						{
							return ;
						}
						if (constraint.W)
						{
							edgeLayout.Z = RY.L;
							return ;
						}
						FQE nodeLayout = S.IC(P);
						if (constraint.H)
						{
							edgeLayout.Z = new RY(0d, - nodeLayout.V * 0.5);
						}
						else if (constraint.O)
						{
							edgeLayout.Z = new RY(nodeLayout.F * 0.5, 0d);
						}
						else if (constraint.U)
						{
							edgeLayout.Z = new RY(0d, nodeLayout.V * 0.5);
						}
						else
						{
							edgeLayout.Z = new RY(- nodeLayout.F * 0.5, 0d);
						}
						break;
					}
				
				case 0: 
					edgeLayout.Z = RY.L;
					break;
				 
				default: 
					edgeLayout.Z = RY.L;
					break;
				
			}
		}
		
		protected virtual void D(FZE S, KSE P, ABE L, int T)
		{
			NQE edgeLayout = S.ZC(L);
			FQE nodeLayout = S.IC(P);
			double width = nodeLayout.F;
			double height = nodeLayout.V;
			int count = P.VE;
			// -1 mirrors the spread offsets through the node's centre.
			int direction = reversed == true?- 1:1;
			switch (mode)
			{
				case 0: 
					edgeLayout.I = RY.L;
					break;
				
				case 1: 
					{
						RHE constraint = U(S, L, T);
						if (constraint != null && constraint.D)
						{
							return ;
						}
						if (constraint == null || constraint.W)
						{
							edgeLayout.I = RY.L;
						}
						else if (constraint.H)
						{
							edgeLayout.I = new RY(0d, - nodeLayout.V * 0.5);
						}
						else if (constraint.O)
						{
							edgeLayout.I = new RY(nodeLayout.F * 0.5, 0d);
						}
						else if (constraint.U)
						{
							edgeLayout.I = new RY(0d, nodeLayout.V * 0.5);
						}
						else
						{
							edgeLayout.I = new RY(- nodeLayout.F * 0.5, 0d);
						}
						break;
					}
				
				case 2: 
					{
						// Example: width 100, three edges and ratio 0.5 give border 16.67 and gap
						// 33.33. Indices 0, 1 and 2 then get x offsets -33.33, 0 and 33.33 at y =
						// -height / 2.
						double border = J(width, count);
						double gap = H(width, count, border);
						edgeLayout.I = new RY(direction * (border + T * gap - width / 2.0), - height / 2.0);
						break;
					}
				
				case 3: 
					{
						double border = J(width, count);
						double gap = H(width, count, border);
						edgeLayout.I = new RY(direction * (border + T * gap - width / 2.0), height / 2.0);
						break;
					}
				
				case 4: 
					{
						double border = J(height, count);
						double gap = H(height, count, border);
						edgeLayout.I = new RY(width / 2.0, direction * (border + T * gap - height / 2.0));
						break;
					}
				
				case 5: 
					{
						double border = J(height, count);
						double gap = H(height, count, border);
						edgeLayout.I = new RY(- width / 2.0, direction * (border + T * gap - height / 2.0));
						break;
					}
				
				default: 
					break;
				
			}
		}
		
		/// <summary>
		/// Distance from the end of the side to the first edge. For two or more edges it equals
		/// gapRatio times the step from H, because S / (P - 1 + 2 * gapRatio) is that step; a
		/// single edge sits at the middle.
		/// </summary>
		protected virtual double J(double S, int P)
		{
			if (P <= 1)
				return S * 0.5;
			else
				return gapRatio * (S / (P - 1 + (2 * gapRatio)));
		}
		
		/// <summary>
		/// Equal step between neighbouring edges once both borders are removed; zero for one edge.
		/// </summary>
		protected virtual double H(double S, int P, double L)
		{
			if (P <= 1)
				return 0;
			else
				return (S - (2 * L)) / (P - 1);
		}
		
		/// <summary>
		/// Overridable sources of the constraint; they return RHE.CE and RHE.NE for the edge.
		/// </summary>
		protected virtual RHE U(FZE S, ABE P, int L)
		{
			return RHE.CE(S, P);
		}
		
		protected virtual RHE O(FZE S, ABE P)
		{
			return RHE.NE(S, P);
		}
		
		public virtual NUC G
		{
			get
			{
				return (NUC) mode;
			}
			
			set
			{
				mode = (sbyte) value;
			}
			
		}
		
		public virtual double W
		{
			get
			{
				return gapRatio;
			}
			
			set
			{
				gapRatio = value;
			}
			
		}
		
		public virtual bool BE
		{
			get
			{
				return reversed;
			}
			
			set
			{
				reversed = value;
			}
			
		}
	}
}
