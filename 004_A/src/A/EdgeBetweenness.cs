/*
 * Computes shortest-path edge betweenness contributions from each given source node and adds them
 * into res, using breadth-first layers when edges are unweighted and a priority queue keyed by
 * tentative distance when weights are given. For each source, a forward pass records path counts
 * and predecessor edges per node and pushes nodes onto a stack in the order they are settled. A
 * backward pass then pops the stack and spreads each node's dependency onto its predecessor edges.
 * All working maps are created per call and handed back to the graph at the end.
 */
namespace A
{
	
	internal class EdgeBetweenness{
		private EdgeBetweenness(){
		}

		/// <summary>
		/// Gathers every edge on each node's FT/QT chain into one list; the short Calculate
		/// overload uses this as its edge set.
		/// </summary>
		private static GET GetOutEdges(HD nodes){
			GET result = new GET();
			HP nc = nodes.RT();
			while(nc.W){
				VE node = (VE)nc.O();
				TD edge = node.FT;
				while(edge != null){
					result.F(edge);
					edge = edge.QT;
				}
			}
			return result;
		}

		public static void Calculate(zaldaNia.jalsaTro.Algorithms.Graph graph,HD nodes,MD res){
			// Walks edges in their stored direction only (directed is false) and resets
			// dependencies only on each node's out-edges.
			Calculate(graph,nodes,(HD)GetOutEdges(nodes),res,false);
		}

		/**
		 * Adds the edge betweenness of all shortest paths starting at the given nodes to res.
		 */
		public static void Calculate(zaldaNia.jalsaTro.Algorithms.Graph graph,HD nodes,HD edges,MD res,bool directed){
			// A graph whose QQ is zero adds nothing to res.
			if(graph.QQ == 0){return;}
			int nodeCount = graph.VT;
			ZE pathCount = EKZ.S(new double[nodeCount]);
			ZE distance = EKZ.S(new int[nodeCount]);
			ZE predecessors = EKZ.S((object[])new GET[nodeCount]);
			// Holds only the current source's contribution per edge; res keeps the running total
			// across sources.
			MD edgeDependency = EKZ.T(new double[graph.QQ]);
			ZE dependency = EKZ.S(new double[nodeCount]);
			ZR monitor = ZR.TT(graph);
			HP sources = nodes.RT();
			while(sources.W){
				monitor.L();
				VE source = (VE)sources.O();
				GET stack = new GET();
				// Only edges in the given edge set are zeroed before each source, so res receives
				// nothing stale for them.
				HP ec = edges.RT();
				while(ec.W){
					edgeDependency.L(ec.O(),0d);
				}
				// Only nodes in the given collection are reset, and a distance of -1 marks a node
				// as not yet discovered.
				HP nc = nodes.RT();
				while(nc.W){
					VE node = (VE)nc.O();
					predecessors.R(node,new GET());
					dependency.L(node,0d);
					if(node == source){
						pathCount.L(node,1d);
						distance.J(node,0);
					}else{
						pathCount.L(node,0d);
						distance.J(node,-1);
					}
				}
				NLT queue = new NLT(nodeCount);
				queue.S((object)source);
				while(!queue.T()){
					VE v = (VE)queue.G();
					stack.F(v);
					for(TD edge = v.FT; edge != null; edge = edge.QT){
						VE w = edge.J;
						// A node gets its distance once, when first discovered, so it is queued
						// only once per source.
						if(distance.P(w) < 0){
							queue.S((object)w);
							distance.J(w,distance.P(v)+1);
						}
						// An edge counts as a predecessor only if it leads one layer deeper;
						// pathCount(w) sums the counts of all such v, so w reached from two nodes
						// that each have count 1 ends with count 2.
						if(distance.P(w) == distance.P(v)+1){
							if(pathCount.M(w)+pathCount.M(v) > double.MaxValue)
								throw new System.ArithmeticException("Number of Paths between "+source+" and "+w+" overflows double");
							pathCount.L(w,pathCount.M(w)+pathCount.M(v));
							GET wp = (GET)predecessors.K(w);
							wp.F(edge);
							predecessors.R(w,wp);
						}
					}
					if(!directed){
						// Undirected mode also follows the CT/ZT chain, where the neighbour is
						// edge.L, so edges work both ways.
						for(TD edge = v.CT; edge != null; edge = edge.ZT){
							VE w = edge.L;
							if(distance.P(w) < 0){
								queue.S((object)w);
								distance.J(w,distance.P(v)+1);
							}
							if(distance.P(w) == distance.P(v)+1){
								if(pathCount.M(w)+pathCount.M(v) > double.MaxValue)
									throw new System.ArithmeticException("Number of Paths between "+source+" and "+w+" overflows double");
								pathCount.L(w,pathCount.M(w)+pathCount.M(v));
								GET wp = (GET)predecessors.K(w);
								wp.F(edge);
								predecessors.R(w,wp);
							}
						}
					}
				}
				// Popping from the end yields nodes in non-increasing distance, so each w's
				// dependency is complete before it is spread. Example: pathCount(v)=1,
				// pathCount(w)=2, dependency(w)=0 gives the edge 1*(0+1)/2 = 0.5, which is also
				// added to v's dependency.
				while(!stack.J){
					VE w = (VE)stack.ZQ(stack.Count-1);
					GET preds = (GET)predecessors.K(w);
					for(int idx=preds.Count-1;idx >= 0;idx--){
						TD edge = (TD)preds.GQ(idx);
						VE v = edge.V(w);
						dependency.L(v,dependency.M(v)+pathCount.M(v)*(dependency.M(w)+1d)/pathCount.M(w));
						edgeDependency.L(edge,pathCount.M(v)*(dependency.M(w)+1d)/pathCount.M(w));
						res.L(edge,res.M(edge)+edgeDependency.M(edge));
					}
				}
			}
			// Returns the temporary maps to the graph once every source is done.
			graph.TZ(pathCount);
			graph.TZ(predecessors);
			graph.TZ(distance);
			graph.QZ(edgeDependency);
			graph.TZ(dependency);
		}

