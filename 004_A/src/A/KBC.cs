/*
 * Collects graph nodes in depth-first finishing order, using an explicit stack and a three-state
 * node map. It walks only the edges the filter accepts, or every edge when the filter is null. A
 * traversal starts only from nodes that have no accepted incoming edge.
 */
#region Using directives

using zaldaNia.jalsaTro.Algorithms;

#endregion

using System;

namespace A
{
	internal class KBC
	{

		static readonly Object Unvisited = null;
		static readonly Object InProgress = new Object();
		static readonly Object Finished = new Object();

		public static VSE S(Graph graph, XBE edgeFilter)
		{
			VSE E = new VSE();

			VSE source = new VSE();
			IEE visitedMap = graph.XS();

			REE cit = graph.IS();
			while (cit.O) 
			{
				KSE pstartNode = cit.RE;

				int incoming = 0;
				if (edgeFilter == null)
				{
					incoming = pstartNode.FE;
				}
				else
				{
					for (YBE inEdges = pstartNode.DE(); inEdges.O; inEdges.G())
					{
						if (edgeFilter.M(inEdges.PE))
							incoming++;
					}
				}

				// Nodes with an accepted incoming edge are never used as starting points; they are
				// reached only by following edges from a start node.
				if (incoming == 0) 
				{
					source.EE(pstartNode);

					while (!source.G) 
					{
						KSE node = (KSE)source.BE();

						// A node popped while in progress has already had every successor pushed
						// above it processed, so it is finished and appended. A node popped when
						// already finished is a stale duplicate and matches neither branch.
						if (visitedMap.Q(node) == InProgress)
						{ // all successors done, leave node
							visitedMap.H(node, Finished);
							E.V(node);
						}
						else if (visitedMap.Q(node) == Unvisited)
						{
							visitedMap.H(node, InProgress);
							source.EE(node); // reenter node

							YBE collectedMapEntries;
							for ( collectedMapEntries = node.JE(); collectedMapEntries.O; collectedMapEntries.G()) 
							{
								ABE edgeCur = collectedMapEntries.PE;
								if (edgeFilter == null || edgeFilter.M(edgeCur))
								{
									KSE succ = edgeCur.G;

									if (visitedMap.Q(succ) == Unvisited)
									{
										source.EE(succ);
									}
								}
							}
						}

					}

				}

				cit.G();
			}

			graph.EC(visitedMap);

			return E;
		}
	}


}
