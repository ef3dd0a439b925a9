/*
 * Builds, for the board direction chosen by type, a graph whose nodes are segments: chains of
 * spec-graph positions joined by one relation kind. It then keeps minimum- and maximum-distance
 * constraints between those segments. The constructor groups positions into segments, then B fills
 * the per-edge min-distance map from spec edges and relations, and builds the max-distance
 * relation map. Nh switches to matrix mode (symmetric) by computing all-pair longest distances
 * into matMinDist. The matrix-only queries, D and NN, work only after Nh; NN then drops edges
 * implied by longer paths, and Y returns to edge mode.
 */
using System;
using System.Collections;
using System.Text;

namespace S
{
	internal sealed partial class DjC
	{
		private int type;
		private DRL specs;
		private zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;
		private eL minDist;
		private eL maxDist;
		/// <summary>
		/// Maps each constraint-graph node to its segment; GS(eP) reads it.
		/// </summary>
		private eX IAUnMap;
		/// <summary>
		/// Maps a constraint-graph node to the Djy max-distance relation stored for it in
		/// initMaxDistGraph.
		/// </summary>
		private eX maxDistGraph;
		/// <summary>
		/// Maps each spec-graph position to the segment containing it; GO(eP) reads it.
		/// </summary>
		private eX JAUnMap;
		/// <summary>
		/// Longest known distance between segment indices; only filled and read while symmetric is
		/// true.
		/// </summary>
		private Djw matMinDist;
		private int numSegments;
		private DjG[] segmentArray;
		private bool symmetric;