		/**
		 * Adds the edge betweenness of all shortest paths starting at the given nodes to res,
		 * using the given edge weights as lengths.
		 */
		protected internal static void Calculate(zaldaNia.jalsaTro.Algorithms.Graph graph,HD nodes,HD edges,MD res,bool directed,FD weights){
			if(graph.QQ == 0){return;}
			int nodeCount = graph.SQ;
			// Distances closer than 0.01 count as equal, so such paths share a node as extra
			// predecessors instead of replacing each other.
			double epsilon = 0.01;
			ZE pathCount = EKZ.S(new double[nodeCount]);
			ZE distance = EKZ.S(new double[nodeCount]);
			ZE predecessors = EKZ.S((object[])new GET[nodeCount]);
			ZE tentative = EKZ.S(new double[nodeCount]);
			ZE settled = EKZ.S(new bool[nodeCount]);
			ZE dependency = EKZ.S(new double[nodeCount]);
			MD edgeDependency = EKZ.T(new double[graph.QQ]);
			GOZ queue = new GOZ(graph);
			ZR monitor = ZR.TT(graph);
			HP sources = nodes.RT();
			while(sources.W){
				monitor.L();
				VE source = (VE)sources.O();
				GET stack = new GET();
				HP ec = edges.RT();
				while(ec.W){
					edgeDependency.L(ec.O(),0d);
				}
				HP nc = nodes.RT();
				while(nc.W){
					VE node = (VE)nc.O();
					predecessors.R(node,new GET());
					dependency.L(node,0d);
					// The source starts settled at distance 0 and never enters the queue; all
					// other nodes start at double.MaxValue.
					if(node == source){
						pathCount.L(node,1d);
						distance.L(node,0d);
						settled.D(node,true);
					}else{
						pathCount.L(node,0d);
						settled.D(node,false);
						distance.L(node,double.MaxValue);
						tentative.L(node,double.MaxValue);
					}
				}
				queue.O();
				// Seeds the queue with the source's direct neighbours, using the edge weight as
				// their tentative distance.
				for(TD edge = source.FT; edge != null; edge = edge.QT){
					VE target = edge.J;
					if(weights.M(edge) == double.PositiveInfinity)
						throw new System.ArithmeticException("Edge weight between "+source+" and "+target+" overflows double");
					double oldSeed = tentative.M(target);
					// A weight within epsilon of the current tentative value adds a parallel
					// predecessor; for example, two edges of weights 3.0 and 3.005 to one target
					// both become predecessors.
					if(System.Math.Abs(weights.M(edge)-oldSeed) < epsilon){
						GET samePreds = (GET)predecessors.K(target);
						samePreds.F(edge);
						predecessors.R(target,samePreds);
						continue;
					}
					// A larger weight is skipped; a smaller one becomes the new tentative distance
					// and replaces the predecessor list.
					if(weights.M(edge) > oldSeed) continue;
					tentative.L(target,weights.M(edge));
					if(queue.G(target)){
						queue.P(target,tentative.M(target));
					}else{
						queue.I(target,tentative.M(target));
					}
					GET targetPreds = (GET)predecessors.K(target);
					targetPreds.Clear();
					targetPreds.F(edge);
					predecessors.R(target,targetPreds);
				}
				if(!directed){
					for(TD edge = source.CT; edge != null; edge = edge.ZT){
						VE other = edge.L;
						double oldOther = tentative.M(other);
						if(System.Math.Abs(weights.M(edge)-oldOther) < epsilon){
							GET sameOther = (GET)predecessors.K(other);
							sameOther.F(edge);
							predecessors.R(other,sameOther);
							continue;
						}
						if(weights.M(edge) > oldOther) continue;
						tentative.L(other,weights.M(edge));
						if(queue.G(other)){
							queue.P(other,tentative.M(other));
						}else{
							queue.I(other,tentative.M(other));
						}
						GET otherPreds = (GET)predecessors.K(other);
						otherPreds.Clear();
						otherPreds.F(edge);
						predecessors.R(other,otherPreds);
					}
				}
				// The source is pushed first, so the backward pass handles it last.
				stack.F(source);
				while(!queue.Z){
					VE v = queue.U();
					stack.F(v);
					// Popping a node fixes its distance and marks it settled.
					distance.L(v,tentative.M(v));
					settled.D(v,true);
					GET preds = (GET)predecessors.K(v);
					// Path counts are summed at settle time from the node's predecessor edges,
					// whose other ends were settled earlier.
					for(int idx=preds.Count-1;idx >= 0;idx--){
						pathCount.L(v,pathCount.M(v)+pathCount.M(((TD)preds.GQ(idx)).V(v)));
					}
					if(pathCount.M(v) == double.PositiveInfinity)
						throw new System.ArithmeticException("Number of Paths between "+source+" and "+v+" overflows double");
					for(TD edge = v.FT; edge != null; edge = edge.QT){
						VE w = edge.J;
						// Settled nodes already have final distances and predecessors, so they are
						// not relaxed again.
						if(settled.F(w)) continue;
						double newDist = distance.M(v)+weights.M(edge);
						double oldDist = tentative.M(w);
						if(newDist == double.PositiveInfinity)
							throw new System.ArithmeticException("Distance between "+source+" and "+v+" overflows double");
						if(System.Math.Abs(newDist-oldDist) < epsilon){
							GET wp = (GET)predecessors.K(w);
							wp.F(edge);
							predecessors.R(w,wp);
						}else if(newDist < oldDist){
							tentative.L(w,newDist);
							if(queue.G(w)){
								queue.P(w,tentative.M(w));
							}else{
								queue.I(w,tentative.M(w));
							}
							GET wp = (GET)predecessors.K(w);
							wp.Clear();
							wp.F(edge);
							predecessors.R(w,wp);
						}
					}
					if(!directed){
						for(TD edge = v.CT; edge != null; edge = edge.ZT){
							VE w = edge.L;
							if(settled.F(w)) continue;
							double newDist = distance.M(v)+weights.M(edge);
							double oldDist = tentative.M(w);
							if(newDist == double.PositiveInfinity)
								throw new System.ArithmeticException("Distance between "+source+" and "+v+" overflows double");
							if(System.Math.Abs(newDist-oldDist) < epsilon){
								GET wp = (GET)predecessors.K(w);
								wp.F(edge);
								predecessors.R(w,wp);
							}else if(newDist < oldDist){
								tentative.L(w,newDist);
								if(queue.G(w)){
									queue.P(w,tentative.M(w));
								}else{
									queue.I(w,tentative.M(w));
								}
								GET wp = (GET)predecessors.K(w);
								wp.Clear();
								wp.F(edge);
								predecessors.R(w,wp);
							}
						}
					}
				}
				// Same dependency accumulation as in the unweighted case, with path counts coming
				// from weighted shortest paths.
				while(!stack.J){
					VE w = (VE)stack.ZQ(stack.Count-1);
					GET wPreds = (GET)predecessors.K(w);
					for(int idx=wPreds.Count-1;idx >= 0;idx--){
						TD edge = (TD)wPreds.GQ(idx);
						VE v = edge.V(w);
						dependency.L(v,dependency.M(v)+pathCount.M(v)*(dependency.M(w)+1d)/pathCount.M(w));
						edgeDependency.L(edge,pathCount.M(v)*(dependency.M(w)+1d)/pathCount.M(w));
						res.L(edge,res.M(edge)+edgeDependency.M(edge));
					}
				}
			}
			graph.TZ(pathCount);
			graph.TZ(predecessors);
			graph.TZ(tentative);
			graph.TZ(distance);
			graph.TZ(settled);
			graph.QZ(edgeDependency);
			graph.TZ(dependency);
		}
	}
}
