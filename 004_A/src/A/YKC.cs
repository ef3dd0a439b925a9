/*
 * Stateless geometry helpers that place points, nodes and edges relative to a node's box, which is
 * read from graph.JC(node) with R and K as its corner and F and V added to reach the far edges.
 * Results use side codes 1, 2, 4 and 8, with 15 for a point that is inside or whose side is
 * undetermined. Some overloads pick a dominant side by counting votes over edges. The port-based
 * counting overload also calls the candidate helpers and the spread test defined here. Other
 * overloads build a JY rectangle beside a node, filter nodes by side, flip a side, or classify a
 * segment.
 */
using System;
namespace A
{
	/// <summary>
	/// Contains utility methods for handling of obstacles.
	/// </summary>
	internal class YKC
	{
		//Location of a point inside a node
		private const sbyte Inside = 15;//0x0F
		
		
		//check outsideness of a point to a node
		public static sbyte S(FZE graph, KSE node, RY point)
		{
			// Example: with R=10 and F=20, nodeRight is 30, so a point whose S is 35 gets 4.
			FQE fQE = graph.JC(node);
			double xPos = fQE.R;
			double yPos = fQE.K;
			double nodeRight = xPos + fQE.F;
			double nodeBottom = yPos + fQE.V;
			// The S tests run first, so a point outside a corner in both coordinates is reported
			// only by its S side. All comparisons are strict, so a point on an edge counts as
			// inside (15).
			if (point.S < xPos)
			{
				return 8;
			}
			else if (point.S > nodeRight)
			{
				return 4;
			}
			else if (point.P < yPos)
			{
				return 1;
			}
			else if (point.P > nodeBottom)
			{
				return 2;
			}
			else
			{
				return 15;
			}
		}
		
		//check outsideness of one node to another node
		public static sbyte S(FZE graph, KSE source, RY point, KSE target)
		{
			// The target is classified against the point, but the source's answer decides which
			// coordinate is tested first.
			FQE fQE = graph.JC(target);
			double xPosT = fQE.R;
			double yPosT = fQE.K;
			double nodeRightT = xPosT + fQE.F;
			double nodeBottomT = yPosT + fQE.V;
			
			sbyte isOutsideS = YKC.S(graph, source, point);
			// For source answers 1 or 2, the target is first tested on S: 8 if it lies wholly
			// below point.S, 4 if wholly above, then on P. An inside answer (15) returns 15 at
			// once, and 4 or 8 skip straight to the P-first tests below.
			switch (isOutsideS)
			{
				case 1: 
				case 2: 
					if (xPosT < point.S && nodeRightT < point.S)
					{
						return 8;
					}
					else if (xPosT > point.S && nodeRightT > point.S)
					{
						return 4;
					}
					else if (nodeBottomT < point.P)
					{
						return 1;
					}
					else if (yPosT > point.P)
					{
						return 2;
					}
					break;
				
				case 4: 
				case 8: 
					break;
				
				default: 
					return 15;
				
			}
			
			// On this path P leads: 1 if the target lies wholly below point.P, 2 if wholly above,
			// then S. A target that covers the point in both coordinates gives 15.
			if (yPosT < point.P && nodeBottomT < point.P)
			{
				return 1;
			}
			else if (yPosT > point.P && nodeBottomT > point.P)
			{
				return 2;
			}
			else if (nodeRightT < point.S)
			{
				return 8;
			}
			else if (xPosT > point.S)
			{
				return 4;
			}
			return 15;
		}
		
