/*
 * Stacks the rows of a layered graph vertically and gives a subclass per-node values and enlarged
 * node borders for placing nodes within rows. AI centers each node vertically on its row's tallest
 * node, then starts the next row after that height plus a gap of at least GR. LI sets the call
 * order: it stores the graph in JE, fills TS through EZ, runs the abstract LI overload, then
 * clears TS with CZ. So SZ works only during that overload. Border and size queries add margins
 * from data providers keyed by HPE.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

/**
* Abstract base class for calculating the positions for the horizontal and
* vertical alignment of a layered graph.
* <p>
* The height of a layer is the maximum height of its nodes. The gap between two
* successive layers is at least GR and may be enlarged by the values provided
* for the edges of a layer.
* </p>
*/
namespace A
{
	public abstract class XCE : WCE
	{
		public virtual double KI
		{
		    get
		    {
		        return CS;
		    }
		    set
		    {
		        CS = value;
		    }
		}
	
		public virtual double FI
		{
		    get
		    {
		        return NS;
		    }
		    set
		    {
		        NS = value;
		    }
		}
		protected double NS;
	
		public virtual double RI
		{
		    get
		    {
		        return ES;
		    }
		    set
		    {
		        ES = value;
		    }
		}
	
		public virtual double GR
		{
		    set
		    {
		        SS = value;   
		    }
		    get
		    {
		        return SS;
		    }
		}
	
		public virtual IEE TI
		{
		    set
		    {
		        PS = value;
		    }
		}
		protected IEE PS;
	
		public virtual object VI
		{
		    set
		    {
		        LS = value;
		    }
		}
		protected object LS;
	
		protected FZE JE;
	
		protected IEE TS;
	
		public virtual void AI(FZE S, VSE[] P)
		{
			REE[] a = new REE[P.Length];
			for (int i = 0; i < P.Length; i++)
			{
				a[i] = P[i].OS();
			}
			AI(S, a);
		}

		/// <summary>
		/// Each row's top is the previous row's top plus the previous row's height plus its gap;
		/// all of them start at 0.
		/// </summary>
		public virtual void AI(FZE S, REE[] P)
		{
			double[] heights = new double[P.Length];
			double layerTop = 0.0d;
			for (int i = 0; i < P.Length; i++)
			{
				double maxHeight = 0;
				REE cursor = P[i];
				cursor.BE();
				while (cursor.O)
				{
					maxHeight = System.Math.Max(maxHeight, S.CN(cursor.RE));
					cursor.G();
				}
				heights[i] = maxHeight;
				cursor.BE();
				while (cursor.O)
				{
					// Centers the node in its row: with a row height of 30 and a node height of
					// 10, the node's top goes 10 below the row top.
					double offset = (heights[i] - S.CN(cursor.RE)) / 2.0d;
					S.RN(cursor.RE, new RY(S.XC(cursor.RE), layerTop + offset));
					cursor.G();
				}
				// The gap is never below GR and grows to the largest value the provider reports
				// for any edge from JE() of the row's nodes.
				double spacing = GR;
				if (LS != null)
				{
					OBE spacingProvider = S.RE(LS);
					if (spacingProvider != null)
					{
						cursor.BE();
						while (cursor.O)
						{
							KSE node = cursor.RE;
							YBE edges = node.JE();
							while (edges.O)
							{
								spacing = System.Math.Max(spacing, spacingProvider.D(edges.PE));
								edges.G();
							}
							cursor.G();
						}
					}
				}
				layerTop += heights[i] + spacing;
				cursor.BE();
			}
		}

		/// <summary>
		/// JE must stay set while the other queries run, because they read the graph from it.
		/// </summary>
		public virtual void LI(FZE S, VSE[] P, OBE L)
		{
			JE = S;
			EZ(P);
			LI(P, L);
			CZ();
		}

		protected abstract void LI(VSE[] S, OBE P);

		public virtual double II(KSE S)
		{
			return JE.XC(S) - HI(S);
		}

		public virtual double ZI(KSE S)
		{
			return JE.XC(S) + JE.SN(S) + UI(S);
		}

