/*
 * Lays out edges whose two endpoints lie in the same layer of a layered drawing, in phases a
 * caller runs in turn. I() moves such edges into byn and passes each to graph.z. a(int) gives each
 * one a helper node in the layer below and one in the layer above, and grows the layer list K to
 * match; Uw(nH) later passes those helpers to graph.r and drops layers left empty. b(nH) picks a
 * node side for each edge end, fills per-node AOh lists and inserts spacer dummies; a(nH) turns
 * the lists into channel tracks, and q(nH) writes bend points and removes the spacers. Data flows
 * in the order I(), a(int), Uw(nH), b(nH), a(nH), q(nH), and every phase after I() returns at once
 * unless d() is true.
 */
using System;
namespace l {
	internal sealed partial class nDM{
		/// <summary>
		/// Per-edge point lists built by q(nH); they are cleared at the start of each layer and
		/// once more at the end.
		/// </summary>
		private pD edgePaths;
		private pn graph;
		private DC layerIds;
		/// <summary>
		/// A node with a non-null entry here is left out of the neighbour chains built in b(nH).
		/// </summary>
		private DC nodeData;
		/// <summary>
		/// Marks the spacer dummies that b(nH) inserts between two nodes of a layer; it is read by
		/// Uw(DH).
		/// </summary>
		private DC dummyNodeMarks;
		/// <summary>
		/// Maps each endpoint of a same-layer edge to its AOh, created lazily in b(nH).
		/// </summary>
		private DC nodeInfos;
		private DC nodeTypes;
		/// <summary>
		/// Maps each same-layer edge to its SideEdgeData; it is filled in a(nH) and read in q(nH).
		/// </summary>
		private pD edgeInfos;
		private SideEdgeComparer comparer;
		/// <summary>
		/// Spacing unit, 20 by default. It scales track numbers into offsets, channel counts into
		/// reserved layer space, and the width of spacer dummies.
		/// </summary>
		internal double bys;
		private DC supportData;
		private Ds edgeDataProvider;
		private DD edgeData;
		private DD edgeIds;
		/// <summary>
		/// Paired with the edge id from edgeIds and stored in supportData for the helper node
		/// placed one layer below the edge.
		/// </summary>
		internal const string byu="LowerSameLayerEdgeSupport";
		internal const string byv="UpperSameLayerEdgeSupport";
		private double distance;
		/// <summary>
		/// When non-null, this map is the only source of source constraints that r(Dp) reads, and
		/// b(nH) writes the side it picks back into it.
		/// </summary>
		private Ds sourcePortConstraints;
		private Ds targetPortConstraints;
		private bool optimizeSides;
		/// <summary>
		/// Only stores the shared maps. The support and edge maps come later through
		/// I(DC,DD,Ds,DD), and side optimisation through a(bool).
		/// </summary>
		internal nDM(pn layoutGraph,DC typeMap,DC layerMap,nH layerList,DC dataMap,Ds edgeMap,Ds sourceConstraints,Ds targetConstraints){
		bys=20;
		edgePaths=new ps();
		nodeTypes=typeMap;
		graph=layoutGraph;
		K=layerList;
		layerIds=layerMap;
		nodeData=dataMap;
		sourcePortConstraints=sourceConstraints;
		targetPortConstraints=targetConstraints;
	}
	
	/// <summary>
	/// Enables the branch in b(nH) that chooses a top or bottom side by counting along the
	/// neighbour chain. That branch also needs both constraint maps to be non-null.
	/// </summary>
	public void a(bool enabled){
		optimizeSides=enabled;
	}
	
	public void I(DC supportMap,DD dataMap,Ds edgeMap,DD idMap){
		supportData=supportMap;
		edgeDataProvider=edgeMap;
		edgeData=dataMap;
		edgeIds=idMap;
	}
	
	public void b(double value){
		bys=value;
	}
	
	/// <summary>
	/// Guard for every later phase: true only after I() has found at least one edge with both ends
	/// in the same layer.
	/// </summary>
	public bool d(){
		return byn!=null&&byn.i>0;
	}
	
	/// <summary>
	/// Scans every graph edge once. An edge goes into a new byn when its source (d) and target (A)
	/// have equal layer ids, and is then passed to graph.z, so the later phases see the graph
	/// without it.
	/// </summary>
	public void I(){
		byn=new De();
		Di edges=graph.EC();
		while (edges.r) {
			Dp edge=edges.T;
			if (layerIds.R(edge.d)==layerIds.R(edge.A)) {
				byn.g(edge);
				graph.z(edge);
			}
			edges.e();
		}
	}
	
	/// <summary>
	/// Walks byn in list order, passing each edge to graph.nf and calling Dp on graph.nQ for that
	/// edge.
	/// </summary>
	public void G(){
		if (!d()) {
			return;
		}
		nC cell=((nH)byn).E;
		while (cell!=null) {
			graph.nf((Dp)cell.I);
			graph.nQ(cell.I).Dp();
			cell=cell.h();
		}
	}
	
	public De b(){
		return byn;
	}
	
