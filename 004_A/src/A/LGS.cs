/*
 * Rewrites, face by face, the per-edge values that V reads and P writes on a KGS. A face is
 * processed if it has a degree-6 source node, or more than four edges with a degree-4 one. It is
 * walked once from a chosen start edge and cut into chains of unfixed edges whose values lie
 * within 1 of 2 and whose D partners keep one face. The private S then redistributes each chain's
 * summed offset. Afterwards, degree-4 nodes whose first and last edges share a face get the value
 * 2 on both.
 */
namespace A
{
	using System;
	
	internal class LGS
	{
		public LGS()
		{
		}
		
		public virtual void S(KGS representation, OBE fixedEdges)
		{
			bdo = representation;
			this.P = representation.Q();
			QSC faceCursor = representation.J();
			while (faceCursor.O)
			{
				ABE startEdge = null;
				ZSC face = faceCursor.FE();
				YBE edgeCursor = face.S();
				int degreeFourCount = 0;
				int degreeSixCount = 0;
				int edgeCount = 0;
				int maxDegree = 0;
				while (edgeCursor.O)
				{
					ABE edge = edgeCursor.PE;
					// Degrees come from each edge's source O. The first edge from a degree-6 node
					// becomes the start only if none is chosen yet, while any degree other than 4
					// or 6 that exceeds the current maximum replaces it.
					if (edge.O.KE == 4)
					{
						degreeFourCount++;
					}
					else if (edge.O.KE == 6)
					{
						degreeSixCount++;
						if (startEdge == null)
						{
							startEdge = edge;
							maxDegree = 6;
						}
					}
					else if (edge.O.KE > maxDegree)
					{
						startEdge = edge;
						maxDegree = edge.O.KE;
					}
					edgeCount++;
					edgeCursor.G();
				}
				
				if ((edgeCount > 4 && degreeFourCount > 0) || degreeSixCount > 0)
				{
					ABE[] chain = new ABE[edgeCount];
					int chainLength = 0;
					int bendSum = 0;
					YBE walker = face.S();
					if (startEdge != null)
					{
						while (walker.PE != startEdge)
						{
							walker.LE();
						}
					}
					walker.TE();
					ABE previousEdge = walker.PE;
					// adjacentFace starts as U of D of the edge under the walker after TE, and a
					// chain ends whenever that face changes.
					ZSC adjacentFace = representation.U(representation.D(previousEdge));
					walker.LE();
					
					for (int i = 0; i < edgeCount; i++)
					{
						ABE edge = walker.PE;
						int degree = edge.O.KE;
						ZSC edgeFace = representation.U(representation.D(edge));
						bool isFixed = fixedEdges != null && fixedEdges.M(edge);
						// Values 1, 2 and 3 give bends of -1, 0 and 1; any other value counts as
						// bent and ends the chain.
						int bend = representation.V(edge) - 2;
						bool isBent = bend < -1 || bend > 1;
						
						if (edgeFace != adjacentFace || isFixed || isBent)
						{
							if (chainLength > 0)
							{
								this.S(fixedEdges, chain, chainLength, bendSum, face, adjacentFace);
							}
							chainLength = 0;
							bendSum = 0;
							adjacentFace = edgeFace;
						}
						
						// After the first edge, only edges leaving degree-4 or degree-6 nodes
						// extend a chain, and their offsets add to bendSum. Example: values 2, 1,
						// 3 give bendSum (1-2)+(3-2) = 0.
						if (!isBent && (chainLength == 0 || degree == 4 || degree == 6) && !isFixed)
						{
							if (chainLength > 0)
							{
								bendSum += bend;
							}
							chain[chainLength++] = edge;
						}
						else
						{
							if (chainLength > 0)
							{
								this.S(fixedEdges, chain, chainLength, bendSum, face, adjacentFace);
							}
							chainLength = 0;
							bendSum = 0;
							adjacentFace = edgeFace;
						}
						
						walker.LE();
					}
					
					if (chainLength > 0)
					{
						this.S(fixedEdges, chain, chainLength, bendSum, face, adjacentFace);
					}
				}
				
				faceCursor.G();
			}
			
			REE nodeCursor = this.P.IS();
			while (nodeCursor.O)
			{
				KSE node = nodeCursor.RE;
				if (node.KE == 4)
				{
					ABE firstEdge = node.AE;
					ABE lastEdge = node.ZE;
					if (representation.U(firstEdge) == representation.U(lastEdge))
					{
						representation.P(firstEdge, 2);
						representation.P(lastEdge, 2);
					}
				}
				nodeCursor.G();
			}
		}
		
