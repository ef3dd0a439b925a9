/*
 * Builds a planar embedding of a Graph taken from an AGS, and reports whether one was found. Z()
 * wraps each node in a VCC and sets aside edges whose two ends match. BuildDfsStructure then
 * renumbers the nodes by an iterative depth-first search and links them with TCC objects. V() and
 * EmbedGraph walk the nodes from the highest number down and hand each TCC not yet Q() to M or
 * TryEmbed, which share the scratch lists bqh and bqi. I() stops at the first failure, while L()
 * keeps going and gathers what could not be placed into collected for D(). Both then run Finish
 * and choose a face on the AGS.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A{
	internal class JCC:DCC{
		
		/// <summary>
		/// Set by Test or EmbedGraph(AGS) and kept across later calls. When null, IsIgnored returns
		/// false and MapEdge returns null.
		/// </summary>
		internal AGS bqe;
		
		internal Graph bqf;
		/// <summary>
		/// Indexed by each node's U before BuildDfsStructure runs, and by DFS number after it
		/// replaces the array with the discovery order.
		/// </summary>
		internal VCC[] bqg;
		/// <summary>
		/// Scratch lists, one per side (0 and 1), that M and TryEmbed fill while walking a side and
		/// clear at the end of every round.
		/// </summary>
		protected KCC[] bqh=new KCC[2];
		/// <summary>
		/// Gathers the edge being placed together with the side lists chosen in each round, until
		/// they are handed to the ACC that was reached.
		/// </summary>
		protected KCC bqi=new KCC();
		/// <summary>
		/// Filled only by Collect during TryEmbed, read by D(), and cleared by K().
		/// </summary>
		private KCC collected=new KCC();
		internal PCC bqk;
		/// <summary>
		/// Uses a new YCC as the PCC that Z() loads with the graph.
		/// </summary>
		public JCC():this(new YCC()){
		}
		internal JCC(PCC factory){
			bqh[0]=new KCC();bqh[1]=new KCC();
			bqk=factory;
		}
		public override string ToString(){
			string text=string.Empty;
			if(bqg!=null){
				for(int i=0;i<bqg.Length;i++)
					text+=bqg[i].ToString()+"\n";
			}else
				text="nodes not initialized yet";
			return(text);
		}
		/// <summary>
		/// Clears both side lists, bqi and collected, so that nothing from an earlier run leaks
		/// into the next one.
		/// </summary>
		protected virtual void K(){
			for(int i=0;i<2;i++)
				bqh[i].T();
			collected.T();
			bqi.T();
		}
		/// <summary>
		/// Builds a VCC for every node with G() == -1, meaning not yet numbered, then pulls out the
		/// non-ignored edges whose ends match before the search runs.
		/// </summary>
		internal virtual bool Z(){
			bqg = new VCC[bqf.BS];
			for(REE nodes=bqf.IS();nodes.O;nodes.G()){
				int i = nodes.RE.U;
				bqg[i] = new VCC(nodes.RE,-1,null);
				for(YBE edges = nodes.RE.JE();edges.O;edges.G())
				{
					// Only edges whose G and O ends are equal are set aside; all others stay in
					// bqf for the search.
					if(edges.PE.G != edges.PE.O || IsIgnored(edges.PE))
						continue;
					bqg[i].S(edges.PE);
					bqf.YE(edges.PE);
				}
			}
			// The order matters: the PCC is loaded with bqf after the set-aside edges were passed
			// to YE, and they go back through OE only after the structure is built.
			bqk.S(bqf);
			BuildDfsStructure(bqk);
			RestoreSelfLoops();
			return(true);
		}
		/// <summary>
		/// Returns every set-aside edge of each VCC to bqf through OE; nodes whose I() is null
		/// contribute nothing.
		/// </summary>
		private void RestoreSelfLoops(){
			for(int i=0;i<bqg.Length;i++)
			{
				if(bqg[i].I()==null)continue;
				for(HG it = bqg[i].I().HE();it.I;)
				{
					bqf.OE((ABE)it.Z());
				}
			}
		}
		
		/// <summary>
		/// Looks the edge up through bqe.U and falls back to bqe.D when that gives null.
		/// </summary>
		private ABE MapEdge(ABE edge){
			if(bqe!=null){
				ABE mapped = bqe.U(edge);
				if(mapped==null){
					return(bqe.D(edge));
				}
				return(mapped);
			}
			return(null);
		}
		private bool IsIgnored(ABE edge){
			return((bqe!=null) &&(bqe.W(bqe.R(edge))));
		}
		/// <summary>
		/// Runs an iterative DFS from each root that graph.R() yields. It numbers nodes in
		/// discovery order, makes an ACC and a tree TCC for each non-root node, and queues the
		/// other edges as TCCs bucketed by the lower end's number. It then pushes K() values and
		/// groups the ACCs, and finally hands each TCC in a node's P() list on through
		/// item.L().BE().S(item).
		/// </summary>
		private bool BuildDfsStructure(PCC graph){
			IES nodeStack = new IES();
			IES edgeStack = new IES();
			VCC[] ordered = new VCC[bqg.Length];
			int count = 0;
			MBE[] backEdges = new MBE[bqg.Length];
			for(int i=0;i<backEdges.Length;i++)
				backEdges[i] = new MBE();
			for(HG roots = graph.R();roots.I;)
			{
				KSE root = (KSE)roots.Z();
				if(bqg[root.U].G() != -1)
					continue;
				// Nodes go on the stack in pairs, parent then node, with the matching edge on
				// edgeStack. A root is pushed with a null parent and a null edge.
				nodeStack.M(null);
				nodeStack.M(bqg[root.U]);
				edgeStack.M(null);
				while(!nodeStack.get_G()){
					// Reads back the top pair node first, then parent, mirroring the push order.
					VCC node = (VCC)nodeStack.CS(nodeStack.get_Count() - 1);
					VCC parent = (VCC)nodeStack.CS(nodeStack.get_Count() - 1);
					ABE edge = (ABE)edgeStack.CS(edgeStack.get_Count() - 1);
					// A node already numbered is not expanded again. An edge from a lower-numbered
					// parent either becomes a queued TCC or, when parent.G() equals node.R(), is
					// added to the node's existing S() link.
					if(node.G() != -1){
						if(parent != null && parent.G() < node.G()){
							if(parent.G() != node.R()){
								node.T(parent.G());
								TCC backEdge = new TCC((LCC)parent,(LCC)node,edge);
								backEdges[parent.G()].M(backEdge);
							}else{
								node.S().S(edge);
							}
						}
						continue;
					}
					// A root gets its number with a null TCC, which is why later loops test S()
					// for null.
					if(parent == null){
						node.S(count,(TCC)null);
					}else{
						ACC inner = new ACC(parent,node);
						TCC treeEdge = new TCC((LCC)inner,(LCC)node,edge);
						inner.R(treeEdge);
						node.R(treeEdge);
						node.S(count,treeEdge);
						treeEdge.Z();
					}
					ordered[count] = node;
					count++;
					// Pushes every usable neighbour at once, so a neighbour can be popped more
					// than once and is numbered only on the first pop.
					for(HG adjacent = graph.T(node.CE());adjacent.I;)
					{
						ABE candidate = (ABE)adjacent.Z();
						if(IsIgnored(candidate) || candidate.O == candidate.G)
							continue;
						VCC neighbour = bqg[candidate.W(node.CE()).U];
						if(neighbour == parent)
							continue;
						nodeStack.M(node);
						nodeStack.M(neighbour);
						edgeStack.M(candidate);
					}
				}
			}
			// From here on, bqg[i] holds the node whose DFS number is i.
			bqg = ordered;
			// Buckets are drained in ascending number. A TCC whose ends match those of source.L()
			// is merged into it through S(backEdge.I()) instead of being added through P.
			for(int i=0;i<backEdges.Length;i++)
			{
				while(!backEdges[i].G){
					TCC backEdge = (TCC)backEdges[i].BE();
					VCC source = backEdge.P().BE();
					VCC target = backEdge.L().BE();
					TCC first = source.L();
					if(first != null && first.L() == target)
						first.S(backEdge.I());
					else
						source.P(backEdge);
				}
			}
			// Walking from the highest number down means each node has already received K() values
			// from every node numbered above it before it passes its own through
			// node.S().L().BE().K.
			for(int i=bqg.Length-1;i>=0;i--)
			{
				VCC node = bqg[i];
				if(node.S() != null)
					node.S().L().BE().K(node.K());
			}
			// Buckets are keyed by K(), so every K() must lie between 0 and bqg.Length - 1.
			MBE[] buckets = new MBE[bqg.Length];
			for(int i=bqg.Length-1;i>=0;i--)
			{
				VCC node = bqg[i];
				int key = node.K();
				if(buckets[key] == null)
					buckets[key] = new MBE();
				if(node.S() != null)
					buckets[key].I((ACC)node.S().L());
			}
			for(int i=0;i<buckets.Length;i++)
			{
				if(buckets[i] == null)
					continue;
				for(HG it = buckets[i].HE();it.I;)
				{
					ACC inner = (ACC)it.Z();
					if(inner.L().K() == inner.L().G() || inner.L().K() == inner.G()){
						inner.S((QCC)null);
						inner.BE().S(inner);
					}else{
						inner.S(inner.BE().P(inner));
					}
				}
			}
			// Starts a stack walk from each node whose S() is null, pushing the L() end of each
			// ACC found in EE().L() and in F().
			for(int i=0;i<bqg.Length;i++)
			{
				if(bqg[i].S() == null)
					nodeStack.M(bqg[i]);
				while(!nodeStack.get_G()){
					VCC node = (VCC)nodeStack.CS(nodeStack.get_Count() - 1);
					for(HG it = node.P().HE();it.I;)
					{
						TCC item = (TCC)it.Z();
						item.L().BE().S(item);
					}
					for(HG it = node.EE().L();it.I;)
					{
						nodeStack.M(((ACC)it.Z()).L());
					}
					if(node.F() != null){
						for(HG it = node.F().HE();it.I;)
						{
							nodeStack.M(((ACC)it.Z()).L());
						}
					}
				}
			}
			return(true);
		}
		/// <summary>
		/// Returns to.J() when to.O() is false, and otherwise creates or reuses a link through S.
		/// </summary>
		protected static TCC P(LCC from, LCC to, int fromSide, int toSide, int mode){
			if(!to.O())return(to.J());
			else return(JCC.S(from,to,fromSide,toSide,mode));
		}
		
		/// <summary>
		/// Reuses the existing link when both ends already share it on the given sides. Otherwise
		/// it makes an MCC with the lower G() first; for example, G() values 5 and 2 give MCC(to,
		/// from, 1). A side of 0 registers through K and any other value through R.
		/// </summary>
		protected internal static TCC S(LCC from, LCC to, int fromSide, int toSide, int mode){
			if(from.F(fromSide) == to.F(toSide)){
				return(from.F(fromSide));
			}
			MCC created;
			if(from.G() < to.G()){
				created = new MCC(from,to,1);
			}else{
				created = new MCC(to,from,1);
			}
			TCC result = created;
			if(fromSide!=0)from.R(result);
			else from.K(result);
			if(toSide!=0)to.R(result);
			else to.K(result);
			return(result);
		}
		
		/// <summary>
		/// Keeps calling current.S on the same node until current.R(level) turns false, so each S
		/// call must eventually change that result.
		/// </summary>
		protected virtual void Q(VCC node, int side, int level){
			VCC current = node;
			while(true)
			{
				if(!current.R(level)) break;
				current.S(current.EE().R(),side^1,side);
			}
		}
		
		/// <summary>
		/// Tries to place edge between start and next by climbing from next toward an ACC at
		/// start's level. Each round walks side 0, then side 1, of current. A side ends at an ACC,
		/// or is blocked at a VCC whose L(level) is true; two blocked sides end the attempt with
		/// false.
		/// </summary>
		protected virtual bool M(VCC start, VCC next, TCC edge){
			int level = start.G();
			bool found = false;
			int blocked = 0;
			bool[] done = new bool[2];
			VCC current = next;
			ACC parentInner = null;
			int parentSide = 0;
			LCC anchor = current;
			int anchorSide = 0;
			bqh[0].T();bqh[1].T();bqi.T();
			bqi.R(edge);
			int entrySide = 0;
			bool reachable = false, touched = false;
			while(!found && blocked < 2){
				// Once true, reachable stays true for every later round of the climb.
				reachable = reachable || touched || current.L(level);
				done[0] = !current.O();
				done[1] = false;
				LCC walker = null;
				TCC link = null;
				ACC inner = null;
				int innerSide = 0;
				if(!reachable && current.R(level))
					Q(current,1,level);
				for(int side=0;side<2;side++){
					if(done[side])
						continue;
					anchor = current;
					anchorSide = side;
					if(side == 1 && !reachable && parentInner != null){
						walker = current;
						entrySide = side;
						link = current.F(side^1);
					}else{
						link = current.F(side);
						walker = link.S((LCC)current);
					}
					bool stop = false;
					while(!stop && !done[side]){
						// Reaching an ACC stops this side, and its S(link, side^1) result becomes
						// innerSide.
						if(walker is ACC){
							ACC hit = (ACC)walker;
							stop = true;
							if(!reachable){
								if(side != 1)
									link = JCC.P(anchor,(LCC)hit,anchorSide,hit.S(link,side^1),1);
								else
									done[0] = true;
							}else if(side == 1 && !done[0]){
								JCC.P((LCC)current,(LCC)inner,0,innerSide,1);
								done[0] = true;
							}
							inner = hit;
							innerSide = hit.S(link,side^1);
						}else if(walker is VCC){
							VCC node = (VCC)walker;
							// A blocked side counts toward blocked, and it also ends the walk of
							// side 0 whenever done[0] is still false.
							if(node.L(level)){
								blocked++;
								done[side] = true;
								JCC.P(anchor,walker,anchorSide,node.S(link,1^entrySide),1);
								touched = true;
								stop = !done[0];
								continue;
							}
							// Along the way, a node whose P() list is non-empty gives up its PE()
							// link, which is recorded in bqh[side]. When reachable is set, that
							// link also closes the other side.
							if(node.P(level)){
								entrySide = node.S(link,entrySide^1)^1;
								if(node.R(level))
									Q(node,entrySide,level);
								if(!node.P().G){
									TCC attach = node.PE();
									anchorSide = entrySide;
									anchor = node;
									if(anchorSide == 1)
										node.K(attach);
									else
										node.R(attach);
									link = attach;
									bqh[side].R(attach);
									if(reachable){
										if(side == 1 && !done[0])
											JCC.P((LCC)current,(LCC)inner,0,innerSide,1);
										if(!done[side^1])
											blocked++;
										done[side^1] = true;
									}
								}
							}
							link = walker.L(link);
							walker = link.S(walker);
						}
					}
				}
				if(blocked >= 2)
					break;
				// flip is 1 when side 0 finished, so the list from side 1 is merged into bqi. When
				// reachable is false, the other side's list is added too, through K.
				int flip = done[0]?1:0;
				if(parentInner == null){
					if(flip != 0)
						current.R(edge);
					else
						current.K(edge);
					current.PE();
				}else{
					if(parentSide == flip)
						parentInner.S();
					if(flip != 0)
						current.D().R(parentInner.D());
					else
						current.D().P(parentInner.D());
				}
				bqi.R(bqh[flip]);
				if(!reachable)
					bqi.K(bqh[flip^1]);
				// When the reached ACC is not at start's level, the climb restarts from inner.BE()
				// with blocked reset to 0.
				if(inner.G() != level){
					inner.P();
					parentInner = inner;
					parentSide = innerSide;
					current = inner.BE();
					blocked = 0;
				}else{
					// On success, each gathered TCC is moved to inner through P and Z, and the
					// whole list is added to inner.D() on the side given by innerSide.
					found = true;
					for(HG it = bqi.R();it.I;)
					{
						TCC item = (TCC)it.Z();
						item.P((LCC)inner);
						item.Z();
					}
					if(innerSide != 0)
						inner.D().S(bqi);
					else
						inner.D().P(bqi);
					bqi.T();
				}
				bqh[0].T();bqh[1].T();
			}
			return(found);
		}

		/// <summary>
		/// Calls T on the P() owner of each item unless that owner is the given node, runs Z() on
		/// every item, then appends the list to collected.
		/// </summary>
		private void Collect(KCC list, VCC owner){
			for(HG it=list.R();it.I;)
			{
				TCC item = (TCC)it.Z();
				if(item.P() != owner)
					item.P().T(item);
				item.Z();
			}
			collected.R(list);
		}

		/// <summary>
		/// Walks like M, but a blocked side with reachable set sends its list to collected and may
		/// reopen side 1. Failure also collects bqh and bqi, and the edge is attached to next only
		/// once an ACC at level is found, on the side recorded in firstSide.
		/// </summary>
		private bool TryEmbed(VCC start, VCC next, TCC edge){
			int level = start.G();
			bool found = false;
			int blocked = 0;
			bool[] done = new bool[2];
			int firstSide = -1;
			VCC current = next;
			ACC parentInner = null;
			int parentSide = 0;
			LCC anchor = current;
			int anchorSide = 0;
			bqh[0].T();bqh[1].T();bqi.T();
			bqi.R(edge);
			int entrySide = 0;
			bool reachable = false, touched = false;
			current.PE();
			while(!found && blocked < 2){
				reachable = reachable || touched || current.L(level);
				done[0] = !current.O();
				done[1] = false;
				LCC walker = null;
				TCC link = null;
				ACC inner = null;
				int innerSide = 0;
				if(!reachable && current.R(level))
					Q(current,1,level);
				for(int side=0;side<2;side++){
					if(done[side])
						continue;
					anchor = current;
					anchorSide = side;
					if(side == 1 && !reachable && parentInner != null){
						walker = current;
						entrySide = side;
						link = current.F(side^1);
					}else{
						link = current.F(side);
						walker = link.S((LCC)current);
					}
					bool stop = false;
					while(!stop && !done[side]){
						if(walker is ACC){
							ACC hit = (ACC)walker;
							stop = true;
							if(!reachable){
								if(side != 1)
									link = JCC.P(anchor,(LCC)hit,anchorSide,hit.S(link,side^1),1);
								else
									done[0] = true;
							}else if(side == 1 && !done[0]){
								JCC.P((LCC)current,(LCC)inner,0,innerSide,1);
								done[0] = true;
							}
							inner = hit;
							innerSide = hit.S(link,side^1);
						}else if(walker is VCC){
							VCC node = (VCC)walker;
							if(node.L(level)){
								blocked++;
								done[side] = true;
								if(reachable){
									Collect(bqh[side],next);
									if(side == 0 && done[1]){
										done[1] = false;
										blocked--;
									}
									JCC.P((LCC)current,walker,side,node.S(link,1^entrySide),1);
								}else{
									JCC.P(anchor,walker,anchorSide,node.S(link,1^entrySide),1);
								}
								touched = true;
								stop = !done[0];
								continue;
							}
							if(node.P(level)){
								entrySide = node.S(link,entrySide^1)^1;
								if(node.R(level))
									Q(node,entrySide,level);
								if(!node.P().G){
									TCC attach = node.PE();
									anchorSide = entrySide;
									anchor = node;
									if(anchorSide == 1)
										node.K(attach);
									else
										node.R(attach);
									link = attach;
									bqh[side].R(attach);
									if(reachable){
										if(side == 1 && !done[0])
											JCC.P((LCC)current,(LCC)inner,0,innerSide,1);
										if(!done[side^1])
											blocked++;
										done[side^1] = true;
									}
								}
							}
							link = walker.L(link);
							walker = link.S(walker);
						}
					}
				}
				// On failure, the collected lists are kept for D(), and current is handed
				// parentInner when parentInner.S(level) is false.
				if(blocked >= 2){
					Collect(bqh[0],next);
					Collect(bqh[1],next);
					Collect(bqi,next);
					if(parentInner != null && !parentInner.S(level))
						current.S(parentInner);
					break;
				}
				int flip = done[0]?1:0;
				if(parentInner == null){
					firstSide = flip;
				}else{
					parentInner.T();
					current.S(parentInner,parentSide,flip);
				}
				bqi.R(bqh[flip]);
				if(!reachable)
					bqi.K(bqh[flip^1]);
				if(inner.G() != level){
					parentInner = inner;
					parentSide = innerSide;
					current = inner.BE();
					if(!parentInner.S(level))
						inner.P();
					blocked = 0;
				}else{
					found = true;
					if(firstSide != 0)
						next.R(edge);
					else
						next.K(edge);
					for(HG it = bqi.R();it.I;)
					{
						TCC item = (TCC)it.Z();
						item.P((LCC)inner);
						item.Z();
					}
					if(innerSide != 0)
						inner.D().S(bqi);
					else
						inner.D().P(bqi);
					bqi.T();
				}
				bqh[0].T();bqh[1].T();
			}
			return(found);
		}

		protected virtual void F(){
			for(int i=0;i<bqg.Length;i++)
				bqg[i].SE();
		}
		/// <summary>
		/// Gives each tree a sign starting at 1 and multiplies it by item.T() when moving to a
		/// child. For example, currNo -1 with T() of -1 gives the child 1. Nodes whose value is
		/// negative get node.D().S() called.
		/// </summary>
		private void AssignOrientation(){
			IES stack = new IES();
			int[] orientation = new int[bqg.Length];
			for(int k=0;k<bqg.Length;k++)
			{
				if (orientation[bqg[k].G()] != 0)
					continue;
				orientation[bqg[k].G()] = 1;
				stack.M(bqg[k]);
				while(!stack.get_G())
				{
					VCC node = (VCC)stack.CS(stack.get_Count() - 1);
					int currNo = orientation[node.G()];
					if(currNo < 0)
						node.D().S();
					for (HG it = node.D().R();it.I;)
					{
						TCC item = (TCC)it.Z();
						if(item.S() == null || !item.Q())
							continue;
						VCC other = item.S((LCC)node).BE();
						// A neighbour is followed only when item is that neighbour's own S() link.
						if(other.S() != item)
							continue;
						stack.M(other);
						orientation[other.G()] = currNo * item.T();
					}
				}
			}
		}
		/// <summary>
		/// Moves every edge listed by bqf.ZS() through YE, then re-adds through OE the members of
		/// each Q() link, along with each node's set-aside edges.
		/// </summary>
		private void RestoreEdges(){
			for(YBE edges = bqf.ZS();edges.O;edges.G()){
				bqf.YE(edges.PE);
			}
			for(int i=0;i<bqg.Length;i++){
				VCC node = bqg[i];
				for(HG it = node.D().R();it.I;){
					TCC item = (TCC)it.Z();
					if(item.S() == null || !item.Q())
						continue;
					for(HG members = item.S().HE();members.I;)
					{
						ABE edge = (ABE)members.Z();
						// Filtering on O means an edge is re-added from one end only, even if the
						// link is seen from both nodes.
						if(edge.O == node.CE())
							bqf.OE(edge);
					}
				}
				if(node.I() != null){
					for(HG it = node.I().HE();it.I;)
						bqf.OE((ABE)it.Z());
				}
			}
		}
		/// <summary>
		/// Handles each link once, from its lower-numbered end. Q() links get their members
		/// replaced by the MapEdge results; the members of other links are passed to YE.
		/// </summary>
		private void ApplyEmbedding(){
			MBE mapped = new MBE();

			for(int i=0;i<bqg.Length;i++)
			{
				for(HG it = bqg[i].D().R();it.I;)
				{
					TCC item = (TCC)it.Z();
					if(item.S() == null || item.S((LCC)bqg[i]).G() <= i)
						continue;
					if(item.Q()){
						// One MBE is reused across links and cleared before each one is filled.
						mapped.Clear();
						for(HG members = item.S().HE();members.I;)
						{ 
							mapped.V(MapEdge((ABE)members.Z()));
						}
						item.S().D((DES)mapped);
					}else{
						for(HG members = item.S().HE();members.I;)
						{
							bqf.YE((ABE)members.Z());
						}
					}
				}
				if(bqg[i].I() != null){
					// Builds a list holding each set-aside edge followed by its mapped
					// counterpart.
					MBE loops = new MBE();
					for(HG it = bqg[i].I().HE();it.I;)
					{
						ABE edge = (ABE)it.Z();
						loops.I(edge);
						loops.I(MapEdge(edge));
					}
					bqg[i].S(loops);
				}
			}
		}
		/// <summary>
		/// A null info gives false without touching any state.
		/// </summary>
		private bool Test(AGS info)
		{
			if(info == null)
				return(false);
			bqe = info;
			return(V(info.Q()));
		}

		/// <summary>
		/// Rebuilds all state from graph and returns false at the first TCC that M cannot place.
		/// Nodes are processed from the highest DFS number down.
		/// </summary>
		public virtual bool V(Graph graph){
			bqf = graph;
			K();
			Z();
			for(int i=bqg.Length-1;i>=0;i--)
			{
				for(HG it=bqg[i].Z().HE();it.I;)
				{
					TCC item = (TCC)it.Z();
					if(item.Q())
						continue;
					if(!M(bqg[i],item.S((LCC)bqg[i]).BE(),item))
						return(false);
				}
			}
			return(true);
		}
		/// <summary>
		/// A null info gives false; otherwise bqe is set and the graph from info.Q() is processed.
		/// </summary>
		private bool EmbedGraph(AGS info)
		{
			if(info == null)
				return(false);
			bqe = info;
			return(EmbedGraph(info.Q()));
		}
		/// <summary>
		/// Like V, but it tries every TCC even after a failure and returns false if any attempt
		/// failed.
		/// </summary>
		private bool EmbedGraph(Graph graph){
			bqf = graph;
			K();
			Z();
			bool result = true;
			for(int i=bqg.Length-1;i>=0;i--)
			{
				for(HG it=bqg[i].Z().HE();it.I;)
				{
					TCC item = (TCC)it.Z();
					if(item.Q())
						continue;
					if(!TryEmbed(bqg[i],item.S((LCC)bqg[i]).BE(),item))
						result = false;
				}
			}
			return(result);
		}
		/// <summary>
		/// The four steps run in this fixed order on the bqg order left by BuildDfsStructure.
		/// </summary>
		private void Finish(){
			AssignOrientation();
			F();
			ApplyEmbedding();
			RestoreEdges();
		}
		/// <summary>
		/// Counts the entries by advancing the list.S() cursor until O turns false.
		/// </summary>
		private int CountEntries(ZSC list){
			int count = 0;
			for(YBE it = list.S();it.O;){
				count++;
				it.G();
			}
			return(count);
		}
		/// <summary>
		/// Returns false if the test fails. Otherwise it finishes the embedding and picks the face
		/// whose FE().S().CE is strictly the largest, so the first of equal sizes wins, then checks
		/// the result with info.U().
		/// </summary>
		public virtual bool I(AGS info){
			if(!Test(info))
				return(false);
			Finish();
			info.H();
			QSC cursor = info.J();
			// An empty face cursor returns true with no face chosen and no check made.
			if(!cursor.O)
				return(true);
			ZSC largest = null;
			int maxSize = 0;
			for(QSC faces = info.J();faces.O;faces.G())
			{
				int size = faces.FE().S().CE;
				if(size > maxSize)
				{
					maxSize = size;
					largest = faces.FE();
				}
			}
			info.T(largest);
			if(!info.U())
				throw new Exception("Constructed planar embedding was corrupt!");
			return(true);
		}

		/// <summary>
		/// Builds a UBE from the S() of every TCC in collected, which are filled only during L().
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual UBE D(){
			UBE result = new UBE();
			for(HG it=collected.R();it.I;)	
			{
				result.D((DES)((TCC)it.Z()).S());
			}
			return(result);
		}
		/// <summary>
		/// Finish runs whatever EmbedGraph returns, and the first face from info.J() is chosen
		/// without any check.
		/// </summary>
		public virtual bool L(AGS info){
			bool result = EmbedGraph(info); 
			Finish();
			info.H();
			ZSC face = info.J().FE();
			info.T(face);
			return(result);
		}
		/// <summary>
		/// Rebuilds the node structure for graph without calling K(), so the lists from an earlier
		/// run stay as they were.
		/// </summary>
		internal virtual void J(Graph graph){
			bqf = graph;
			Z();
		}
	}
}
