using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// A class providing special path functionality.
	/// </summary>	
	sealed class YPS
	{
		private YPS()
		{
		}
		public static DES S(Graph graph, ABE edge, bool alternative)
		{
			// The flag selects which of the two graph providers the points are read from; a
			// missing provider yields null rather than an error.
			object key = alternative ? EHE.V : EHE.I;
			OBE provider = graph.RE(key);
			return provider == null ? null : PAC.S(provider.Q(edge));
		}
		public static DES P(Graph graph, ABE edge, bool alternative)
		{
			object key = alternative ? EHE.V : EHE.I;
			OBE provider = graph.RE(key);
			// The read points are wrapped in a new IES before being returned.
			DES points = provider == null ? null : PAC.S(provider.Q(edge));
			return points == null ? null : new IES(points);
		}

		/// <summary>
		/// Redistributes the direction flags of the first source and target points of the given edge
		/// so that both ends do not share the same directions.
		/// </summary>
		public static void P(FZE graph, ABE edge, DES sourcePoints, DES targetPoints)
		{
			// Edges that fail this check are left untouched, including the lists passed in.
			if(!edge.BE)
			{
				return;
			}
			//nothing inside yet?
			if(sourcePoints == null)
			{
				sourcePoints = new IES(1);
			}
			EHE source;
			// An empty list gets a default point of type MME.I so both ends can still be compared.
			if(sourcePoints.G)
			{
				source = EHE.NE(MME.I);
			}
			else
			{
				source = (EHE) sourcePoints.HE().Z();
			}
			if(targetPoints == null)
			{
				targetPoints = new IES(1);
			}
			EHE target;
			if(targetPoints.G)
			{
				target = EHE.NE(MME.I);
			}
			else
			{
				target = (EHE) targetPoints.HE().Z();
			}

			// Only ends sharing at least one direction are adjusted; the other end keeps its flags
			// in full.
			if (Matches(source, target))
			{
				//this arrays are on counter clockwise order
				bool[] dirSrc = ToFlags((int) source.J);
				bool[] dirTgt = ToFlags((int) target.J);
				// The end with fewer flags keeps its directions and the other end gives up the
				// shared ones, so the smaller set survives intact.
				if (CountFlags(dirSrc) <= CountFlags(dirTgt))
				{
					for (int i = 0; i < dirSrc.Length; i++)
					{
						if (dirSrc[i] && dirTgt[i])
						{
							dirTgt[i] = false;
						}
					}
					// If the target lost every flag it would have no direction, so the first
					// source direction is rotated one step on and handed to the target.
					if (CountFlags(dirTgt) == 0)
					{
						for (int i = 0; i < dirSrc.Length; i++)
						{
							if (dirSrc[i])
							{
								//move the flow to the next direction on the target side
								int next = (i + 1) % dirSrc.Length;
								dirTgt[next] = true;
								dirSrc[next] = false;
								break;
							}
						}
					}
				}
				else
				{
					for (int i = 0; i < dirTgt.Length; i++)
					{
						if (dirSrc[i] && dirTgt[i])
						{
							dirSrc[i] = false;
						}
					}
					if (CountFlags(dirSrc) == 0)
					{
						for (int i = 0; i < dirTgt.Length; i++)
						{
							if (dirTgt[i])
							{
								//move the flow to the previous direction on the source side
								int index = (dirTgt.Length + i - 1) % dirTgt.Length;
								dirSrc[index] = true;
								dirTgt[index] = false;
								break;
							}
						}
					}
				}
				source = WithType(source, ToIndex(dirSrc));
				// The target point is rebuilt from the target point, so its position and other
				// data are kept.
				target = WithType(target, ToIndex(dirTgt));
			}

			// Both lists are cleared and end up holding exactly one point each.
			sourcePoints.Clear();
			sourcePoints.M(source); 
			targetPoints.Clear();
			targetPoints.M(target);
		}

		///<summary>
		/// Computes an index for a bool array describing the flags.
		/// </summary>
		/// <returns> index describing the flags
		/// </returns>
		private static int ToIndex(bool[] flags)
		{
			// Bits map to array slots in the order 1 to 0, 2 to 2, 4 to 1, 8 to 3, the inverse of
			// ToFlags, so index 5 gives slots 0 and 1.
			int r = 0;
			if (flags[0])
			{
				r |= 1;
			}
			if (flags[2])
			{
				r |= 2;
			}
			if (flags[1])
			{
				r |= 4;
			}
			if (flags[3])
			{
				r |= 8;
			}
			return r;
		}

		///<summary>
		/// Computes a flag Array based on an index
		/// </summary>
		/// <returns> flag array for the given index
		/// </returns>
		private static bool[] ToFlags(int index)
		{
			bool[] result = new bool[4];
			if ((index & 1) != 0)
			{
				result[0] = true;
			}
			if ((index & 2) != 0)
			{
				result[2] = true;
			}
			if ((index & 4) != 0)
			{
				result[1] = true;
			}
			if ((index & 8) != 0)
			{
				result[3] = true;
			}
			return result;
		}

		///<summary>
		/// Counts the flags that are set.
		/// </summary>
		/// <returns> number of set flags
		/// </returns>
		private static int CountFlags(bool[] flags)
		{
			int num = 0;

			for (int i = 0; i < flags.Length; i++)
			{
				num += System.Convert.ToInt32(flags[i]);
			}
		                
			return num;
		}

		///<summary>
		/// Determines whether the given points share at least one direction flag.
		/// </summary>
		private static bool Matches(EHE first, EHE second)
		{
			if (first.D(MME.S) && second.D(MME.S))
			{
				return true;
			}
			if (first.D(MME.T) && second.D(MME.T))
			{
				return true;
			}
			if (first.D(MME.P) && second.D(MME.P))
			{
				return true;
			}
			return first.D(MME.L) && second.D(MME.L);
		}

		/// <summary>
		/// Clone a given point of an edge and replace its type parameter with given value from MME.
		/// </summary>
		private static EHE WithType(EHE point, int type)
		{
			if (point.H)
			{
				return EHE.NE(point.U, point.O, (MME) type, point.BE);
			}
			return EHE.NE((MME) type, point.BE);
		}

		///<summary>
		/// Appends a point for the edge cut at one end of the given edge to the given list.
		/// </summary>
		public static DES P(FZE graph, ABE edge, DES points, bool useFirst)
		{
			RHE wokingEdge = useFirst ? RHE.CE(graph, edge) : RHE.NE(graph, edge);
			if (wokingEdge != null)
			{
				EHE ptCurrent = EHE.NE(wokingEdge);
				// When this holds the cut point takes the edge's first or last path point while
				// keeping the cut's direction type.
				if (wokingEdge.D)
				{
					RY current;
					if (useFirst)
					{
						current = graph.ZC(edge).I;
					}
					else
					{
						current = graph.ZC(edge).Z; 
					}
					ptCurrent = EHE.NE(current.S,current.P,ptCurrent.J);
				}

				// A new list is made only when a cut exists, so null is returned when there is no
				// cut and no list was passed in.
				if (points == null)
				{
					points = new IES(1);
				}
				points.M(ptCurrent);
			}

			return points;

		}
	}
}