		//compute the area between a node and the bounds of the obstacles on the given side
		public static JY S(FZE graph, KSE node, VSE obstacles, sbyte side)
		{
			// The O and G fields of the returned box serve as its corner and W and BE as its
			// extents. The rectangle spans both boxes along one axis and the gap between them
			// along the other.
			JY yPos = EJE.PE(graph, obstacles.OS());
			JY.DY rect = new JY.DY();
			double xPos;
			double yPos2;
			double width;
			double height;
			switch (side)
			{
				// Example: with XC=50 and SN=20 for the node, and O=40 and W=10 for the box, xPos
				// is 40 and width is max(70, 50) - 40 = 30.
				case 1: 
					xPos = System.Math.Min(graph.XC(node), yPos.O);
					yPos2 = yPos.G + yPos.BE;
					width = System.Math.Max(graph.XC(node) + graph.SN(node), yPos.O + yPos.W) - xPos;
					height = graph.BN(node) - yPos2;
					rect.V(xPos, yPos2, width, height);
					break;
				
				case 8: 
					xPos = yPos.O + yPos.W;
					yPos2 = System.Math.Min(yPos.G, graph.BN(node));
					width = graph.XC(node) - (yPos.O + yPos.W);
					height = System.Math.Max(graph.BN(node) + graph.CN(node), yPos.G + yPos.BE) - yPos2;
					rect.V(xPos, yPos2, width, height);
					break;
				
				case 4: 
					xPos = graph.XC(node) + graph.SN(node);
					yPos2 = System.Math.Min(yPos.G, graph.BN(node));
					width = yPos.O - xPos;
					height = System.Math.Max(graph.BN(node) + graph.CN(node), yPos.G + yPos.BE) - yPos2;
					rect.V(xPos, yPos2, width, height);
					break;
				
				case 2: 
					xPos = System.Math.Min(graph.XC(node), yPos.O);
					yPos2 = graph.BN(node) + graph.CN(node);
					width = System.Math.Max(graph.XC(node) + graph.SN(node), yPos.O + yPos.W) - xPos;
					height = yPos.G - yPos2;
					rect.V(xPos, yPos2, width, height);
					break;
				
				// Any other side code leaves rect exactly as it was constructed, with no V call.
				default: 
					break;
				
			}
			
			return rect;
		}
		
		//collect the nodes that lie beyond the given side of a node, at least the given distance away
		public static VSE S(FZE graph, KSE node, VSE nodes, sbyte side, double distance)
		{
			// A node is kept only if it lies wholly past the given side by at least distance. For
			// example, with side 4, nodeRight=30 and distance 5, a node whose R is 35 or more is
			// kept.
			FQE fQE = graph.JC(node);
			double xPos = fQE.R;
			double yPos = fQE.K;
			double nodeRight = xPos + fQE.F;
			double nodeBottom = yPos + fQE.V;
			VSE result = new VSE();
			REE cursor = nodes.OS();
			while (cursor.O)
			{
				KSE targetNode = cursor.RE;
				FQE fQE1 = graph.JC(targetNode);
				// Side codes other than 1, 2, 4 and 8 match no case, so the result stays empty.
				switch (side)
				{
					
					case 1: 
						if (yPos - distance >= fQE1.K + fQE1.V)
						{
							result.M(targetNode);
						}
						break;
					
					case 2: 
						if (nodeBottom + distance <= fQE1.K)
						{
							result.M(targetNode);
						}
						break;
					
					case 4: 
						if (nodeRight + distance <= fQE1.R)
						{
							result.M(targetNode);
						}
						break;
					
					case 8: 
						if (xPos - distance >= fQE1.R + fQE1.F)
						{
							result.M(targetNode);
						}
						break;
					}
				cursor.G();
			}
			return result;
		}
		