	/// <summary>
	/// Returns the new layer count. For an edge in layer L, the lower helper goes to L+1 with edges
	/// from both endpoints into it, and the upper helper goes to L-1 with edges from it to both
	/// endpoints. The helpers are kept in M so Uw(nH) can find them.
	/// </summary>
	public int a(int layerCount){
		if (!d()) {
			return layerCount;
		}
		M=new DO();
		int minLayer=0;
		int maxLayer=layerCount-1;
		nC cell=((nH)byn).E;
		while (cell!=null) {
			Dp edge=(Dp)cell.I;
			sj sourceConstraint=r(edge);
			sj targetConstraint=P(edge);
			DH source=edge.d;
			DH target=edge.A;
			// The result is not used here; b(nH) calls the same test again for each edge.
			ResolveSide(sourceConstraint,targetConstraint);
			DH lowerDummy=graph.F();
			if (supportData!=null) {
				supportData.U(lowerDummy,zaldaNia.jalsaTro.Algorithms.Util.Tuple.I(byu,edgeIds.l(edge)));
			}
			// Both helpers get the same node type and a 1 by 1 size.
			nodeTypes.U(lowerDummy,we.auc);
			graph.o(lowerDummy,1,1);
			int layer=layerIds.R(source);
			layerIds.g(lowerDummy,layer+1);
			graph.U(source,lowerDummy);
			graph.U(target,lowerDummy);
			M.Add(lowerDummy);
			DH upperDummy=graph.F();
			nodeTypes.U(upperDummy,we.auc);
			if (supportData!=null) {
				supportData.U(upperDummy,zaldaNia.jalsaTro.Algorithms.Util.Tuple.I(byv,edgeIds.l(edge)));
			}
			graph.o(upperDummy,1,1);
			layerIds.g(upperDummy,layer-1);
			graph.U(upperDummy,source);
			graph.U(upperDummy,target);
			M.Add(upperDummy);
			minLayer=niH.b(minLayer,layer-1,284,'ņ');
			maxLayer=HQ.u(maxLayer,layer+1,56,43);
			cell=cell.h();
		}
		// An upper helper below layer 0 needs room at the front. For example, with minLayer at -2,
		// K.R is called for 1 and then 2, every node's layer id grows by 2, and maxLayer grows by
		// 2.
		if (minLayer<0) {
			int index=-1;
			while (index>=minLayer) {
				K.R(zaldaNia.jalsaTro.Algorithms.Util.Tuple.I("UpperSameLayerEdgeLayer",(object)(-index)));
				index--;
			}
			DM nodes=graph.Eu();
			while (nodes.r) {
				layerIds.g(nodes.c,layerIds.R(nodes.c)-minLayer);
				nodes.e();
			}
			maxLayer-=minLayer;
		}
		// Pads K so that it has at least one entry per layer; the appended entries are numbered
		// from 1.
		layerCount=maxLayer+1;
		int count=1;
		while (K.i<layerCount) {
			K.U(zaldaNia.jalsaTro.Algorithms.Util.Tuple.I("LowerSameLayerEdgeLayer",(object)count++));
		}
		return layerCount;
	}
	
	/// <summary>
	/// Default side preference, used before any counting: true when the source constraint has g
	/// set, or when the source has e, U or H set and the target has g set.
	/// </summary>
	private bool ResolveSide(sj sourceConstraint,sj targetConstraint){
		if (sourceConstraint.g) {
			return true;
		}
		if (sourceConstraint.e||sourceConstraint.U||sourceConstraint.H) {
			return targetConstraint.g;
		}
		return false;
	}
	
	/// <summary>
	/// Looks up the source-end constraint. When sourcePortConstraints is set, the graph's iB.q
	/// provider is never consulted, even for an edge missing from the map. With no entry anywhere,
	/// the result is sj.m(default(sK), false).
	/// </summary>
	internal sj r(Dp edge){
		if (sourcePortConstraints!=null) {
			sj constraint=(sj)sourcePortConstraints.l(edge);
			if (constraint!=null) {
				return constraint;
			}
			return sj.m(default(sK),false);
		}
		DD provider=graph.nO(iB.q);
		if (provider!=null) {
			sj constraint=(sj)provider.l(edge);
			if (constraint!=null) {
				return constraint;
			}
		}
		return sj.m(default(sK),false);
	}
	
	/// <summary>
	/// The target-end counterpart of r(Dp). It reads targetPortConstraints or the graph's iB.n
	/// provider, with the same fallback.
	/// </summary>
	internal sj P(Dp edge){
		if (targetPortConstraints!=null) {
			sj constraint=(sj)targetPortConstraints.l(edge);
			if (constraint!=null) {
				return constraint;
			}
			return sj.m(default(sK),false);
		}
		DD provider=graph.nO(iB.n);
		if (provider!=null) {
			sj constraint=(sj)provider.l(edge);
			if (constraint!=null) {
				return constraint;
			}
		}
		return sj.m(default(sK),false);
	}
	
	/// <summary>
	/// Runs only when a(int) created helpers. Once they are passed to graph.r, every layer drops
	/// the entries that graph.np rejects.
	/// </summary>
	public void Uw(nH layers){
		if (!d()) {
			return;
		}
		if (M==null) {
			return;
		}
		if (M.S) {
			return;
		}
		for (nC cell=M.E;cell!=null;cell=cell.h()) {
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).r((DH)cell.I);
		}
		for (nC layerCell=layers.E;layerCell!=null;layerCell=layerCell.h()) {
			DO layer=(DO)layerCell.I;
			nC nodeCell=layer.E;
			while (nodeCell!=null) {
				if (!graph.np((DH)nodeCell.I)) {
					layer.m(nodeCell);
				}
				nodeCell=nodeCell.h();
			}
		}
		// An empty layer at the end goes, together with the last entry of K, so the two lists stay
		// aligned.
		if (((nH)layers.o).S) {
			layers.m(layers.w);
			K.m(K.w);
		}
		// An empty layer at the front also shifts every index down by one, so all layer ids are
		// rewritten from 0 in list order.
		if (((nH)layers.I).S) {
			layers.m(layers.E);
			K.m(K.E);
			int index=0;
			for (nC cell=layers.E;cell!=null;cell=cell.h()) {
				DO layer=(DO)cell.I;
				System.Nullable<int> id=new System.Nullable<int>(index);
				for (nC nodeCell=layer.E;nodeCell!=null;nodeCell=nodeCell.h()) {
					layerIds.U(nodeCell.I,(object)id);
				}
				index++;
			}
		}
	}
	
