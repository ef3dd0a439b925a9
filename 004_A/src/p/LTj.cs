/*
 * Assigns a weight to each edge among a node set. In mode 3 the weights come from a vQ seeded with
 * 1234L. In other modes they accumulate over shortest hop paths: each chosen source runs a
 * breadth-first sweep that counts paths into TxZ records, then a backward pass spreads
 * dependencies onto predecessor edges. Mode 1 samples the sources, mode 2 stops expanding past the
 * maximum path length, and a filter passed through S limits which nodes take part.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using ZaldaniaGraph=zaldaNia.jalsaTro.Algorithms.Graph;

namespace p
{
    internal sealed partial class LTj
    {
        /// <summary>
        /// The constructor sets this to 10 through wO(int), which rejects values of 1 or less.
        /// </summary>
        private int maxPathLength = 0;
        private ny nodeFilter = null;
        private int mode = 0;
        /// <summary>
        /// When true, an edge gets the raw share times the predecessor's path count instead of the
        /// share scaled by the ratio of path counts.
        /// </summary>
        private bool accumulateByPathCount = false;


        internal LTj ()
		{
			Y(0);
			wO(10);
			wO(false);
		}

        private void AssignRandomWeights(ZaldaniaGraph graph, nn nodes, nT weights)
        {
            vQ random = new vQ(1234L);
            ny contained = gU.V(new bool[graph.e]);
            // First marks every node of the set, so edges leading outside it are left untouched.
            ng nodeCursor = nodes.p();
            while(((LU)nodeCursor).u)
            {
                nD node = nodeCursor.u;
                contained.L(node, true);
                nodeCursor.s();
            }
            ng cursor = nodes.p();
            while(((LU)cursor).u)
            {
                // An edge reached from two nodes of the set is written on each visit, and the
                // later value stays.
                for(LZ edge = cursor.u.P; edge != null; edge = edge.n)
                {
                    if(contained.L(edge.b))
                    {
                        weights.Q(edge, random.p());
                    }
                }
                for(LZ edge = cursor.u.v; edge != null; edge = edge.K)
                {
                    if(contained.L(edge.w))
                    {
                        weights.Q(edge, random.p());
                    }
                }
                cursor.s();
            }
        }


        private void AccumulatePathWeights(ZaldaniaGraph graph, nn nodes, nT weights)
		{
			TxZ[] infos = new TxZ[graph.e];
			
			// Clears the weights of edges between admitted nodes before any sweep adds to them.
			i(nodes, weights, 0.0);
			
			for(ng sourceCursor = wO(nodes).p(); ((LU)sourceCursor).u; sourceCursor.s())
			{
				nD source = sourceCursor.u;
				if(!wO(source))
				{
					continue;
				}
				nn visited = new nn();
				for(ng nodeCursor = nodes.p(); ((LU)nodeCursor).u; nodeCursor.s())
				{
					nD node = nodeCursor.u;
					// Fresh records for each source. Nodes outside the set keep a null record and
					// are skipped as neighbours.
					infos[node.Q] = new TxZ(node);
				}
				nn queue = new nn();
				queue.Add(source);
				TxZ sourceInfo = infos[source.Q];
				sourceInfo.pathCount = 1.0;
				sourceInfo.distance = 0;
				while(!queue.P)
				{
					nD current = queue.V();
					visited.i(current);
					TxZ currentInfo = infos[current.Q];
					for(nL edgeCursor = current.z(); edgeCursor.u; edgeCursor.s())
					{
						LZ edge = edgeCursor.X;
						nD neighbor = edge.nL(current);
						if(!wO(neighbor) || infos[neighbor.Q] == null)
						{
							continue;
						}
						TxZ neighborInfo = infos[neighbor.Q];
						// Int32.MinValue marks an unreached node. In mode 2, a node past T() still
						// gets its distance and paths but is never queued, so it is not expanded
						// and never enters visited.
						if(neighborInfo.distance < 0)
						{
							neighborInfo.distance = currentInfo.distance + 1;
							if(Y() != 2 || neighborInfo.distance <= T())
							{
								queue.Add(neighborInfo.GetNode());
							}
						}
						if(neighborInfo.distance == currentInfo.distance + 1)
						{
							// A node one step further inherits the current node's paths and
							// records the edge as a predecessor.
							neighborInfo.pathCount += currentInfo.pathCount;
							neighborInfo.buy.Add(edge);
						}
					}
				}
				while(!visited.P)
				{
					nD current = visited.V();
					TxZ currentInfo = infos[current.Q];
					for(nL edgeCursor = currentInfo.buy.e(); edgeCursor.u; edgeCursor.s())
					{
						LZ edge = edgeCursor.X;
						TxZ predecessorInfo = infos[edge.nL(current).Q];
						if(J())
						{
							double share = (currentInfo.dependency) + (1.0);
							predecessorInfo.dependency += share;
							weights.Q(edge, weights.Q(edge) + share * (predecessorInfo.pathCount));
						}
						else
						{
							double share = 0.0;
							// The guard avoids dividing by zero for a node with no paths. For a
							// current node with 2 paths and dependency 0, and a predecessor with 1
							// path, the share is 1*1/2 = 0.5.
							if((currentInfo.pathCount) > 0.0)
							{
								share = ((currentInfo.dependency) + (1.0))*(predecessorInfo.pathCount) / (currentInfo.pathCount);
							}
							predecessorInfo.dependency += share;
							weights.Q(edge, weights.Q(edge) + share);
						}
					}
				}
			}
		}


		protected bool wO(nD node)
		{
			// A null filter admits every node; otherwise J must return a positive value.
			return nodeFilter == null || nodeFilter.J(node) > 0;
		}


		protected nn wO(nn nodes)
		{
			// Mode 1 returns a sample whose size comes from nodes.A, drawn with a vQ seeded with
			// 1234L. Every other mode returns nodes itself.
			if((Y()) == (1))
			{
				vQ random = new vQ(1234L);
				nn sample = new nn();
				nx candidates = new nx(nodes);
				int sampleSize = yU.E(nodes.A, (int)nS.EQ(Lrn.M(nodes.A, 402, 456) / Lrn.M(2.0, 89, 3) * 10.0), 926, 'ξ');
				for(int count = 0; count < sampleSize; count++)
				{
					int index = random.Br(candidates.get_Count());
					sample.Add(candidates.x(index));
					if(index != candidates.get_Count() - 1)
					{
						candidates.B(index, candidates.Remove(candidates.get_Count() - 1));
					}
					else
					{
						candidates.Remove(candidates.get_Count() - 1);
					}
				}
				return sample;
			}
			return nodes;
		}


		internal void i(ZaldaniaGraph graph, nT weights)
		{
			this.p(graph, new nn(graph.gp()), weights);
		}


		internal void p(ZaldaniaGraph graph, nn nodes, nT weights)
		{
			// Does nothing when graph.P is zero or nodes.P is true.
			if(graph.P == 0 || nodes.P)
			{
				return ;
			}
			switch(Y())
			{
				case 3: 
				{
					AssignRandomWeights(graph, nodes, weights);
					return ;
				}
				
				default: 
				{
					AccumulatePathWeights(graph, nodes, weights);
					return ;
				}
				
			}
		}


		internal void S(ZaldaniaGraph graph, nn nodes, ny filter, nT weights)
		{
			if(graph.t == 0 || nodes.P)
			{
				return ;
			}
			// The filter applies only for this call and is cleared afterwards.
			nodeFilter = filter;
			this.p(graph, nodes, weights);
			nodeFilter = null;
		}


		internal void Y(int value)
		{
			mode = value;
		}


		internal int Y()
		{
			return mode;
		}


		internal int T()
		{
			return maxPathLength;
		}


		/// <summary>
		/// Only values above 1 are accepted; 1 or less throws ArgumentException and keeps the old
		/// limit.
		/// </summary>
		internal void wO(int value)
		{
			if(value > 1)
			{
				maxPathLength = value;
				return ;
			}
			throw new System.ArgumentException("Maximum path length must be greater than 1.");
		}


		internal bool J()
		{
			return accumulateByPathCount;
		}


		internal void wO(bool value)
		{
			accumulateByPathCount = value;
		}


		protected void i(nn nodes, nT values, double value)
		{
			for(ng cursor = nodes.p(); ((LU)cursor).u; cursor.s())
			{
				nD node = cursor.u;
				if(!wO(node))
				{
					continue;
				}
				for(LZ edge = node.v; edge != null; edge = edge.K)
				{
					if(wO(edge.nL(node)))
					{
						values.Q(edge, value);
					}
				}
				for(LZ edge = node.P; edge != null; edge = edge.n)
				{
					if(wO(edge.nL(node)))
					{
						values.Q(edge, value);
					}
				}
			}
		}

		private sealed partial class TxZ
		{
			private readonly nD node;
			internal double dependency;
			internal double pathCount;
			internal int distance;

			internal TxZ(nD node)
			{
				this.node = node;
				dependency = 0.0;
				pathCount = 0.0;
				// MinValue marks the node as not yet reached in the sweep.
				distance = System.Int32.MinValue;
				buy = new nk();
			}


			internal nD GetNode()
			{
				return node;
			}
		}
    }
}
