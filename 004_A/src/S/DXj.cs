/*
 * Orders nodes by iterative depth-first search, following only edges that pass b, or every edge
 * when b is null. Searches start only at nodes with no counted in-edges. Each node is passed to
 * result.e when its search finishes.
 */
using System;

using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace S
{
	internal sealed class DXj
	{
		/// <summary>
		/// Unvisited is null, so nodes missing from the new map read as unvisited.
		/// </summary>
		private static readonly System.Object Unvisited = null;

		private static readonly System.Object Active = new System.Object();

		private static readonly System.Object Finished = new System.Object();

		public static eK o(Graph a, eL b)
		{
			eK stack = new eK();
			eK result = new eK();
			eX states = a.pN();
			eR nodes = a.pL();

			while (nodes.L)
			{
				eP node = nodes.A;
				int inDegree = 0;
				if (b == null)
				{
					inDegree = node.D;
				}
				else
				{
					eD inEdges = node.v();
					while (inEdges.L)
					{
						if (b.q(inEdges.h))
						{
							inDegree++;
						}
						((Df) inEdges).h();
					}
				}

				if (inDegree == 0)
				{
					stack.n((object) node);
					while (!((DX) stack).E)
					{
						eP current = (eP) stack.J();
						// A node popped while Active has had its children handled, because it was
						// pushed back beneath them.
						if (states.u(current) == Active)
						{
							states.h(current, Finished);
							result.e((object) current);
							continue;
						}
						if (states.u(current) != Unvisited)
						{
							continue;
						}
						states.h(current, Active);
						stack.n((object) current);
						eD outEdges = current.I();
						while (outEdges.L)
						{
							Dz edge = outEdges.h;
							if (b == null || b.q(edge))
							{
								eP target = edge.J;
								if (states.u(target) == Unvisited)
								{
									stack.n((object) target);
								}
							}
							((Df) outEdges).h();
						}
					}
				}
				nodes.h();
			}

			a.DX(states);
			return result;
		}
	}
}