	/// <summary>
	/// Needs the layers in their final order, because both the positions and the neighbour chains
	/// come from list order. For each same-layer edge it picks a side index for each end and files
	/// the edge in the AOh lists of both endpoints.
	/// </summary>
	internal void b(nH layers){
		if (!d()) {
			return;
		}
		nodeInfos=graph.EX();
		DC predecessors= pQ.k(new DH[graph.Q]);
		DC positions= pQ.x(new int[graph.Q]);
		for (nC layerCell=layers.E;layerCell!=null;layerCell=layerCell.h()) {
			DO layer=(DO)layerCell.I;
			int position=0;
			nC nodeCell=layer.E;
			// Gives each node its index within its own layer; later steps compare these to tell
			// left from right.
			while (nodeCell!=null) {
				positions.g(nodeCell.I,position);
				nodeCell=nodeCell.h();
				position++;
			}
		}
		for (nC layerCell=layers.E;layerCell!=null;layerCell=layerCell.h()) {
			DO layer=(DO)layerCell.I;
			DM nodes=layer.P();
			// Leading nodes that have nodeData are skipped. The first node without nodeData starts
			// the chain, and each later node without nodeData gets the previous such node as its
			// predecessor. If every node has nodeData, nothing is recorded.
			if (nodes.r) {
				DH previous=nodes.c;
				while (nodes.r) {
					previous=nodes.c;
					if (nodeData.l(previous)==null) {
						break;
					}
					nodes.e();
				}
				if (nodes.r) {
					nodes.e();
					while (nodes.r) {
						DH node=nodes.c;
						if (nodeData.l(node)==null) {
							predecessors.U(node,previous);
							previous=node;
						}
						nodes.e();
					}
				}
			}
		}
		for (nC cell=((nH)byn).E;cell!=null;cell=cell.h()) {
			Dp edge=(Dp)cell.I;
			sj sourceConstraint=r(edge);
			sj targetConstraint=P(edge);
			bool preferred=ResolveSide(sourceConstraint,targetConstraint);
			AOh sourceInfo=(AOh)nodeInfos.l(edge.d);
			if (sourceInfo==null) {
				sourceInfo=new AOh(graph.nU(edge.d));
				nodeInfos.U(edge.d,sourceInfo);
			}
			AOh targetInfo=(AOh)nodeInfos.l(edge.A);
			if (targetInfo==null) {
				targetInfo=new AOh(graph.nU(edge.A));
				nodeInfos.U(edge.A,targetInfo);
			}
			// Adjacent means one endpoint is the other's chain predecessor, so no chain node lies
			// between them.
			bool adjacent=predecessors.l(edge.d)==(object)edge.A||predecessors.l(edge.A)==(object)edge.d;
			bool leftToRight=positions.R(edge.d)<positions.R(edge.A);
			bool direct;
			if (leftToRight) {
				// A direct connection needs adjacent ends whose constraints are 0 or point at each
				// other. When the source is on the left, that is sK.s at the source and sK.m at
				// the target; the reverse order swaps them.
				direct=adjacent&&(sourceConstraint.P==0||sourceConstraint.P==sK.s)&&(targetConstraint.P==0||targetConstraint.P==sK.m);
			}
			else {
				direct=adjacent&&(sourceConstraint.P==0||sourceConstraint.P==sK.m)&&(targetConstraint.P==0||targetConstraint.P==sK.s);
			}
			int sourceSide;
			int targetSide;
			// With && binding tighter than ||, this branch runs in two cases. One is the optional
			// counting case: side optimisation on, ends not adjacent, both maps set, and at least
			// one end unconstrained. The other is when both ends are constrained to sK.s or sK.m.
			if (optimizeSides&&!adjacent&&sourcePortConstraints!=null&&targetPortConstraints!=null&&(sourceConstraint.P==0||targetConstraint.P==0)||(sourceConstraint.P==sK.s||sourceConstraint.P==sK.m)&&(targetConstraint.P==sK.s||targetConstraint.P==sK.m)) {
				int outSum=0;
				int inSum=0;
				// The walk follows predecessors from the right-hand end toward the left-hand end,
				// summing w and H over the nodes it passes. Where the endpoint's constraint is
				// sK.s or sK.m, that choice decides whether the walk starts at the endpoint itself
				// or at its predecessor, and the same holds for where it stops.
				DH current;
				DH end;
				if (leftToRight) {
					if (targetConstraint.P==sK.s) {
						current=edge.A;
					}
					else {
						current=(DH)predecessors.l(edge.A);
					}
					if (sourceConstraint.P==sK.m) {
						end=(DH)predecessors.l(edge.d);
					}
					else {
						end=edge.d;
					}
				}
				else {
					if (sourceConstraint.P==sK.s) {
						current=edge.d;
					}
					else {
						current=(DH)predecessors.l(edge.d);
					}
					if (targetConstraint.P==sK.m) {
						end=(DH)predecessors.l(edge.A);
					}
					else {
						end=edge.A;
					}
				}
				while ((object)current!=(object)end) {
					outSum+=current.w;
					inSum+=current.H;
					current=(DH)predecessors.l(current);
				}
				// preferred picks side 2 over side 0. For example, sums of w=5 and H=3 give
				// preferred=true.
				preferred=inSum<outSum;
				if (sourceConstraint.P==0) {
					if (inSum==outSum) {
						preferred=targetConstraint.P==sK.P;
					}
					sourceSide=preferred?2:0;
					// Writing the chosen side back means later calls to r(Dp) in the comparer and
					// in AddSegments see the fixed side rather than 0.
					sourcePortConstraints.U(edge,sj.I(preferred?sK.P:sK.u));
				}
				else {
					sourceSide=wz.u((sbyte)sourceConstraint.P,direct?(leftToRight?1:3):(preferred?2:0));
				}
				if (targetConstraint.P==0) {
					// A target left unconstrained follows the source when the source is sK.u or
					// sK.P, so both ends use the same top or bottom side.
					if (sourceConstraint.P==sK.u) {
						preferred=false;
					}
					else if (sourceConstraint.P==sK.P) {
						preferred=true;
					}
					targetSide=preferred?2:0;
					targetPortConstraints.U(edge,sj.I(preferred?sK.P:sK.u));
				}
				else {
					targetSide=wz.u((sbyte)targetConstraint.P,direct?(leftToRight?3:1):(preferred?2:0));
				}
			}
			else {
				// With a constraint present, wz.u is given the constraint and a default. The
				// default is side 1 for the source and 3 for the target when the connection is
				// direct and the source is on the left, mirrored otherwise, and 2 or 0 by
				// preferred when not direct.
				sourceSide=wz.u((sbyte)sourceConstraint.P,direct?(leftToRight?1:3):(preferred?2:0));
				targetSide=wz.u((sbyte)targetConstraint.P,direct?(leftToRight?3:1):(preferred?2:0));
			}
			// True only for the pair {0,2}. Checking the four kinds of pair: 0 and 2 give xor 2
			// and or 2; 1 and 3 give or 3; equal sides give xor 0.
			bool opposite=(sourceSide^targetSide)==2&&(sourceSide|targetSide)==2;
			if (opposite) {
				if (leftToRight) {
					targetInfo.V[1]++;
					targetInfo.B[targetSide==0?0:3]++;
				}
				else {
					targetInfo.V[0]++;
					targetInfo.B[targetSide==0?1:2]++;
				}
			}
			// The last argument tells whether the other endpoint lies to the left. That is the
			// target for the source end when the source is right of it, and the source for the
			// target end when the source is on the left.
			AddToSide(sourceInfo,edge,sourceSide,direct&&(sourceSide&1)==1,preferred,!leftToRight);
			AddToSide(targetInfo,edge,targetSide,direct&&(targetSide&1)==1,preferred,leftToRight);
		}
		comparer=new SideEdgeComparer(this,positions);
		dummyNodeMarks=graph.EX();
		int layerIndex=0;
		nC layerCursor=layers.E;
		while (layerCursor!=null) {
			DO layer=(DO)layerCursor.I;
			// Starts at each layer's second node, since only a node with a left neighbour can
			// carry a spacer. A spacer is made only for nodes whose direct side-3 list is
			// non-empty.
			for (nC nodeCell=layer.E.h();nodeCell!=null;nodeCell=nodeCell.h()) {
				DH node=(DH)nodeCell.I;
				DH previousNode=(DH)nodeCell.F().I;
				AOh info=a(node);
				a(previousNode);
				if (info!=null) {
					De sideEdges=info.o(3).t;
					if (sideEdges.i>0) {
						DH dummy=graph.F();
						info.Y[1]=dummy;
						int edgeCount=sideEdges.i;
						layerIds.g(dummy,layerIndex);
						layer.E((object)dummy,nodeCell);
						// The width fits the edges plus the widest label. For example, with
						// bys=20, three edges and no labels it is 40+40=80; q(nH) later uses this
						// minus 2*bys as its track range.
						graph.o(dummy,2*bys+bys*(edgeCount-1)+MaxLabelWidth(sideEdges),0.5);
						dummyNodeMarks.Q(dummy,true);
					}
				}
			}
			layerCursor=layerCursor.h();
			layerIndex++;
		}
	}
	