		public DjC(int type,DRL spec){
			this.type = type;
			this.specs = spec;
			buildupConstraintGraph(type,spec);
			B();
		}
		public void B(){
			initMinDistGraph(this.type,this.specs);
			initMaxDistGraph(this.type,this.specs);
		}
		public void Y(){
			initMinDistGraph(this.type,this.specs);
		}
		public void Q(){
			this.specs.p().DX(this.JAUnMap);
			this.constraintGraph=null;
			this.matMinDist=null;
			this.cmz=null;
			this.segmentArray=null;
		}
		public ez P(){
			return this.cmz.O();
		}
		public Df U(){
			return this.cmz.H();
		}
		public int f(){
			return this.numSegments;
		}
		public DjG GO(eP p){
			return (DjG) this.JAUnMap.u(p);
		}
		public DjG GO(Dz p){
			return this.GO(p.c);
		}
		public eD L(){
			return this.constraintGraph.pj();
		}
		/// <summary>
		/// In matrix mode this reads the matrix for the edge's endpoints, which may exceed the
		/// edge's own stored weight; otherwise it returns that weight.
		/// </summary>
		public double GS(Dz e){
			if(symmetric){
				return this.dh(e.c,e.J);
			}else{
				return this.minDist.k(e);
			}
		}
		public double dh(eP source,eP target){
			if(!this.symmetric){
				Dz e=source.U(target);
				if(e!=null){
					return this.minDist.k(e);
				}else{
					// In edge mode, a pair without a direct edge reports int.MaxValue as "no
					// constraint".
					return int.MaxValue;
				}
			}else{
				// Matrix mode answers any pair of nodes, connected by an edge or not.
				return this.matMinDist.dC(this.GS(source).E(),this.GS(target).E());
			}
		}
		public int L(DjG start,DjG end){
			if(start.g()==this.type && end.g()==this.type){
				if(!symmetric){
					throw new Exception("getMinDist not permitted in nonmatrix mode");
				}else{
					return this.matMinDist.dC(start.E(),end.E());
				}
			}else{
				throw new Exception("Invalid call to get min-dist !");
			}
		}
		public DjG GS(eP p){
			return (DjG) this.IAUnMap.u(p);
		}
		public Dz J(DjG start,DjG end,int link){
			if(start.g()==this.type && end.g()==this.type){
				eP startVar=start.f();
				eP endVar=end.f();
				// The requested gap is widened by the start segment's h() and the end segment's
				// a(), both accumulated from spec edges when the segment was built.
				link+=start.h()+end.a();
				// Distances only ever rise: with 4 stored, a link of 6 replaces it and a link of 3
				// leaves it unchanged.
				if(symmetric){
					if(matMinDist.dC(start.E(),end.E())==int.MaxValue){
						matMinDist.K(start.E(),end.E(),link);
						Dz e=this.constraintGraph.Q(startVar,endVar);
						// A newly created edge starts with a max-distance entry of 0.
						this.dh(e,0);
						return e;
					}else if(matMinDist.dC(start.E(),end.E())<link){
						matMinDist.K(start.E(),end.E(),link);
					}
				}else{
					Dz e=startVar.U(endVar);
					if(e==null){
						e=this.constraintGraph.Q(startVar,endVar);
						minDist.y(e,link);
						this.dh(e,0);
					}else if(minDist.k(e)<link){
						minDist.y(e,link);
					}
					return e;
				}
			}else{
				throw new Exception("Invalid call to set min-dist !" );
			}
			// Reached only in matrix mode when the pair already had a finite distance, so callers
			// get null unless a new edge was made.
			return null;
		}
		public Djy GO(DjG s){
			eP murks=s.f();
			return (Djy) this.maxDistGraph.u(murks);
		}
		public void dh(Dz e,int link){
			this.maxDist.G(e,link);
		}
		public int H(Dz e){
			object o=this.maxDist.u(e);
			// Edges never given a max distance read as 0.
			if(o==null){
				return 0;
			}else{
				return this.maxDist.m(e);
			}
		}
		public bool dh(DjG s,DjG t){
			if(symmetric){
				// True when the matrix holds a finite longest distance from s to t, meaning s is
				// constrained to come before t.
				return !(this.matMinDist.dC(s.E(),t.E())==int.MaxValue);
			}else{
				throw new Exception("areSeparated in non-matrix mode");
			}
		}
		/// <summary>
		/// Forces every segment reachable backwards from h1 to stay at least one unit before every
		/// segment reachable forwards from h2. Existing distances are raised to the combined path
		/// length plus one; unconnected pairs get a new edge with that same distance.
		/// </summary>
		public void D(DjG h1,DjG h2){
			if(this.symmetric){
				DjG left=h1;
				eD rel=h1.f().v();
				while(true){
					// The out-edge cursor of h2 is recreated for every left segment, because the
					// inner loop consumes it.
					eD higher=h2.f().I();
					DjG rigth=h2;
					while(true){
						int min=matMinDist.dC(left.E(),rigth.E());
						if(min!=int.MaxValue){
							// For example, left lying 2 before h1 and rigth lying 3 after h2 gives
							// a required distance of 2+3+1 = 6.
							int link=matMinDist.dC(left.E(),h1.E())+matMinDist.dC(h2.E(),rigth.E())+1;
							if(link>min){
								matMinDist.K(left.E(),rigth.E(),link);
							}
						}else{
							// Pairs with no known order get a fresh constraint edge so the new
							// relation also shows up when edges are walked.
							Dz el=this.constraintGraph.Q(left.f(),rigth.f());
							matMinDist.K(left.E(),rigth.E(),matMinDist.dC(left.E(),h1.E())+matMinDist.dC(h2.E(),rigth.E())+1);
							this.dh(el,0);
						}
						if(!higher.L){
							break;
						}
						// The neighbours visited are direct out-edges of h2 and in-edges of h1;
						// after Nh those cover every pair with a finite distance, because Nh adds
						// an edge for each newly reached pair.
						rigth=this.GS(higher.h.J);
						((Df)higher).h();
					}
					if(!rel.L){
						break;
					}
					left=this.GS(rel.h.c);
					((Df)rel).h();
				}
			}else {
				throw new Exception("separate in non-matrix mode");
			}
		}
		/// <summary>
		/// Initializes the constraint graph. 
		/// Each segment of the horizontal(vertical) board is represented as a node.
		/// </summary>
		private void buildupConstraintGraph(int type,DRL spec){
			zaldaNia.jalsaTro.Algorithms.Graph graph=spec.p();
			DRs dist;
			DRs rel;
		
			short repId;
			// Type picks which relation kind chains positions into segments (dist) and which kind
			// marks a position as not starting a segment (rel).
			switch(type){
				case 1:
					dist=DRs.ckj;
					rel=DRs.ckk;
					repId=1;break;
				case 0:
					dist=DRs.T;
					rel=DRs.A;
					repId=0;break;
				default:
					// An unknown type leaves the graph, maps and counters unset.
					eH.L("Constraint Graph Constructor: Unknown type:"+type);
					return;
			}
			this.constraintGraph=new zaldaNia.jalsaTro.Algorithms.Graph();
			this.IAUnMap=this.constraintGraph.pN();
			this.JAUnMap=graph.pN();
			this.cmz=new DX();
			this.numSegments=0;
			eR cuts=graph.pL();
			while(cuts.L){
				eP c=cuts.A;
				Dz edge=this.findPosEdgesFrom(c,rel,spec);
				// Only a position with no outgoing rel edge starts a segment; its chain is then
				// followed along dist edges.
				if(edge==null){
					eP node=this.constraintGraph.W();
					// numSegments at creation becomes the segment's index, read back through E()
					// as its row and column in the matrices.
					DjG s1=new DjG(node,this.numSegments,repId);
					cmz.Add(s1);
					this.numSegments++;
					IAUnMap.h(node,s1);
					JAUnMap.h(c,s1);
					s1.b(c);
					edge=this.findPosEdgesFrom(c,dist,spec);
					// Each step follows the first matching outgoing dist edge, so a chain takes
					// one path even if a position has several.
					while(edge!=null){
						eP pos=edge.J;
						s1.b(pos);
						this.JAUnMap.h(pos,s1);
						s1.a(Tv.Nqr.s(spec.Z(edge),s1.a(),'\u035C',827));
						s1.b(Tv.Nqr.s(spec.cf(edge),s1.h(),'\u018E',489));
						edge=this.findPosEdgesFrom(pos,dist,spec);
					}
				}
				cuts.h();
			}
			this.segmentArray=new DjG[this.numSegments];
			ez e=this.cmz.O();
			while(e.L){
				DjG s=(DjG)e.e();
				this.segmentArray[s.E()]=s;
			}

			// Both maps are keyed by constraint-graph edges, which exist only from
			// initMinDistGraph onwards.
			this.minDist=this.constraintGraph.pb();
			this.maxDist=this.constraintGraph.pb();
		}
		private Dz findPosEdgesFrom(eP pos,DRs rel,DRL spec){
			// Returns the first outgoing edge whose relation set contains rel, or null when none
			// does.
			eD edges=pos.I();
			while(edges.L){
				Dz e=edges.h;
				if(spec.X(e).Cl(rel)){
					return e;
				}
				((Df)edges).h();
			}
			return null;
		}
		private void initMinDistGraph(int type,DRL spec){
			// Rebuilding always returns to edge mode, so matrix-only queries fail until Nh runs
			// again.
			this.symmetric=false;
			zaldaNia.jalsaTro.Algorithms.Graph graph=spec.p();
			eD old=this.constraintGraph.pj();
			// All constraint edges are deleted first, so repeated calls start from an empty edge
			// set.
			while(old.L){
				constraintGraph.H(old.h);
				((Df)old).h();
			}
			DRs dist;
			DRs rel;
			switch(type){
				case 0:
					dist=DRs.ckj;
					rel=DRs.ckk;
					break;
				case 1:
					dist=DRs.T;
					rel=DRs.A;
					break;
				default:
					eH.E(this,1,"Constraint Graph Constructor: Unknown type:"+type);
					return;
			}
			eD edges=graph.pj();
			while(edges.L){
				Dz edge=edges.h;
				if(spec.CV(edge)){
					DjG sourceType=null;
					DjG targetType=null;
					if(spec.X(edge).Cl(dist)){
						sourceType=GO(edge.c);
						targetType=GO(edge.J);
					}
					// When an edge matches both kinds, the rel test runs second and its reversed
					// direction wins.
					if(spec.X(edge).Cl(rel)){
						sourceType=GO(edge.J);
						targetType=GO(edge.c);
					}
					if(sourceType!=null && targetType!=null){
						// J merges parallel constraints by keeping the largest minimum; the max
						// distance is then raised to the converted CT value when that value is
						// larger.
						Dz e=J(sourceType,targetType,spec.Cy(edge));
						int q=eC.De(spec.CT(edge));
						if(H(e)<q){
							dh(e,q);
						}
					}
				}
				((Df)edges).h();
			}
			Df relations=spec.i();
			while(relations.L){
				DRO r=(DRO) relations.N;
				// Relations with a() equal to 2 are left out of the minimum constraints;
				// initMaxDistGraph skips those with a() equal to 1 instead.
				if(r.a()!=2){
					DjG source=null;
					DjG target=null;
					if(r.c().Cl(dist)){
						source=this.GO(r.e());
						target=this.GO(r.b());
					}
					if(r.c().Cl(rel)){
						source=this.GO(r.b());
						target=this.GO(r.e());
					}
					if(source!=null && target!=null){
						J(source,target,r.d());
					}
				}
				relations.h();
			}
		}
		/// <summary>
		/// Initializes a graph with the maximum-distance constraints.
		/// </summary>
		private void initMaxDistGraph(int type,DRL spec){
			eH.E(this,5,"Init max-dist graph: ");
			this.maxDistGraph=this.constraintGraph.pN();
			DRs dist;
			DRs rel;
			switch(type){
				case 1:
					dist=DRs.T;
					rel=DRs.A;
					break;
				case 0:
					dist=DRs.ckj;
					rel=DRs.ckk;
					break;
				default:
					eH.E(this,5,"Constraint Graph Constructor: Unknown type:"+type);
					return;
			}
			Df e=spec.i();
			while(e.L){
				DRO r=(DRO) e.N;
				if(r.a()!=1){
					DjG source=null;
					DjG target=null;
					if(r.c().Cl(dist)){
						source=this.GO(r.e());
						target=this.GO(r.b());
					}
					if(r.c().Cl(rel)){
						source=this.GO(r.b());
						target=this.GO(r.e());
					}
					if(source!=null && target!=null){
						Djy maxRelation=new Djy(source,target,r.d());
						// Each relation is stored under both endpoint nodes so it can be found
						// from either segment through GO(DjG).
						maxDistGraph.h(source.f(),maxRelation);
						maxDistGraph.h(target.f(),maxRelation);
					}
				}
				e.h();
			}
		}
		internal string Na(){
			StringBuilder s=new StringBuilder();
			s.Append("Segments of type: "+type+"\n");
			Df e=this.cmz.H();
			while(e.L){
				s.Append(e.N+"\n");
				e.h();
			}
			return s.ToString();
		}
		internal string Nm(){
			StringBuilder s=new StringBuilder();
			s.Append("Min Dist relations: "+type+"\n");
			eD e=constraintGraph.pj();
			while(e.L){
				Dz edge=e.h;
				DjG v1=GS(edge.c);
				DjG v2=GS(edge.J);
				// L throws outside matrix mode, so this dump works only after Nh.
				s.Append(edge +" "+L(v1,v2)+"\n");
				((Df)e).h();
			}
			return s.ToString();
		}

