namespace A
{
	///<summary>
	///This comparator provides comparison of edges and points in different modes.
	///</summary>
	class WPS : System.Collections.IComparer
	{
		/// <remarks> comparison of edges by target index, last edge cut and source index</remarks>
		public const sbyte acv = 0;
		
		/// <remarks> comparison of edges by source index, first edge cut, target index and last edge cut</remarks>
		public const sbyte acw = 1;
		
		/// <remarks> mapped index comparison mode</remarks>
		public const sbyte L = 2;
		
		/// <remarks> comparison of edges by their first edge cut</remarks>
		public const sbyte T = 3;
		
		/// <remarks> comparison of edges by their last edge cut</remarks>
		public const sbyte R = 4;

		///<summary>
		///Map for retrieving mapped indexing </summary>
		protected IEE K;

		/// <summary>
		/// defines which comparison mode this is
		/// </summary>
		protected sbyte F;

		/// <summary>
		/// Initialize constructor
		/// </summary>
		public WPS(IEE S, sbyte P)
		{
			K = S;
			F = P;
		}

		///<summary>
		///Compares the two given objects according to the comparison mode.</summary>
		public virtual int Compare(object o1, object o2)
		{
			switch (F)
			{                
				case acv:
				{
					ABE e1 = (ABE) o1;
					ABE e2 = (ABE) o2;
					FZE test = (FZE) e1.H;
					// Ties fall through in order: target index, last-cut key, source index, then
					// first-cut key.
					int result = TLE.I(K.D(e1.G), K.D(e2.G));
					if (result != 0)
					{
						return result;
					}
					double x1 = WPS.S(RHE.NE(test, e1), test.JN(e1));
					double x2 = WPS.S(RHE.NE(test, e2), test.JN(e2));
					result = TLE.I(x1, x2);
					if (result != 0)
					{
						return result;
					}
					result = TLE.I(K.D(e1.O), K.D(e2.O));
					if (result != 0)
					{
						return result;
					}
					double y1 = WPS.P(RHE.CE(test, e1), test.DN(e1));
					double y2 = WPS.P(RHE.CE(test, e2), test.DN(e2));
					return TLE.I(y1, y2);
				}

				case acw:
				{
					ABE e1 = (ABE) o1;
					ABE e2 = (ABE) o2;
					FZE test = (FZE) e1.H;
					int result = TLE.I(K.D(e1.O), K.D(e2.O));
					if (result != 0)
					{
						return result;
					}
					double y1 = WPS.P(RHE.CE(test, e1), test.DN(e1));
					double y2 = WPS.P(RHE.CE(test, e2), test.DN(e2));
					result = TLE.I(y1, y2);
					if (result != 0)
					{
						return result;
					}
					result = TLE.I(K.D(e1.G), K.D(e2.G));
					if (result != 0)
					{
						return result;
					}
					double x1 = WPS.S(RHE.NE(test, e1), test.JN(e1));
					double x2 = WPS.S(RHE.NE(test, e2), test.JN(e2));
					return TLE.I(x1, x2);
				}

				case L:
					return TLE.I(K.D(o1), K.D(o2));
                    
				case T:
				{
					ABE rsOut1 = (ABE) o1;
					ABE rsOut2 = (ABE) o2;
					FZE rZ = (FZE) rsOut1.H;
					// Edges without a first cut get key 0 and so sort among the side whose key is
					// near 0.
					double rsY1 = WPS.P(RHE.CE(rZ, rsOut1), rZ.DN(rsOut1));
					double rsY2 = WPS.P(RHE.CE(rZ, rsOut2), rZ.DN(rsOut2));
					return TLE.I(rsY1, rsY2);
				}
                    
				case R:
				{
					ABE x = (ABE) o1;
					ABE y = (ABE) o2;
					FZE z = (FZE) x.H;
					double rsX1 = WPS.S(RHE.NE(z, x), z.JN(x));
					double rsX2 = WPS.S(RHE.NE(z, y), z.JN(y));
					return TLE.I(rsX1, rsX2);
				}
				
				default:
					// Only the five mode constants are valid; any other value fails at the first
					// comparison.
					throw new System.InvalidOperationException("Unknown mode " + F);               

			}
		}
        
		/// <summary>
		/// Computes a sort key from the type of the given edge cut and the given point.
		/// Used for the first edge cut.
		/// </summary>
		public static double P(RHE cut, RY point)
		{
			if (cut == null)
			{
				return 0;
			}

			double x = point.S;
			double y = point.P;

			if (cut.O)
			{
				// Each cut side gets its own band of keys, with the coordinate divided by 10000 as
				// a tie-breaker inside it; y 500 gives 0.05 here.
				return 0.1 - y/10000;
			}
			if (cut.G)
			{
				return -0.1 + y/10000;
			}
			if (cut.H)
			{
				return -0.3 - x/10000;
			}
			return x/10000;
		}

		/// <summary>
		/// Computes a sort key from the type of the given edge cut and the given point.
		/// Used for the last edge cut.
		/// </summary>
		public static double S(RHE cut, RY point)
		{
			if (cut == null)
			{
				return 0;
			}

			double x = point.S;
			double y = point.P;

			if (cut.O)
			{
				// The y terms have the opposite sign to P, so here the direction of ordering along
				// that side is reversed.
				return 0.1 + y/10000;
			}
			if (cut.G)
			{
				return -0.1 - y/10000;
			}
			if (cut.U)
			{
				return -0.3 - x/10000;
			}
			return x/10000;
		}

		public  override bool Equals(object o)
		{
			if(o is WPS)
			{
				// Comparers are equal when they share the same map instance and the same mode.
				if(this == o)
				{
					return true;
				}
				if(K == ((WPS) o).K)
				{
					return (F == ((WPS) o).F);
				}

			}
			
			return false;
		}
		public override int GetHashCode()
		{
			int result = K == null ? 0 : K.GetHashCode();
			result = 31 * result + F;
			return result;
		}
	}
}
