/*
 * Assigns nodes to layers and records, per layer, a band, an extent and a centre that later
 * queries use to pick a free band for a node. T hides filtered nodes, marked nodes and flagged
 * edges, runs a layerer on the rest, shows the marked nodes again for the sequencer, then fills
 * layerIndex and the per-layer arrays. Both p overloads read that state, so T must run first. The
 * nested classes supply the node data, data provider and layer list through which layerer and
 * sequencer write each node's layer and position.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Resources;
using k;
using T;
using Y;
namespace m {
    internal sealed class eOe {
        /// <summary>
        /// Layer per node, -1 for nodes no layer reached.
        /// </summary>
        private WR layerIndex;
        /// <summary>
        /// layerMin, layerMax and layerCenter only carry meaning where layerUsed is true, which
        /// needs at least one unmarked node in that layer.
        /// </summary>
        private double[] layerMin;
        private double[] layerMax;
        private double[] layerCenter;
        private bool[] layerUsed;
        /// <summary>
        /// layerExtent also counts marked nodes' wu, and p adds it up to skip over unused layers.
        /// </summary>
        private double[] layerExtent;
        /// <summary>
        /// Gap kept between a queried band and its neighbouring layers, and part of the padding in
        /// ComputeBounds.
        /// </summary>
        private double spacing;
        internal eOe(double b){
            spacing=b;
        }
        public void T(TK graph,KK filter){
            layerIndex=TJ.m();
            eJ bounds=graph.Pz();
            WR nodeData=TJ.m();
            WO edgeData=TJ.r();
            Ci provider=new eOe.LayoutDataProvider(nodeData,edgeData);
            WB allNodes=graph.VD();
            while(allNodes.Q){
                WC current=allNodes.f;
                // Every node starts at -1, so nodes never placed in a layer still answer p with
                // -1.
                layerIndex.L(allNodes.f,-1);
                // Each node gets fresh NormalNodeData with null descriptor and lane and the
                // default hint; the layer list later writes layer and position into it through the
                // provider.
                iH data=new eOe.NormalNodeData(null,null,null);
                nodeData.U(current,data);
                allNodes.L();
            }
            CJ layers=new eOe.LayerList(provider);
            WH marked=graph.Pt(eLe.F);
            TU hider=new TU(graph);
            Wp kept=new Wp();
            WB candidates=graph.VD();
            while(candidates.Q){
                WC candidate=candidates.f;
                // Nodes the filter accepts stay hidden while layering and sequencing; marked nodes
                // are hidden for layering only and kept aside to be shown again before sequencing.
                if(filter.RR(candidate)){
                    hider.gJ(candidate);
                }
                else if(marked.O(candidate)){
                    kept.Add(candidate);
                    hider.gJ(candidate);
                }
                candidates.L();
            }
            Wm edges=graph.VA();
            while(edges.Q){
                Wv edge=edges.M;
                // Edges with the m flag are hidden before layering; the same check runs again
                // after hider.w restores the marked nodes, so flagged edges visible then are
                // hidden before sequencing.
                if(edge.m){
                    hider.gJ(edge);
                }
                edges.L();
            }
            CC layerer=new CC();
            layerer.u=30;
            layerer.L(graph,layers,provider);
            hider.w(kept,true);
            Wm remainingEdges=graph.VA();
            while(remainingEdges.Q){
                Wv remaining=remainingEdges.M;
                if(remaining.m){
                    hider.gJ(remaining);
                }
                remainingEdges.L();
            }
            // marked is registered under aN.awg only while the sequencer runs and removed right
            // after.
            graph.j(aN.awg,marked);
            JB sequencer=new JB(new ax());
            sequencer.L(graph,layers,provider);
            graph.rI(aN.awg);
            layerMin=new double[layers.dd()];
            layerMax=new double[layers.dd()];
            layerExtent=new double[layers.dd()];
            layerCenter=new double[layers.dd()];
            layerUsed=new bool[layers.dd()];
            // layerMin starts at bounds.I and layerMax at bounds.u, and each unmarked node folds
            // its ww into layerMin and ww+wu into layerMax.
            for(int index=0;index<layers.dd();index++){
                iK layer=layers.Fg(index);
                layerMin[index]=bounds.I;
                layerMax[index]=bounds.u;
                int nodeCount=0;
                WB layerNodes=layer.w.r();
                while(layerNodes.Q){
                    WC node=layerNodes.f;
                    // Every node in the layer, marked or not, feeds its wu into layerExtent and is
                    // given the layer's index.
                    layerExtent[index]=eWG.L(layerExtent[index],graph.wu(node),104,5);
                    layerIndex.L(node,index);
                    if(!marked.O(node)){
                        nodeCount++;
                        layerCenter[index]+=graph.m(node);
                        layerMin[index]=eTi.m(layerMin[index],graph.ww(node),'\u0005','9');
                        layerMax[index]=eWG.L(layerMax[index],graph.ww(node)+graph.wu(node),865,780);
                        layerExtent[index]=eWG.L(layerExtent[index],layerMax[index]-layerMin[index],157,240);
                    }
                    layerNodes.L();
                }
                // The centre is the mean m of the unmarked nodes, e.g. m values 10 and 30 give 20;
                // a layer holding only marked nodes stays unused with centre 0.
                if(nodeCount>0){
                    layerUsed[index]=true;
                    layerCenter[index]/=nodeCount;
                }
            }
            // hider.fM runs last, after all layer data have been read from the graph.
            hider.fM();
        }
        /// <summary>
        /// Plain lookup into the map filled by T.
        /// </summary>
        public int p(WC b){
            int c=layerIndex.L(b);
            return c;
        }
        /// <summary>
        /// Picks a band for node between the nearest used layers below and above its own, using the
        /// ComputeBounds box edges where no such layer exists; returns null when the node has no
        /// layer.
        /// </summary>
        public WL p(WC node,TK graph,WR filter){
            int layer=layerIndex.L(node);
            if(layer<0){
                return null;
            }
            eJ box=ComputeBounds(graph,node,filter);
            double lower=box.u;
            double lowerCenter=box.u;
            bool hasPrevious=false;
            int previous=layer-1;
            // Walks down to the closest used layer: its max plus spacing becomes the lower edge
            // and its centre the lower centre.
            while(previous>=0){
                if(layerUsed[previous]){
                    lower=layerMax[previous]+spacing;
                    lowerCenter=layerCenter[previous];
                    hasPrevious=true;
                    break;
                }
                previous--;
            }
            double upper=box.I;
            double upperCenter=box.I;
            double shift=0;
            int next=layer+1;
            // Walks up to the closest used layer, summing extent plus spacing of every unused
            // layer passed; if none above is used, shift holds that sum over all layers above.
            while(next<layerUsed.Length){
                if(layerUsed[next]){
                    upper=layerMin[next]-spacing;
                    upperCenter=layerCenter[next];
                    break;
                }
                shift+=(layerExtent[next]+spacing);
                next++;
            }
            // With no used layer below, the whole window moves down by shift, e.g. two unused
            // layers of extent 20 with spacing 10 move it by 60.
            if(!hasPrevious){
                lower-=shift;
                lowerCenter-=shift;
                upper-=shift;
                upperCenter-=shift;
            }
            // Three choices in turn: the gap between neighbouring layers if it exceeds the node's
            // wu, else the gap between their centres if that does, else a band exactly wu tall.
            if(upper-lower>graph.wu(node)){
                return new WL(box.m,lower,box.t,upper-lower);
            }
            if(upperCenter-lowerCenter>graph.wu(node)){
                return new WL(box.m,lowerCenter,box.t,upperCenter-lowerCenter);
            }
            // half centres the band between the two centres: lowerCenter 100, upperCenter 110 and
            // wu 30 give half 10 and the band 90 to 120, centred on 105.
            double half=(lowerCenter-upperCenter+graph.wu(node))*0.5;
            return new WL(box.m,lowerCenter-half,box.t,graph.wu(node));
        }
        /// <summary>
        /// Box around the layouts of all nodes the filter accepts (all of them when filter is
        /// null), padded on each side by spacing, 100 and the node's own size; e.g. x from 0 to 200
        /// with spacing 10 and size.L 40 gives start -150 and width 500.
        /// </summary>
        private eJ ComputeBounds(TK graph,WC node,WH filter){
            WT size=graph.wm(node);
            bool any=false;
            double minX=double.MaxValue;
            double minY=double.MaxValue;
            double maxX=double.MinValue;
            double maxY=double.MinValue;
            WB nodes=graph.VD();
            while(nodes.Q){
                if(filter==null||filter.O(nodes.f)){
                    DW layout=graph.PM(nodes.f);
                    minX=eTi.m(minX,layout.q,'į','ē');
                    minY=eTi.m(minY,layout.C,'Ǽ','ǀ');
                    maxX=eWG.L(maxX,layout.q+layout.O,76,33);
                    maxY=eWG.L(maxY,layout.C+layout.m,240,157);
                    any=true;
                }
                nodes.L();
            }
            if(any){
                return new eJ.pF(minX-spacing-size.L-100,minY-spacing-size.a-100,maxX-minX+2*(spacing+100+size.L),maxY-minY+2*(spacing+100+size.a));
            }
            // With no accepted node the box is just the node's size at the origin.
            return new eJ.pF(0,0,size.L,size.a);
        }
        /// <summary>
        /// Shared storage for layer, position, descriptors and group node; members a plain node has
        /// no use for throw NotSupportedException or return null or 0.
        /// </summary>
        private abstract class NodeDataBase:eOe.IMutableNodeData {
            internal iK layer;
            internal int position;
            internal readonly RG layoutDescriptor;
            internal aJ swimLane;
            internal WC groupNode;
            public abstract iO Type{get;}
            internal NodeDataBase(RG b,aJ c){
                layoutDescriptor=b;
                swimLane=c;
            }
            public virtual aN.Ed IncrementalHint {
             get {
                    return aN.Ed.S;
                }
            }
            public aJ SwimLaneDescriptor {
             get {
                    return swimLane;
                }
            }
            public RG NodeLayoutDescriptor {
             get {
                    return layoutDescriptor;
                }
            }
            public virtual Wv AssociatedEdge {
             get {
                    throw new System.NotSupportedException();
                }
            }
            public virtual void a(Wv b){
                throw new System.NotSupportedException();
            }
            public virtual WC AssociatedNode {
             get {
                    throw new System.NotSupportedException();
                }
            }
            public virtual void a(WC b){
                throw new System.NotSupportedException();
            }
            public virtual int Layer {
             get {
                    // Requires tx to have run, since layer starts null.
                    return layer.c;
                }
            }
            public virtual WC ParentGroupNode {
             get {
                    return null;
                }
            }
            public virtual int Position {
             get {
                    return position;
                }
            }
            public virtual void tx(iK b){
                layer=b;
            }
            public virtual void tS(int b){
                position=b;
            }
            public virtual CJ GroupLayers {
             get {
                    return null;
                }
            }
            public virtual object GroupId {
             get {
                    return null;
                }
            }
            public virtual WC GroupNode {
             get {
                    return groupNode;
                }
            }
            public virtual void tz(WC b){
                groupNode=b;
            }
            public virtual eO FirstSameLayerEdgeCell {
             get {
                    return null;
                }
            }
            public virtual eO LP(Wv b){
                throw new System.NotSupportedException();
            }
            public virtual void Lg(eO b){
                throw new System.NotSupportedException();
            }
            public virtual int dI(){
                return 0;
            }
            public virtual eH Fz(int b){
                return null;
            }
            public virtual eH gz(int b,DW c){
                throw new System.NotSupportedException();
            }
            public virtual void LO(aJ b){
                swimLane=b;
            }
        }
        /// <summary>
        /// Node data for ordinary nodes, adding a lazily created same-layer edge list and up to
        /// four lazily created border entries.
        /// </summary>
        private sealed class NormalNodeData:eOe.NodeDataBase,eOe.IMutableNodeData {
            internal eB sameLayerEdges;
            internal eH[] borders;
            internal readonly aN.Ed hint;
            internal NormalNodeData(RG b,aJ c,aN.Ed d):base (b,c){
                // A null hint falls back to aN.Ed.S, the same value the base class reports.
                if(d==null){
                    d=aN.Ed.S;
                }
                hint=d;
            }
            public override aN.Ed IncrementalHint {
             get {
                    return hint;
                }
            }
            public override iO Type {
             get {
                    return iO.S;
                }
            }
            public override eO FirstSameLayerEdgeCell {
             get {
                    if(sameLayerEdges==null){
                        return null;
                    }
                    return sameLayerEdges.L;
                }
            }
            /// <summary>
            /// The list is created on first use, so Lg and a non-zero dI only follow an earlier LP.
            /// </summary>
            public override eO LP(Wv b){
                if(sameLayerEdges==null){
                    sameLayerEdges=new eB();
                }
                return sameLayerEdges.Y(b);
            }
            public override void Lg(eO b){
                sameLayerEdges.cS(b);
            }
            public override int dI(){
                if(sameLayerEdges==null){
                    return 0;
                }
                return sameLayerEdges.u;
            }
            /// <summary>
            /// b picks one of four slots; the first call for a slot builds it from c, slots 0 and 2
            /// taking c.O and slots 1 and 3 taking c.m, with 1 and 2 also offset by c.O and c.m.
            /// Later calls return the stored entry whatever c is, and a b outside 0 to 3 throws
            /// from the array.
            /// </summary>
            public override eH gz(int b,DW c){
                if(borders==null){
                    borders=new eH[4];
                }
                if(borders[b]==null){
                    switch(b){
                    case 0:
                        borders[b]=new eH(0,c.O,0);
                        break;
                    case 1:
                        borders[b]=new eH(0,c.m,c.O);
                        break;
                    case 2:
                        borders[b]=new eH(0,c.O,c.m);
                        break;
                    case 3:
                        borders[b]=new eH(0,c.m,0);
                        break;
                    }
                }
                return borders[b];
            }
            /// <summary>
            /// Read-only counterpart of gz: null until gz has built that slot.
            /// </summary>
            public override eH Fz(int b){
                if(borders==null){
                    return null;
                }
                return borders[b];
            }
        }
        /// <summary>
        /// Gives layerer and sequencer access to the per-node and per-edge data maps created in T.
        /// </summary>
        private sealed class LayoutDataProvider:Ci {
            internal WR nodeData;
            internal WO edgeData;
            public LayoutDataProvider(WR b,WO c){
                nodeData=b;
                edgeData=c;
            }
            public im FR(Wv b){
                return (im)(edgeData.U(b));
            }
            public iH Fd(WC b){
                return (iH)(nodeData.U(b));
            }
        }
        /// <summary>
        /// Layers kept in a list; replacing or removing a non-last layer marks indices dirty, and
        /// they are renumbered lazily on the next Index read.
        /// </summary>
        private sealed class LayerList:CJ {
            internal readonly WU layers;
            internal readonly Ci provider;
            internal bool dirty;
            internal LayerList(Ci b){
                layers=new Wz();
                provider=b;
            }
            /// <summary>
            /// Returns a new empty list sharing this provider.
            /// </summary>
            public CJ dR(){
                return new eOe.LayerList(provider);
            }
            public iK Fg(int b){
                return (iK)(layers.I(b));
            }
            /// <summary>
            /// An index c below the count replaces the layer there, c equal to the count appends,
            /// and anything larger throws IndexOutOfRangeException; e.g. with 3 layers, c=3 appends
            /// and c=4 throws.
            /// </summary>
            public iK gt(iJ b,int c){
                if(layers.u>c){
                    eOe.LayerList.ListLayer replacement=new eOe.LayerList.ListLayer(this,(sbyte)b,c);
                    layers.R(c,replacement);
                    dirty=true;
                    return replacement;
                }else{
                    if(layers.u==c){
                        eOe.LayerList.ListLayer appended=new eOe.LayerList.ListLayer(this,(sbyte)b,c);
                        layers.Add(appended);
                        return appended;
                    }
                }
                throw new System.IndexOutOfRangeException();
            }
            /// <summary>
            /// Removing the last layer leaves other indices valid, so only earlier removals set
            /// dirty; the removed layer gets -1, so a later dt on it throws.
            /// </summary>
            public void Fh(int b){
                if(b<layers.u-1){
                    dirty=true;
                }
                eOe.LayerList.ListLayer removed=(eOe.LayerList.ListLayer)(layers.Remove(b));
                removed.index=-1;
            }
            public int dd(){
                return layers.u;
            }
            /// <summary>
            /// Renumbers every layer to its list position and clears dirty.
            /// </summary>
            internal void q(){
                if(dirty){
                    int position=0;
                    while(position<layers.u){
                        eOe.LayerList.ListLayer current=(eOe.LayerList.ListLayer)(layers.I(position));
                        current.index=position;
                        position++;
                    }
                    dirty=false;
                }
            }
            internal sealed class ListLayer:iK {
                internal int index;
                internal Wp nodes;
                internal sbyte type;
                internal Ws sameLayerEdges;
                private readonly eOe.LayerList owner;
                /// <summary>
                /// Removes this layer from its owner through the refreshed Index; a layer already
                /// removed has index -1 and throws.
                /// </summary>
                public void dt(){
                    if(index<0){
                        throw new System.InvalidOperationException();
                    }
                    owner.Fh(Index);
                }
                public ListLayer(eOe.LayerList b,sbyte c,int d){
                    owner=b;
                    nodes=new Wp();
                    sameLayerEdges=new Ws();
                    index=d;
                    type=c;
                }
                /// <summary>
                /// Appends b and records this layer and the old count as position in b's data, so
                /// positions follow insertion order from 0.
                /// </summary>
                public void Bn(WC b){
                    eOe.IMutableNodeData data=(eOe.IMutableNodeData)(owner.provider.Fd(b));
                    data.tx(this);
                    data.tS(nodes.u);
                    nodes.Add(b);
                }
                public int Index {
                 get {
                        if(owner.dirty){
                            owner.q();
                        }
                        return index;
                    }
                }
                /// <summary>
                /// No row is kept: the getter returns null and the setter ignores its value.
                /// </summary>
                public KU Row {
                 get {
                        return null;
                    }
                 set {
                    }
                }
                public Wp List {
                 get {
                        return nodes;
                    }
                }
                public iJ Type {
                 get {
                        return (iJ)type;
                    }
                }
                /// <summary>
                /// Takes over the order of b, which must hold as many cells as this layer, copying
                /// each node into the matching cell and setting its position from 0.
                /// </summary>
                public void Bc(eB b){
                    if(b.u!=nodes.u){
                        throw new System.ArgumentException();
                    }
                    eO source=b.L;
                    eO target=nodes.L;
                    int position=0;
                    while(source!=null){
                        WC node=(WC)source.E;
                        target.E=node;
                        eOe.IMutableNodeData data=(eOe.IMutableNodeData)(owner.provider.Fd(node));
                        data.tS(position);
                        position++;
                        source=source.m();
                        target=target.m();
                    }
                }
                /// <summary>
                /// Drops b and renumbers the remaining nodes 0, 1, 2 in their order; the removed
                /// node's own data are left unchanged.
                /// </summary>
                public void Bx(WC b){
                    int position=0;
                    eO cell=nodes.L;
                    while(cell!=null){
                        WC node=(WC)cell.E;
                        if(node==b){
                            nodes.cS(cell);
                            cell=cell.m();
                            continue;
                        }
                        eOe.IMutableNodeData data=(eOe.IMutableNodeData)(owner.provider.Fd(node));
                        data.tS(position);
                        position++;
                        cell=cell.m();
                    }
                }
                public eB SameLayerEdges {
                 get {
                        return sameLayerEdges;
                    }
                }
                public void BS(Wv b){
                    sameLayerEdges.Add(b);
                }
            }
        }
        /// <summary>
        /// Write access on top of iH, used by ListLayer to record each node's layer and position.
        /// </summary>
        private interface IMutableNodeData:iH {
            void tx(iK p0);
            void tS(int p0);
            void tz(WC p0);
            void LO(aJ p0);
            eO LP(Wv p0);
            void Lg(eO p0);
        }
    }
}
