/*
 * Leaves each child shape where it is and adds it to the parent shape, fixing each child's
 * connector on the way. It then orients the parent's connectors from the KUC value and the node's
 * constraint. HHC, returned by LE, assigns this placer to every node below the given root, so the
 * whole subtree is handled the same way.
 */
namespace A
{
	public class UHC:NHC
	{
		public UHC():base(NHC.SHC.S)
		{
		}
		
		protected override KUC NE(KSE S)
		{
			// Always KUC.S.
			return KUC.S;
		}
		
		protected override FYC PE(KSE S, KUC P)
		{
			FYC shape = ZE(S);
			if (S.VE != 0)
			{
				YBE edges = S.JE();
				while (edges.O)
				{
					ABE edge = edges.PE;
					KSE child = edge.G;
					FYC childShape = QE(child);
					// No offset is applied; each child shape joins the parent shape at its current
					// position.
					shape.BE(childShape);
					HFC.DFC connector = AE(edge, childShape);
					connector.T(0);
					childShape.W();
					connector.P();
					edges.G();
				}
			}
			ConfigureConnectors(S, (sbyte) P, shape);
			return shape;
			
		}
		
		private void ConfigureConnectors(KSE S, sbyte P, FYC L)
		{
			// Returns before IE(S, L) or L.W() when S.IE is null, so neither runs.
			if (S.IE == null)
			{
				return ;
			}
			RHE constraint = ME(S);
			HFC.JFC connectors = IE(S, L);
			// Each outer case from 0 to 3 ends with an index 1 call to T, F, P or R. Before that,
			// constraint.J values add calls marked true. Any other outer value does nothing.
			switch (P)
			{
				
				case 0: 
					switch ((sbyte) constraint.J)
					{
						
						case 4: 
							connectors.R(0, true);
							break;
						
						case 2: 
							connectors.P(0, true);
							connectors.T(0, true);
							break;
						
						case 8: 
							connectors.T(0, true);
							break;
						
						default: 
							break;
						
					}
					connectors.T(1);
					break;
				
				case 1: 
					switch ((sbyte) constraint.J)
					{
						
						case 1: 
							connectors.L(1, true);
							break;
						
						case 2: 
							connectors.P(0, true);
							break;
						
						case 8: 
							connectors.T(0, true);
							connectors.L(1, true);
							break;
						
						default: 
							break;
						
					}
					connectors.F(1);
					break;
				
				case 2: 
					switch ((sbyte) constraint.J)
					{
						
						case 4: 
							connectors.R(0, true);
							break;
						
						case 1: 
							connectors.L(0, true);
							connectors.T(1, true);
							break;
						
						case 8: 
							connectors.T(1, true);
							break;
						
						default: 
							break;
						
					}
					connectors.P(1);
					break;
				
				case 3: 
					switch ((sbyte) constraint.J)
					{
						
						case 4: 
							connectors.R(0, true);
							connectors.L(1, true);
							break;
						
						case 1: 
							connectors.L(0, true);
							break;
						
						case 2: 
							connectors.P(0, true);
							break;
						
						default: 
							break;
						
					}
					connectors.R(1);
					break;
				
				default: 
					break;
				
			}
			L.W();
		}
		
		public override FHC LE(DUC S, FZE P, KSE L)
		{
			return new HHC(this, L);
		}
		
		private sealed class HHC:FHC
		{
			/// <summary>
			/// Depth-first: each child gets owner through P.H before its own children do, so
			/// recursion depth follows subtree depth. The root itself is not assigned.
			/// </summary>
			internal void AssignPlacer(KSE S, WBE P)
			{
				ABE edge = S.AE;
				
				while(edge != null)
				{
					P.H(edge.G, owner);
					AssignPlacer(edge.G, P);
					
					edge = edge.SE;
				}
			}
			readonly KSE root;
			readonly UHC owner;
			public HHC(UHC S, KSE P)
			{
				owner = S;
				root = P;
			}
			
			public void Z(WBE S, WBE P, WBE L)
			{
				AssignPlacer(root, S);
			}
			/// <summary>
			/// Nothing to undo, since Z only assigns placers.
			/// </summary>
			public void Q()
			{
			}
		}
	}
}