		public virtual double QI(KSE S)
		{
			return JE.BN(S) - YI(S);
		}

		public virtual double MI(KSE S)
		{
			return JE.BN(S) + JE.CN(S) + OI(S);
		}

		public virtual double DI(KSE S)
		{
			return JE.SN(S) + HI(S) + UI(S);
		}

		public virtual double JI(KSE S)
		{
			return JE.CN(S) + YI(S) + OI(S);
		}

		/// <summary>
		/// PS must be set through TI before this or the other three margin queries run. A node for
		/// which PS returns non-null gets no margin.
		/// </summary>
		public virtual double HI(KSE S)
		{
			if (PS.Q(S) != null)
			{
				return 0.0d;
			}
			OBE B = JE.RE(HPE.S);
			if (B == null)
			{
				return 0.0d;
			}
			return B.D(S);
		}

		public virtual double UI(KSE S)
		{
			if (PS.Q(S) != null)
			{
				return 0.0d;
			}

			OBE B = JE.RE(HPE.P);

			if (B == null)
			{
				return 0.0d;
			}

			return B.D(S);
		}

		public virtual double YI(KSE S)
		{
			if (PS.Q(S) != null)
			{
				return 0.0d;
			}

			OBE B = JE.RE(HPE.L);

			if (B == null)
			{
				return 0.0d;
			}

			return B.D(S);
		}

		public virtual double OI(KSE S)
		{
			if (PS.Q(S) != null)
			{
				return 0.0d;
			}

			OBE B = JE.RE(HPE.T);

			if (B == null)
			{
				return 0.0d;
			}

			return B.D(S);
		}

		/// <summary>
		/// Distance from the node's center to its enlarged left border. The three methods below
		/// work the same way for the right, top and bottom borders.
		/// </summary>
		public virtual double GI(KSE S)
		{
			return JE.SN(S) / 2.0d + HI(S);
		}

		public virtual double WI(KSE S)
		{
			return JE.SN(S) / 2.0d + UI(S);
		}

		public virtual double XI(KSE S)
		{
			return JE.CN(S) / 2.0d + YI(S);
		}

		public virtual double BZ(KSE S)
		{
			return JE.CN(S) / 2.0d + OI(S);
		}

		protected virtual void EZ(VSE[] S)
		{
			OBE rightProvider = JE.RE(HPE.P);
			OBE leftProvider = JE.RE(HPE.S);
			OBE positionProvider = JE.RE(HPE.R);
			// TS holds one value per node, sized by JE.XE.
			TS = TJC.S(new double[JE.XE]);
			if (positionProvider == null)
			{
				GFS sequencer = new GFS();
				sequencer.S(KI);
				sequencer.P(RI);
				sequencer.S(JE, S, (OBE)PS, TS);
			}
			else
			{
				REE nodes = JE.IS();
				while (nodes.O)
				{
					KSE node = nodes.RE;
					TS.O(node, positionProvider.D(node));
					nodes.G();
				}
			}
			// Within each row, every node except the last gets its own right margin and its right
			// neighbour's left margin added. For example, 5 plus 2 plus 3 gives 10. Empty rows are
			// skipped.
			for (int i = 0; i < S.Length; i++)
			{
				REE rowCursor = S[i].OS();
				if (!rowCursor.O)
				{
					continue;
				}
				KSE previous = rowCursor.RE;
				rowCursor.G();
				while (rowCursor.O)
				{
					KSE current = rowCursor.RE;
					double position = TS.D(previous);
					if (rightProvider != null)
					{
						position += rightProvider.D(previous);
					}
					if (leftProvider != null)
					{
						position += leftProvider.D(current);
					}
					TS.O(previous, position);
					previous = current;
					rowCursor.G();
				}
			}

		}

		protected virtual double SZ(KSE S)
		{
			return TS.D(S);
		}

		protected virtual void CZ()
		{
			TS = null;
		}

		/// <summary>
		/// Defaults: RI is 20, GR is 60 and KI is 5. FI starts at 0.
		/// </summary>
		protected double ES = 20;
		protected double SS = 60;
		protected double CS = 5;
	}
}