	internal void k(DH node,AOh info){
		comparer.Configure(node,0);
		info.Y(0).t.S(comparer);
		comparer.Configure(node,2);
		info.I(0).t.S(comparer);
		comparer.Configure(node,3);
		info.Y(1).t.S(comparer);
		comparer.Configure(node,5);
		info.I(1).t.S(comparer);
		comparer.Configure(node,6);
		info.Y(2).t.S(comparer);
		comparer.Configure(node,8);
		info.I(2).t.S(comparer);
		comparer.Configure(node,9);
		info.Y(3).t.S(comparer);
		comparer.Configure(node,11);
		info.I(3).t.S(comparer);
		((nH)info.o(3).t).h();
	}
	
	/// <summary>
	/// A direct edge goes to o(side). Otherwise, the top and bottom sides split by where the other
	/// endpoint lies, mirrored between side 0 and side 2. The lateral sides split by preferred,
	/// mirrored between side 1 and side 3. Side values outside 0 to 3 file nothing.
	/// </summary>
	private void AddToSide(AOh info,Dp edge,int side,bool direct,bool preferred,bool otherOnLeft){
		if (direct) {
			info.o(side).t.Add(edge);
			return;
		}
		switch (side) {
			case 0:
				if (otherOnLeft) {
					info.Y(0).t.Add(edge);
				}
				else {
					info.I(0).t.Add(edge);
				}
				break;
			case 1:
				if (preferred) {
					info.I(1).t.Add(edge);
				}
				else {
					info.Y(1).t.Add(edge);
				}
				break;
			case 2:
				if (otherOnLeft) {
					info.I(2).t.Add(edge);
				}
				else {
					info.Y(2).t.Add(edge);
				}
				break;
			case 3:
				if (preferred) {
					info.Y(3).t.Add(edge);
				}
				else {
					info.I(3).t.Add(edge);
				}
				break;
		}
	}
	
	/// <summary>
	/// Folds each edge's label width into a running value through nfM.l, starting at 0, so an empty
	/// list yields 0.
	/// </summary>
	private double MaxLabelWidth(De edges){
		double width=0;
		Di cursor=edges.u();
		while (cursor.r) {
			width=nfM.l(width,GetLabelWidth(cursor.T),'Ɋ',636);
			cursor.e();
		}
		return width;
	}
	