		public static sbyte S(FZE graph, KSE node, UBE edges, bool atSource)
		{
			FQE fQE = graph.JC(node);
			double xPos = fQE.R;
			double yPos = fQE.K;
			double nodeRight = xPos + fQE.F;
			double nodeBottom = yPos + fQE.V;
			// Slots 0 to 3 count neighbours lying wholly before yPos, after nodeBottom, before
			// xPos and after nodeRight. A diagonal neighbour scores in two slots.
			double[] num = new double[]{0, 0, 0, 0};
			YBE edgeCursor = edges.DS();
			while (edgeCursor.O)
			{
				// With atSource the O end of each edge is read, otherwise its G end.
				KSE targetNode = atSource ? edgeCursor.PE.O : edgeCursor.PE.G;
				FQE fQE1 = graph.JC(targetNode);
				if (fQE1.K + fQE1.V < yPos)
				{
					num[0]++;
				}
				if (fQE1.K > nodeBottom)
				{
					num[1]++;
				}
				if (fQE1.R + fQE1.F < xPos)
				{
					num[2]++;
				}
				if (fQE1.R > nodeRight)
				{
					num[3]++;
				}
				edgeCursor.G();
			}
			
			//find the side with the most hits
			double max = num[0];
			// Ties keep the earlier winner in the order 1, 2, 8, 4. With no edges, every count is
			// 0 and the result is 1.
			sbyte hitSide = 1;
			if (num[1] > max)
			{
				max = num[1];
				hitSide = 2;
			}
			if (num[2] > max)
			{
				max = num[2];
				hitSide = 8;
			}
			if (num[3] > max)
			{
				max = num[3];
				hitSide = 4;
			}
			return hitSide;
		}
		
		//find the preferred port candidate at one end of an edge
		private static EHE S(ABE edge, bool atSource, zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			object key;
			if (atSource)
			{
				key = EHE.V;
			}
			else
			{
				key = EHE.I;
			}
			// A missing provider, or one with no entry for this edge, yields null.
			OBE provider = graph.RE(key);
			if (provider == null || provider.Q(edge) == null)
			{
				return null;
			}
			DES candidates = PAC.S(provider.Q(edge));
			if (candidates.G)
			{
				return null;
			}
			// The first candidate whose H is false is returned; otherwise the first candidate seen
			// is returned.
			EHE result = null;
			HG iterator = candidates.HE();
			while (iterator.I)
			{
				EHE candidate = (EHE) iterator.Z();
				if (result == null)
				{
					result = candidate;
				}
				if (!candidate.H)
				{
					return candidate;
				}
			}
			return result;
		}
		
		//check whether a port candidate allows all four directions
		private static bool S(EHE candidate)
		{
			// A candidate that allows all four directions expresses no preference, so the caller
			// skips it.
			return candidate.D(MME.P) && candidate.D(MME.L) && candidate.D(MME.S) && candidate.D(MME.T);
		}
		