		/// <summary>
		/// Cancels balance one unit at a time while keeping every touched value within 1 to 3. It
		/// works first at the chain's first edge and the next edge around its source, then at the
		/// last target, then at each later chain edge against its neighbour. Single-edge chains are
		/// skipped, and any balance left over throws.
		/// </summary>
		private void S(OBE fixedEdges, ABE[] edges, int count, int balance, ZSC face, ZSC adjacentFace)
		{
			if (count <= 1)
			{
				return;
			}
			
			ABE first = edges[0];
			ABE next = first.NE != null ? first.NE : first.O.ZE;
			if (bdo.U(next) != adjacentFace && first.O.KE == 6)
			{
				next = next.NE != null ? next.NE : next.O.ZE;
			}
			if (bdo.U(next) == adjacentFace)
			{
				// Example: balance -1 with first at 2 and next at 2 leaves first at 1, next at 3
				// and balance at 0.
				while (balance < 0 && bdo.V(first) > 1 && bdo.V(next) < 3)
				{
					balance++;
					bdo.P(first, bdo.V(first) - 1);
					bdo.P(next, bdo.V(next) + 1);
				}
				while (balance > 0 && bdo.V(next) > 1 && bdo.V(first) < 3)
				{
					balance--;
					bdo.P(first, bdo.V(first) + 1);
					bdo.P(next, bdo.V(next) - 1);
				}
			}
			
			ABE last = edges[count - 1];
			KSE lastTarget = last.G;
			ABE reverse = bdo.D(last);
			ABE outer = lastTarget.AE;
			while (bdo.U(outer) != face)
			{
				outer = outer.SE;
			}
			if (outer != last && bdo.U(reverse) == adjacentFace)
			{
				while (balance < 0 && bdo.V(outer) > 1 && bdo.V(reverse) < 3)
				{
					balance++;
					bdo.P(outer, bdo.V(outer) - 1);
					bdo.P(reverse, bdo.V(reverse) + 1);
				}
				while (balance > 0 && bdo.V(reverse) > 1 && bdo.V(outer) < 3)
				{
					balance--;
					bdo.P(outer, bdo.V(outer) + 1);
					bdo.P(reverse, bdo.V(reverse) - 1);
				}
			}
			
			for (int index = 1; index < count; index++)
			{
				KSE node = edges[index].O;
				ABE edge = edges[index];
				ABE neighbor = edge.NE != null ? edge.NE : node.ZE;
				if (bdo.U(neighbor) != adjacentFace)
				{
					throw new System.InvalidOperationException("Wrong face!");
				}
				int angle = bdo.V(edge);
				int newAngle;
				// Each later node absorbs at most one unit. The value 1 uses up a negative unit, 3
				// uses up a positive one but only at degree-4 nodes, and 2 is used otherwise.
				if (balance < 0)
				{
					balance++;
					newAngle = 1;
				}
				else if (balance > 0 && node.KE == 4)
				{
					balance--;
					newAngle = 3;
				}
				else
				{
					newAngle = 2;
				}
				
				int delta = newAngle - angle;
				if (delta == 0)
				{
					continue;
				}
				
				int neighborAngle = bdo.V(neighbor);
				// The neighbour must stay within 1 to 3 after losing delta; only a degree-6 node
				// may try the following neighbour instead.
				if (neighborAngle - delta < 1 || neighborAngle - delta >= 4)
				{
					if (node.KE != 6)
					{
						throw new System.InvalidOperationException("Incompatible degree!");
					}
					neighbor = neighbor.NE != null ? neighbor.NE : node.ZE;
					if (bdo.U(neighbor) != adjacentFace)
					{
						throw new System.InvalidOperationException("Wrong face!");
					}
					neighborAngle = bdo.V(neighbor);
					if (neighborAngle - delta < 1 || neighborAngle - delta >= 4)
					{
						throw new System.InvalidOperationException("Could not assign new angle!");
					}
				}
				bdo.P(neighbor, neighborAngle - delta);
				bdo.P(edge, angle + delta);
			}
			
			if (balance != 0)
			{
				throw new System.InvalidOperationException("Could not compensate directions changes.");
			}
		}
		
		internal KGS bdo;
		
		internal zaldaNia.jalsaTro.Algorithms.Graph P;
	}
}