	/// <summary>
	/// Adds label widths with a gap of 10 between labels. For example, two labels of 30 and 40 give
	/// 30+40+10=80; no provider or no labels give 0.
	/// </summary>
	private double GetLabelWidth(Dp edge){
		OK[] labels=GetLabels(edge);
		if (labels!=null&&labels.Length!=0) {
			double width=0;
			for (int index=0;index<labels.Length;index++) {
				width+=labels[index].S.v;
			}
			width+=10*(labels.Length-1);
			return width;
		}
		return 0;
	}
	
	private OK[] GetLabels(Dp edge){
		DD provider=graph.nO(Oz.G);
		if (provider==null) {
			return null;
		}
		return (OK[])provider.l(edge);
	}
	
	/// <summary>
	/// False until b(nH) creates the marks and again after Y() releases them.
	/// </summary>
	internal bool Uw(DH node){
		if (dummyNodeMarks==null) {
			return false;
		}
		return dummyNodeMarks.K(node);
	}
	
	internal bool b(DH node){
		return nodeInfos!=null&&nodeInfos.l(node)!=null;
	}
	
	internal AOh a(DH node){
		if (nodeInfos==null) {
			return null;
		}
		return (AOh)nodeInfos.l(node);
	}
	
	/// <summary>
	/// Creates the record on first use. StoreSourcePoints and AssignSlots call this for every
	/// listed edge, so the later lookups with nX find an entry.
	/// </summary>
	private SideEdgeData GetEdgeInfo(Dp edge){
		SideEdgeData info=(SideEdgeData)edgeInfos.nX((object)edge);
		if (info==null) {
			info=new SideEdgeData();
			edgeInfos.B(edge,info);
		}
		return info;
	}
	
	/// <summary>
	/// The first pass over a layer gives slots to the lateral-side ends and stores each edge's
	/// starting point. The second pass needs those stored points to add each edge's segment at its
	/// target end, so the passes cannot be merged. Segments then go into a shared top or bottom
	/// channel.
	/// </summary>
	public void a(nH layers){
		if (!d()) {
			return;
		}
		edgeInfos=new ps();
		OM topChannel=new OM(0,0);
		OM bottomChannel=new OM(0,0);
		for (nC layerCell=layers.E;layerCell!=null;layerCell=layerCell.h()) {
			wz.Xr layer=(wz.Xr)layerCell.I;
			DO nodes=layer.u;
			topChannel.d(layer.L-100000,layer.L-90000,(Oe)1);
			bottomChannel.d(layer.I+90000,layer.I+100000,(Oe)1);
			pD points=new ps();
			for (nC nodeCell=nodes.E;nodeCell!=null;nodeCell=nodeCell.h()) {
				DH node=(DH)nodeCell.I;
				AOh info=a(node);
				if (info==null) {
					continue;
				}
				info.OU(graph.nU(node));
				AssignSlots(node,info.Y(1),points);
				AssignSlots(node,info.I(1),points);
				AssignSlots(node,info.Y(3),points);
				AssignSlots(node,info.I(3),points);
				StoreSourcePoints(node,info.Y(0),points);
				StoreSourcePoints(node,info.o(0),points);
				StoreSourcePoints(node,info.I(0),points);
				StoreSourcePoints(node,info.Y(2),points);
				StoreSourcePoints(node,info.o(2),points);
				StoreSourcePoints(node,info.I(2),points);
			}
			for (nC nodeCell=nodes.E;nodeCell!=null;nodeCell=nodeCell.h()) {
				DH node=(DH)nodeCell.I;
				AOh info=a(node);
				if (info==null) {
					continue;
				}
				pj box=graph.nU(node);
				AddSideSegments(node,info.Y(1),points,topChannel);
				AddSideSegments(node,info.I(1),points,bottomChannel);
				AddSideSegments(node,info.Y(3),points,bottomChannel);
				AddSideSegments(node,info.I(3),points,topChannel);
				AddSegments(node,info,info.Y(0),points,topChannel,bottomChannel,2,3,box);
				AddSegments(node,info,info.o(0),points,topChannel,bottomChannel,2,1,box);
				AddSegments(node,info,info.I(0),points,topChannel,bottomChannel,2,1,box);
				AddSegments(node,info,info.Y(2),points,bottomChannel,topChannel,1,1,box);
				AddSegments(node,info,info.o(2),points,bottomChannel,topChannel,1,1,box);
				AddSegments(node,info,info.I(2),points,bottomChannel,topChannel,1,3,box);
			}
			// After o() runs, a channel count M above zero reserves bys*M of space above (N) or
			// below (J) the layer. Each edge's q result becomes its track in Tracks[0] for the top
			// channel or Tracks[1] for the bottom channel.
			topChannel.o();
			bottomChannel.o();
			if (topChannel.M>0) {
				layer.N=bys*topChannel.M;
			}
			if (bottomChannel.M>0) {
				layer.J=bys*bottomChannel.M;
			}
			DV topEdges=topChannel.I();
			while (topEdges.J) {
				Dp edge=(Dp)topEdges.i();
				SideEdgeData edgeInfo=(SideEdgeData)edgeInfos.nX((object)edge);
				edgeInfo.Tracks[0]=topChannel.q((object)edge);
			}
			DV bottomEdges=bottomChannel.I();
			while (bottomEdges.J) {
				Dp edge=(Dp)bottomEdges.i();
				SideEdgeData edgeInfo=(SideEdgeData)edgeInfos.nX((object)edge);
				edgeInfo.Tracks[1]=bottomChannel.q((object)edge);
			}
		}
	}
	