		//find the side of a node the edges mostly lie on, regarding port candidates
		public static sbyte S(FZE graph, KSE node, UBE edges)
		{
			FQE fQE = graph.JC(node);
			double xPos = fQE.R;
			double yPos = fQE.K;
			double nodeRight = xPos + fQE.F;
			double nodeBottom = yPos + fQE.V;
			double[] num = new double[]{0, 0, 0, 0};
			// Only one target-end candidate is read, taken from the edge that JS returns. Its
			// votes go S to slot 0, T to 1, L to 2 and P to 3. Source candidates below swap each
			// pair: T to 0, S to 1, P to 2 and L to 3.
			EHE targetCandidate = YKC.S(edges.JS(), false, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
			if (targetCandidate != null && !YKC.S(targetCandidate))
			{
				if (targetCandidate.D(MME.S))
				{
					num[0]++;
				}
				if (targetCandidate.D(MME.T))
				{
					num[1]++;
				}
				if (targetCandidate.D(MME.L))
				{
					num[2]++;
				}
				if (targetCandidate.D(MME.P))
				{
					num[3]++;
				}
			}
			
			YBE edgeCursor = edges.DS();
			while (edgeCursor.O)
			{
				ABE edge = edgeCursor.PE;
				EHE sourceCandidate = YKC.S(edge, true, (zaldaNia.jalsaTro.Algorithms.Graph) graph);
				if (sourceCandidate != null && !YKC.S(sourceCandidate))
				{
					if (sourceCandidate.D(MME.T))
					{
						num[0]++;
					}
					if (sourceCandidate.D(MME.S))
					{
						num[1]++;
					}
					if (sourceCandidate.D(MME.P))
					{
						num[2]++;
					}
					if (sourceCandidate.D(MME.L))
					{
						num[3]++;
					}
				}
				// Each edge's O node also votes by its position, as in the edge-counting overload.
				FQE fQE1 = graph.JC(edge.O);
				if (fQE1.K + fQE1.V < yPos)
				{
					num[0]++;
				}
				if (fQE1.K > nodeBottom)
				{
					num[1]++;
				}
				if (fQE1.R + fQE1.F < xPos)
				{
					num[2]++;
				}
				if (fQE1.R > nodeRight)
				{
					num[3]++;
				}
				edgeCursor.G();
			}
			
			// The half point goes to slots 2 and 3 when the sources spread more in OC than in YC,
			// and to slots 0 and 1 otherwise. Since all other votes are whole, this only breaks
			// ties.
			if (YKC.S(graph, edges))
			{
				num[2] += 0.5;
				num[3] += 0.5;
			}
			else
			{
				num[0] += 0.5;
				num[1] += 0.5;
			}
			
			double max = num[0];
			sbyte hitSide = 1;
			if (num[1] > max)
			{
				max = num[1];
				hitSide = 2;
			}
			if (num[2] > max)
			{
				max = num[2];
				hitSide = 8;
			}
			if (num[3] > max)
			{
				max = num[3];
				hitSide = 4;
			}
			return hitSide;
		}
		
		
		internal static bool S(FZE graph, UBE edges)
		{
			// The test sums each coordinate's squared deviation of the O nodes from their mean.
			// Example: O nodes with OC 0 and 10 and equal YC give yDif=50 and xDif=0, so the
			// result is true. With no edges both totals stay 0, so the result is false.
			double averageSrcX = 0;
			double averageSrcY = 0;
			
			YBE enumSrc = edges.DS();
			while (enumSrc.O)
			{
				ABE curEdge = enumSrc.PE;
				averageSrcX += graph.YC(curEdge.O);
				averageSrcY += graph.OC(curEdge.O);
				enumSrc.G();
			}
			averageSrcX /= edges.Count;
			averageSrcY /= edges.Count;
			
			double xDif = 0, yDif = 0;
			enumSrc = edges.DS();
			while (enumSrc.O)
			{
				ABE curEdge = enumSrc.PE;
				double curX = graph.YC(curEdge.O) - averageSrcX;
				double curY = graph.OC(curEdge.O) - averageSrcY;
				
				xDif += curX * curX;
				yDif += curY * curY;
				enumSrc.G();
			}
			return yDif > xDif;
		}
		
		public static sbyte S(sbyte side)
		{
			// Each side maps to its opposite, 1 with 2 and 4 with 8. Any other code gives 15.
			switch (side)
			{
				
				case 1: 
					return 2;
				
				case 4: 
					return 8;
				
				case 2: 
					return 1;
				
				case 8: 
					return 4;
				
				default: 
					return 15;
				
			}
		}

		public static bool P(RY first, RY second)
		{
			// This is exact double equality on S, with no tolerance. The next method does the same
			// on P.
			return first.S == second.S;
		}

		public static bool S(RY first, RY second)
		{
			return first.P == second.P;
		}
		
		public static sbyte S(FZE graph, KSE node, MBE segment)
		{
			// Only the first two points are read. If their S values differ, p0.S is compared with
			// the node's YC; otherwise p0.P is compared with its OC.
			RY p0 = (RY) segment.PE(0);
			RY p1 = (RY) segment.PE(1);
			if (p0.S != p1.S)
			{
				if (p0.S < graph.YC(node))
				{
					return 8;
				}
				else
				{
					return 4;
				}
			}
			else if (p0.P < graph.OC(node))
			{
				return 1;
			}
			else
			{
				return 2;
			}
		}
	}
}