		/*
		 * Longest path.
		 */
		public void Nh(){
			eH.E(this,3,"-----> All Pair Longest Path:");
			this.symmetric=true;
			this.matMinDist=new Djw(this.numSegments);
			int i=0;
			// The diagonal holds 0, and int.MaxValue marks unreached pairs everywhere else.
			while(i<this.numSegments){
				int j=0;
				while(j<this.numSegments){
					if(i==j){
						this.matMinDist.K(i,j,0);
					}else{
						this.matMinDist.K(i,j,int.MaxValue);
					}
					j++;
				}
				i++;
			}
			eD edis=this.constraintGraph.pj();
			while(edis.L){
				Dz e=edis.h;
				// Each direct edge seeds the matrix with its own min-distance weight.
				this.matMinDist.K(this.GS(e.c).E(),this.GS(e.J).E(),eC.De(this.minDist.k(e)));
				((Df)edis).h();
			}
			// Nodes are processed in the order nn.J returns, and each node's out-edges relax every
			// row p that already reaches it.
			eK order=nn.J(this.constraintGraph);
			eR vars=order.H();
			while(vars.L){
				eP mid=vars.A;
				int mid_pos=this.GS(mid).E();
				eD outs=mid.I();
				while(outs.L){
					eP target=outs.h.J;
					int target_pos=this.GS(target).E();
					int dList=this.matMinDist.dC(mid_pos,target_pos);
					int p=0;
					while(p<numSegments){
						if(this.matMinDist.dC(p,mid_pos)<int.MaxValue){
							int help=this.matMinDist.dC(p,mid_pos)+dList;
							// Example: p reaches mid at 3 and mid reaches target at 2; if p to
							// target holds 4 or is unreached, it becomes 5.
							if(help>this.matMinDist.dC(p,target_pos) || this.matMinDist.dC(p,target_pos)==int.MaxValue){
								if(this.matMinDist.dC(p,target_pos)==int.MaxValue){
									// A pair that becomes reachable also gains a constraint edge,
									// so later edge walks see the full closure.
									this.constraintGraph.Q(this.segmentArray[p].f(),target);
								}
								this.matMinDist.K(p,target_pos,help);
							}
						}
						p++;
					}
					((Df)outs).h();
				}
				vars.h();
			}
		}
		/*
		 * Transitive Reduction.
		 */
		public void NN(){
			int i;
			eH.E(this,3,"-----> Transitive Reduction:");
			int[] nodeValues=new int[this.constraintGraph.A];
			nn.Q(this.constraintGraph,nodeValues);
			eH.E(this,4,"Number edges:");
			eL edMap=this.constraintGraph.pb();
			eD edsAll=this.constraintGraph.pj();
			while(edsAll.L){
				Dz ed=edsAll.h;
				// Each edge is weighted by the value nn.Q assigned to its target node, and
				// out-edges are sorted by that weight.
				int weight=nodeValues[ed.J.K];
				edMap.G(ed,weight);
				((Df)edsAll).h();
			}
			eH.E(this,4,"Sort edges around nodes:");
			IComparer compEdges=new ForSorting(edMap);
			eR vars=this.constraintGraph.pL();
			while(vars.L){
				eP p=vars.A;
				eH.E(this,5,"Sort: "+this.GS(p));
				if(p.e>0){
					p.c(compEdges);
				}
				vars.h();
			}
			this.constraintGraph.DQ(edMap);
			//construct work matrix
			Djw work=new Djw(this.numSegments);
			// Nodes come from nn.J's order, with the cursor positioned by G() and advanced by C().
			eR nes=nn.J(this.constraintGraph).H();
			nes.G();
			while(nes.L){
				eP fix=nes.A;
				eH.E(this,4,"Examing node: "+this.GS(fix));
				//start segment node number
				int dM_pos=this.GS(fix).E();
				i=0;
				while(i<numSegments){
					// The work row for fix records the longest distance implied by the out-edges
					// of fix kept so far.
					work.K(dM_pos,i,int.MaxValue);
					i++;
				}
				work.K(dM_pos,dM_pos,0);
				eD edsFix=fix.I();
				while(edsFix.L){
					Dz ed=edsFix.h;
					//end segment
					int sNd=GS(ed.J).E();
					int w=this.matMinDist.dC(dM_pos,sNd);
					eH.E(this,4,"Examing edge: "+this.GS(ed.J)+" W: "+w);
					// Example: a kept edge to a with weight 2, where a reaches b at 3, sets work
					// to b to 5; a later direct edge to b with weight 4 (5 >= 4) is then removed
					// as implied.
					if(work.dC(dM_pos,sNd)!=int.MaxValue && work.dC(dM_pos,sNd)>=w){
						this.constraintGraph.H(ed);
						eH.E(this,4,"Remove Edge ! ");
					}else{
						int j=0;
						while(j<numSegments){
							// Rows of target segments are read as filled by earlier iterations of
							// this loop.
							if(work.dC(sNd,j)!=int.MaxValue){
								int candidate=this.matMinDist.dC(sNd,j)+w;
								if(work.dC(dM_pos,j)==int.MaxValue || work.dC(dM_pos,j)<candidate){
									work.K(dM_pos,j,candidate);
								}
							}
							j++;
						}
					}
					((Df)edsFix).h();
				}
				
				nes.C();
			}
		}
		private sealed class ForSorting:IComparer{
			private readonly eL edgeWeights;
			public ForSorting(eL edgeW){
				this.edgeWeights=edgeW;
			}
		

			public int Compare(object o,object i){
				Dz a=(Dz) o;
				Dz b=(Dz) i;
				// Ordering comes from Dv.L applied to the two edges' weights in edgeWeights.
				return Dv.L(edgeWeights.m(a),edgeWeights.m(b));

			}
		}
		/// <summary>
		/// Gives the graph of constraints back.
		/// </summary>
		public zaldaNia.jalsaTro.Algorithms.Graph c(){
			return this.constraintGraph;
		}
	}
}