	/// <summary>
	/// Registers a SideEdgeData for every edge on the list. Only at the source end does it record
	/// the source point as the segment start.
	/// </summary>
	private void StoreSourcePoints(DH node,wz.XO side,pD points){
		for (nC cell=((nH)side.t).E;cell!=null;cell=cell.h()) {
			Dp edge=(Dp)cell.I;
			GetEdgeInfo(edge);
			if ((object)node==(object)edge.A) {
				continue;
			}
			points.B(edge,graph.nr(edge));
		}
	}
	
	/// <summary>
	/// Each end draws its own value from side.q(). A source end also gets a start point whose x
	/// comes from side.L at its slot and whose y comes from the source point.
	/// </summary>
	private void AssignSlots(DH node,wz.XO side,pD points){
		for (nC cell=((nH)side.t).E;cell!=null;cell=cell.h()) {
			Dp edge=(Dp)cell.I;
			SideEdgeData info=GetEdgeInfo(edge);
			if ((object)node==(object)edge.A) {
				info.TargetSlot=side.q();
			}
			else {
				double x=side.L(0,info.SourceSlot=side.q());
				ni sourcePoint=graph.nr(edge);
				points.B(edge,new ni(x,sourcePoint.bd));
			}
		}
	}
	
	/// <summary>
	/// Runs at the target end only. It adds a segment from the stored start to the target slot's x
	/// at the target box's w coordinate.
	/// </summary>
	private void AddSideSegments(DH node,wz.XO side,pD points,OM channel){
		for (nC cell=((nH)side.t).E;cell!=null;cell=cell.h()) {
			Dp edge=(Dp)cell.I;
			if ((object)node==(object)edge.d) {
				continue;
			}
			SideEdgeData info=(SideEdgeData)edgeInfos.nX((object)edge);
			graph.nb(edge);
			ni start=(ni)points.nX((object)edge);
			r(edge);
			pj targetBox=graph.nU(edge.A);
			ni end=new ni(side.L(0,info.TargetSlot),targetBox.w);
			channel.A((object)edge,start,end);
		}
	}
	
	/// <summary>
	/// When the source constraint equals constrainedSide, the edge leaves on the opposite side. The
	/// segment then goes to otherChannel and ends on the target's targetSide list. Offset keeps
	/// that end's x relative to box.E, and TargetSlot is taken from this side.
	/// </summary>
	private void AddSegments(DH node,AOh info,wz.XO side,pD points,OM channel,OM otherChannel,sbyte constrainedSide,int targetSide,pj box){
		for (nC cell=((nH)side.t).E;cell!=null;cell=cell.h()) {
			Dp edge=(Dp)cell.I;
			if ((object)node==(object)edge.d) {
				continue;
			}
			SideEdgeData edgeInfo=(SideEdgeData)edgeInfos.nX((object)edge);
			ni targetPoint=graph.nb(edge);
			ni start=(ni)points.nX((object)edge);
			sj constraint=r(edge);
			if ((sbyte)constraint.P==constrainedSide) {
				ni end=new ni(info.o(targetSide).L(0,info.OU(targetSide)) , box.w);
				edgeInfo.Offset=end.bc - box.E;
				edgeInfo.TargetSlot=side.q();
				otherChannel.A((object)edge,start,end);
			}
			else {
				channel.A((object)edge,start,targetPoint);
			}
		}
	}
	
	/// <summary>
	/// Creates the point list on first use; edgePaths is cleared per layer in q(nH).
	/// </summary>
	private nH GetPath(Dp edge){
		nH path=(nH)edgePaths.nX((object)edge);
		if (path==null) {
			path=new nH();
			edgePaths.B(edge,path);
		}
		return path;
	}
	
	/// <summary>
	/// Track numbers from a(nH) become y offsets from each layer's top (L - N) or from bys below
	/// its bottom (I). Paths are gathered per layer, and each one replaces the graph's points for
	/// its edge.
	/// </summary>
	internal void q(nH layers){
		if (!d()) {
			return;
		}
		OM channel=new OM(0,0);
		for (nC layerCell=layers.E;layerCell!=null;layerCell=layerCell.h()) {
			wz.Xr layer=(wz.Xr)layerCell.I;
			DO nodes=layer.u;
			double top=layer.L-layer.N;
			double bottom=layer.I+bys;
			edgePaths.nw();
			for (nC nodeCell=nodes.E;nodeCell!=null;nodeCell=nodeCell.h()) {
				DH node=(DH)nodeCell.I;
				AOh info=a(node);
				if (info==null) {
					continue;
				}
				info.OU(graph.nU(node));
				RouteSlotEdges(node,info.Y(1),top,0);
				RouteSlotEdges(node,info.I(1),bottom,1);
				RouteSlotEdges(node,info.Y(3),bottom,1);
				RouteSlotEdges(node,info.I(3),top,0);
				RouteEdges(node,info.Y(0),(sbyte)2,top,0);
				RouteEdges(node,info.o(0),(sbyte)2,top,0);
				RouteEdges(node,info.I(0),(sbyte)2,top,0);
				RouteEdges(node,info.Y(2),(sbyte)1,bottom,1);
				RouteEdges(node,info.o(2),(sbyte)1,bottom,1);
				RouteEdges(node,info.I(2),(sbyte)1,bottom,1);
			}
			DV paths=((Dy)edgePaths.ny()).n();
			while (paths.J) {
				Vn entry=(Vn)paths.i();
				se path=graph.nQ(entry.Y);
				path.Dp();
				for (nC pointCell=((nH)entry.p).E;pointCell!=null;pointCell=pointCell.h()) {
					ni point=(ni)pointCell.I;
					path.nn(point.bc,point.bd);
				}
			}
			for (nC nodeCell=nodes.E;nodeCell!=null;nodeCell=nodeCell.h()) {
				DH node=(DH)nodeCell.I;
				AOh info=a(node);
				if (info==null) {
					continue;
				}
				if (info.Y[1]==null) {
					continue;
				}
				DH dummy=info.Y[1];
				// The range leaves a margin of bys at each end of the spacer. An edge gets a
				// vertical track there only if its two end points have different b_ values.
				double start=graph.G(dummy)+bys;
				double length=graph.I(dummy)-2*bys;
				channel.d(start,start+length,default(Oe));
				for (nC edgeCell=((nH)info.o(3).t).E;edgeCell!=null;edgeCell=edgeCell.h()) {
					Dp edge=(Dp)edgeCell.I;
					ni sourcePoint=graph.nr(edge);
					ni targetPoint=graph.nb(edge);
					if (sourcePoint.b_!=targetPoint.b_) {
						channel.A((object)edge,sourcePoint,targetPoint);
					}
				}
				channel.o();
				for (nC edgeCell=((nH)info.o(3).t).E;edgeCell!=null;edgeCell=edgeCell.h()) {
					Dp edge=(Dp)edgeCell.I;
					ni sourcePoint=graph.nr(edge);
					ni targetPoint=graph.nb(edge);
					if (sourcePoint.b_!=targetPoint.b_) {
						double x=channel.L(edge);
						graph.nQ(edge).nn(x,sourcePoint.b_);
						graph.nQ(edge).nn(x,targetPoint.b_);
					}
				}
				((zaldaNia.jalsaTro.Algorithms.Graph)graph).r(dummy);
				nodes.m(nodeCell.F());
			}
		}
		edgePaths.nw();
	}
	
	/// <summary>
	/// Source-end points go in through R and target-end points through Add. When Tw.d does not
	/// accept Offset, the target end takes its y from side.P at TargetSlot and gets an extra point
	/// at x = target box E + Offset.
	/// </summary>
	private void RouteEdges(DH node,wz.XO side,sbyte constrainedSide,double y,int trackIndex){
		for (nC cell=((nH)side.t).E;cell!=null;cell=cell.h()) {
			Dp edge=(Dp)cell.I;
			SideEdgeData info=(SideEdgeData)edgeInfos.nX((object)edge);
			nH path=GetPath(edge);
			double trackY=y+info.Tracks[trackIndex]*bys;
			if ((object)edge.d!=(object)node) {
				ni targetPoint=graph.nb(edge);
				if (!Tw.d(info.Offset,'ɉ',574)) {
					double x=graph.nU(edge.A).E+info.Offset;
					trackY=side.P(0,info.TargetSlot);
					path.Add(new ni(x,trackY));
				}
				path.Add(new ni(targetPoint.bc,trackY));
			}
			else {
				ni sourcePoint=graph.nr(edge);
				if (!Tw.d(info.Offset,'Ͷ',769)) {
					double x=graph.nU(edge.A).E+info.Offset;
					path.R(new ni(x,trackY));
				}
				path.R(new ni(sourcePoint.bc,trackY));
			}
		}
	}
	
	/// <summary>
	/// Adds a vertical run at the slot's x, from the edge's track down or up to the y of its port
	/// point.
	/// </summary>
	private void RouteSlotEdges(DH node,wz.XO side,double y,int trackIndex){
		for (nC cell=((nH)side.t).E;cell!=null;cell=cell.h()) {
			Dp edge=(Dp)cell.I;
			SideEdgeData info=(SideEdgeData)edgeInfos.nX((object)edge);
			nH path=GetPath(edge);
			double trackY=y+info.Tracks[trackIndex]*bys;
			if ((object)edge.d!=(object)node) {
				double x=side.L(0,info.TargetSlot);
				ni targetPoint=graph.nb(edge);
				path.U(new ni(x,trackY));
				path.U(new ni(x,targetPoint.bd));
			}
			else {
				double x=side.L(0,info.SourceSlot);
				ni sourcePoint=graph.nr(edge);
				path.R(new ni(x,trackY));
				path.R(new ni(x,sourcePoint.bd));
			}
		}
	}
	
	/// <summary>
	/// Hands nodeInfos and dummyNodeMarks back to the graph through nk. byn, edgePaths and the
	/// layer maps stay.
	/// </summary>
	internal void Y(){
		comparer=null;
		edgeInfos=null;
		edgeIds=null;
		edgeData=null;
		supportData=null;
		edgeDataProvider=null;
		sourcePortConstraints=null;
		targetPortConstraints=null;
		if (nodeInfos!=null) {
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(nodeInfos);
			nodeInfos=null;
		}
		if (dummyNodeMarks!=null) {
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(dummyNodeMarks);
			dummyNodeMarks=null;
		}
		}
	
	public void a(double value){
		distance=value;
	}
	
	/// <summary>
	/// Per-node record. V and B count top and bottom end pairs on opposite sides, by direction, and
	/// Y[1] holds the spacer dummy made in b(nH).
	/// </summary>
	internal sealed class AOh:wz.XY{
		internal int[] V;
		internal int[] B;
		internal DH[] Y;
		public AOh(pj c):base(c){
			V=new int[2];
			B=new int[4];
			Y=new DH[2];
		}
		
	}
	/// <summary>
	/// Orders the edges on one node side so that edges to nearer or farther neighbours, and their
	/// crossings, come out in a fixed sequence. Configure must run before each sort.
	/// </summary>
	internal sealed class SideEdgeComparer:System.Collections.IComparer,nz.AE{
		
		private DH node;
		private int side;
		private int defaultDirection;
		private int nodePosition;
		private bool swapped;
		private bool clockwise;
		private DD positions;
		private readonly nDM owner;
		internal SideEdgeComparer(nDM router,DD positionMap){
			owner=router;
			positions=positionMap;
		}
		
		/// <summary>
		/// Slot 5 gives side 1, clockwise, default direction 2 and not swapped; slot 3 gives side
		/// 1, counter-clockwise, default direction 0. Slots outside the listed cases keep the
		/// previous swapped value.
		/// </summary>
		internal void Configure(DH center,int slot){
			node=center;
			nodePosition=positions.R(node);
			side=slot/3;
			clockwise=slot>3&&slot<11;
			defaultDirection=clockwise?2:0;
			switch (slot) {
				case 2:
				case 6:
				case 9:
				case 11:
					swapped=true;
					break;
				case 0:
				case 3:
				case 5:
				case 8:
					swapped=false;
					break;
			}
		}
		
		public int Compare(object x,object y){
			if (swapped) {
				object temp=y;
				y=x;
				x=temp;
			}
			Dp first=(Dp)x;
			Dp second=(Dp)y;
			DH firstOther;
			int firstDirection;
			ni firstPoint;
			bool firstCrossing;
			// When the configured node is the target, the far end is the source. That end counts
			// as crossing when it sits on the opposite top or bottom side from this list's side.
			if ((object)first.d!=(object)node) {
				firstOther=first.d;
				sj constraint=owner.r(first);
				firstDirection=wz.u((sbyte)constraint.P,defaultDirection);
				firstPoint=owner.graph.nV(first);
				firstCrossing=(side^firstDirection)==2&&(side|firstDirection)==2;
			}
			else {
				firstOther=first.A;
				sj constraint=owner.P(first);
				firstDirection=wz.u((sbyte)constraint.P,defaultDirection);
				firstPoint=owner.graph.nk(first);
				firstCrossing=false;
			}
			DH secondOther;
			int secondDirection;
			ni secondPoint;
			bool secondCrossing;
			if ((object)second.d!=(object)node) {
				secondOther=second.d;
				sj constraint=owner.r(second);
				secondDirection=wz.u((sbyte)constraint.P,defaultDirection);
				secondPoint=owner.graph.nV(second);
				secondCrossing=(side^secondDirection)==2&&(side|secondDirection)==2;
			}
			else {
				secondOther=second.A;
				sj constraint=owner.P(second);
				secondPoint=owner.graph.nk(second);
				secondDirection=wz.u((sbyte)constraint.P,defaultDirection);
				secondCrossing=false;
			}
			int firstPosition=positions.R(firstOther);
			int secondPosition=positions.R(secondOther);
			int order=nz.m(secondPosition,firstPosition);
			if (order!=0) {
				if (secondCrossing==firstCrossing) {
					// With different far nodes, ends on the same crossing status are ranked by a
					// key. Take a node at position 5: position 4 gives 1, position 3 gives 2,
					// position 9 gives MaxValue-9 and position 7 gives MaxValue-7. Left neighbours
					// therefore run nearest first, and right neighbours farthest first.
					firstPosition=firstPosition>=nodePosition?int.MaxValue-firstPosition:nodePosition-firstPosition;
					secondPosition=secondPosition>=nodePosition?int.MaxValue-secondPosition:nodePosition-secondPosition;
					return nz.m(firstPosition,secondPosition);
				}
				return (firstCrossing^swapped)?-1:1;
			}
			if (secondCrossing!=firstCrossing) {
				return (firstCrossing^swapped)?-1:1;
			}
			int direction;
			// Both far ends are the same node here. The reference direction depends on whether
			// that node is right of the centre node.
			if (firstPosition>nodePosition) {
				direction=clockwise?1:2;
			}
			else {
				direction=3;
			}
			return CompareDirections(direction,firstDirection,secondDirection,clockwise,firstPoint,secondPoint);
			}
		
		/// <summary>
		/// Rotates directions so the reference sorts last. Clockwise, values above the reference
		/// drop by 4, so with reference 1 the values 2 and 3 become -2 and -1. Counter-clockwise,
		/// values below it rise by 4. Ties fall back to the point's x or y, chosen by direction.
		/// </summary>
		private int CompareDirections(int reference,int first,int second,bool clockwiseOrder,ni firstPoint,ni secondPoint){
			if (clockwiseOrder) {
				if (first>reference) {
					first-=4;
				}
				if (second>reference) {
					second-=4;
				}
				int result=nz.m(first,second);
				if (result!=0) {
					return result;
				}
				int order;
				switch ((4+first)&3) {
					case 0:
						order=nz.r(secondPoint.bc,firstPoint.bc);
						break;
					case 1:
						order=nz.r(secondPoint.bd,firstPoint.bd);
						break;
					case 2:
						order=nz.r(firstPoint.bc,secondPoint.bc);
						break;
					default:
						order=nz.r(firstPoint.bd,secondPoint.bd);
						break;
				}
				return -order;
			}
			if (first<reference) {
				first+=4;
			}
			if (second<reference) {
				second+=4;
			}
			int difference=nz.m(second,first);
			if (difference!=0) {
				return difference;
			}
			switch ((4+first)&3) {
				case 0:
					return nz.r(secondPoint.bc,firstPoint.bc);
				case 1:
					return nz.r(secondPoint.bd,firstPoint.bd);
				case 2:
					return nz.r(firstPoint.bc,secondPoint.bc);
				default:
					return nz.r(firstPoint.bd,secondPoint.bd);
			}
		}
		
	}
	/// <summary>
	/// Per-edge routing data: the slots on lateral sides, the top and bottom track numbers from
	/// a(nH), and an x offset that stays NaN unless AddSegments sets it.
	/// </summary>
	internal sealed class SideEdgeData{
		
		internal double SourceSlot;
		internal double TargetSlot;
		internal int[] Tracks;
		internal double Offset=double.NaN;
		public SideEdgeData(){
			Tracks=new int[2];
		}
		
	}
}
}
