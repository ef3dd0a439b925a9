using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace W{
	/// <summary>
	/// Implementation of Hp which calculates a layout for graphs containing subtree components.
	/// </summary>
	/// <remarks>
	/// Each subtree component with more than two nodes is laid out separately using <see cref="h"/> and replaced by a dummy node of the same size.
	/// The resulting graph is laid out using <see cref="M"/>, afterwards the subtree components are moved (and mirrored where needed) to the positions of their dummy nodes.
	///</remarks>
	public class KKw:Hp{
		private Hc coreLayouter;
		private Hc subtreeLayouter;
		/// <summary>
		/// Key under which the set of dummy nodes is registered while <see cref="M"/> is running.
		/// </summary>
		public static readonly object w="y.layout.tree.TreeComponentLayouter.DUMMY_NODE_DPKEY";
		
		public KKw(Hc baseLayouter){
			subtreeLayouter=baseLayouter;
		}
		/// <summary>
		/// Tests whether this layouter can layout the given graph.
		/// </summary>
		/// <param name="graph"> the graph to layout.</param>
		///<returns>whether <see cref="M"/> and <see cref="h"/> are set.</returns>
		public virtual bool HU(sv graph){
			return coreLayouter!=null&&subtreeLayouter!=null;
		}
		
		/// <summary>
		/// Performs the main work.
		/// </summary>
		/// <remarks>
		/// Lays out the subtree components, replaces them by dummy nodes, lays out the remaining graph
		/// and moves the subtree components to the positions of their dummy nodes.
		///</remarks>
		///<param name="graph"> the graph to layout.</param>
		public virtual void Hf(sv graph){
			// The components are computed from the graph as given. A single component holding
			// every node means there is nothing to replace, so the subtree layouter handles the
			// whole graph, directly or wrapped in wg.
			ss[] components=Bw.F((Graph)graph);
			if(components.Length==1&&components[0].W==((Graph)graph).J){
				if(BH.JC(graph)){
					subtreeLayouter.Hf(graph);
					return;
				}
				new wg(subtreeLayouter).Hf(graph);
				return;
			}
			if(BH.Jl(graph)){
				subtreeLayouter.Hf(graph);
				return;
			}
			// Every edge goes through K, the components are computed again, and the second loop
			// applies K to every edge once more. The single-component test is then repeated on
			// this second result.
			sK edges=graph.A();
			while(edges.W){
				graph.K(edges.D);
				edges.V();
			}
			ss[] reversedComponents=Bw.F((Graph)graph);
			edges=graph.A();
			while(edges.W){
				graph.K(edges.D);
				edges.V();
			}
			if(reversedComponents.Length==1&&reversedComponents[0].W==((Graph)graph).J){
				if(BH.JC(graph)){
					subtreeLayouter.Hf(graph);
					return;
				}
				new wg(subtreeLayouter).Hf(graph);
				return;
			}
			iw hider=new iw(graph);
			cf dummyNodes=new cX();
			se[] componentEdges=Bw.h((Graph)graph,components);
			sl subtrees=new su();
			hider.y();
			for(int i=0;i<components.Length;i++){
				ss component=components[i];
				se edgesOfComponent=componentEdges[i];
				component.P();
				// Components of at most two nodes stay in the graph and are laid out by the core
				// layouter as ordinary nodes.
				if(component.W>2){
					// Only this component's edges are unhidden, so the subtree layouter sees just
					// this component.
					iw.C(graph,edgesOfComponent.d());
					sQ graphBounds=graph.Hk();
					subtreeLayouter.Hf(graph);
					double minX,minY,maxX,maxY;
					// The starting values are replaced on the first node, since a component
					// reaching here has more than two nodes.
					minX=minY=double.MaxValue;
					maxX=maxY=double.MinValue;
					sc nodes=component.F();
					nodes.V();
					while(nodes.W){
						iJ nodeLayout=graph.HV(nodes.I);
						minX=ni.YK.C(minX,nodeLayout.d,125,106);
						minY=ni.YK.C(minY,nodeLayout.V,37,50);
						maxX=Qf.aI.m(maxX,nodeLayout.d+nodeLayout.I,'\u0200',622);
						maxY=Qf.aI.m(maxY,nodeLayout.V+nodeLayout.c,'\u00F3',157);
						nodes.V();
					}
					// The bounds also take in bend points, so edges that run outside the nodes
					// still fit inside the dummy.
					sK componentEdgeCursor=edgesOfComponent.d();
					while(componentEdgeCursor.W){
						HX edgeLayout=graph.Hi(componentEdgeCursor.D);
						for(int b=0;b<edgeLayout.pp();b++){
							Ki bend=edgeLayout.ps(b);
							minX=ni.YK.C(minX,bend.L,869,882);
							minY=ni.YK.C(minY,bend.t,383,360);
							maxX=Qf.aI.m(maxX,bend.L,'>',80);
							maxY=Qf.aI.m(maxY,bend.t,'\u0080',238);
						}
						componentEdgeCursor.V();
					}
					sH dummy=graph.q();
					dummyNodes.Add(dummy);
					iJ dummyLayout=graph.HV(dummy);
					// The dummy gets the size of the subtree's bounding box, so the core layout
					// leaves exactly that much room.
					dummyLayout.C(maxX-minX,maxY-minY);
					dummyLayout.a(graphBounds.ge,graphBounds.X);
					// The connector keeps the attachment between the component's P() node and its
					// dummy. Its direction after the core layout decides the mirroring.
					Kz connector=graph.c(component.P(),dummy);
					hider.pH(component);
					hider.y();
					SubtreeInfo info=new SubtreeInfo();
					info.ConnectingEdge=connector;
					info.DummyNode=dummy;
					info.Bounds=new KM.OX(minX,minY,maxX-minX,maxY-minY);
					info.Component=component;
					info.Edges=componentEdges[i];
					subtrees.Add(info);
				}
			}
			// Everything is shown again, then only the subtree nodes are hidden, so the core
			// layouter sees the dummies in their place.
			hider.x();
			for(int i=0;i<subtrees.W;i++){
				SubtreeInfo info=(SubtreeInfo)subtrees.s(i);
				sc nodes=info.Component.F();
				nodes.V();
				while(nodes.W){
					hider.pH(nodes.I);
					nodes.V();
				}
			}
			Kg dummyNodeMap=new DummyNodeMap(dummyNodes);
			y(graph,dummyNodeMap);
			hider.x();
			int horizontalBalance=0;
			int verticalBalance=0;
			for(int i=0;i<subtrees.W;i++){
				SubtreeInfo info=(SubtreeInfo)subtrees.s(i);
				Ki sourcePort=graph.Hi(info.ConnectingEdge).V;
				HX connectorLayout=graph.Hi(info.ConnectingEdge);
				bool horizontalFirst;
				if(connectorLayout.pp()>0){
					Ki source=graph.tD(info.ConnectingEdge);
					Ki firstBend=connectorLayout.ps(0);
					horizontalFirst=KlY.W(source.L-firstBend.L,350,304)>KlY.W(source.t-firstBend.t,985,951);
				}else{
					Ki source=graph.tD(info.ConnectingEdge);
					Ki target=graph.ti(info.ConnectingEdge);
					horizontalFirst=KlY.W(source.L-target.L,82,60)>KlY.W(source.t-target.t,247,153);
				}
				iJ dummyLayout=graph.HV(info.DummyNode);
				// The box's center is mapped onto the dummy's center. Example:
				// originX=10, centerX=100, posX=30 gives 120, or 80 when mirrored.
				double originX=info.Bounds.k+dummyLayout.I/2d;
				double originY=info.Bounds.F+dummyLayout.c/2d;
				double centerX=dummyLayout.d+dummyLayout.I/2d;
				double centerY=dummyLayout.V+dummyLayout.c/2d;
				sc nodes=info.Component.F();
				graph.HV(nodes.I);
				// A component is mirrored on an axis when the dummy ended up before the
				// connector's source on that axis.
				bool mirrorX=graph.ti(info.ConnectingEdge).L<graph.tD(info.ConnectingEdge).L;
				bool mirrorY=graph.ti(info.ConnectingEdge).t<graph.tD(info.ConnectingEdge).t;
				graph.g(info.ConnectingEdge);
				// Each component adds its node count on each axis, or subtracts it when mirrored.
				// A negative sum means most subtree nodes were mirrored.
				horizontalBalance+=mirrorX?-info.Component.W:info.Component.W;
				verticalBalance+=mirrorY?-info.Component.W:info.Component.W;
				nodes.V();
				while(nodes.W){
					iJ nodeLayout=graph.HV(nodes.I);
					double posX=nodeLayout.d+nodeLayout.I/2d;
					double posY=nodeLayout.V+nodeLayout.c/2d;
					posX=mirrorX?centerX-(posX-originX):centerX+(posX-originX);
					posY=mirrorY?centerY-(posY-originY):centerY+(posY-originY);
					nodeLayout.a(posX-nodeLayout.I/2d,posY-nodeLayout.c/2d);
					nodes.V();
				}
				sl points=new su(6);
				sK edgeCursor=info.Edges.d();
				while(edgeCursor.W){
					points.Clear();
					HX edgeLayout=graph.Hi(edgeCursor.D);
					points.Clear();
					for(int b=0;b<edgeLayout.pp();b++){
						Ki bend=edgeLayout.ps(b);
						double bendX=bend.L;
						double bendY=bend.t;
						bendX=mirrorX?centerX-(bendX-originX):centerX+(bendX-originX);
						bendY=mirrorY?centerY-(bendY-originY):centerY+(bendY-originY);
						points.Add(new Ki(bendX,bendY));
					}
					edgeLayout.pn();
					for(int b=0;b<points.W;b++){
						Ki point=(Ki)points.s(b);
						edgeLayout.HH(point.L,point.t);
					}
					if(edgeCursor.D.F==info.Component.P()){
						Ki targetPort=edgeLayout.W;
						// Ports are offsets from the node center, so mirroring negates them.
						edgeLayout.W=new Ki(mirrorX?-targetPort.L:targetPort.L,mirrorY?-targetPort.t:targetPort.t);
						// The root-side end takes the connector's source port, and a corner point
						// is inserted so the first segment runs axis-parallel.
						edgeLayout.V=sourcePort;
						Ki source=graph.tD(edgeCursor.D);
						Ki next=edgeLayout.pp()>0?edgeLayout.ps(0):graph.ti(edgeCursor.D);
						KY path=graph.u(edgeCursor.D);
						if(horizontalFirst){
							path.b(new Ki(next.L,source.t));
						}else{
							path.b(new Ki(source.L,next.t));
						}
						graph.Q(edgeCursor.D,path);
					}else{
						Ki port=edgeLayout.V;
						edgeLayout.V=new Ki(mirrorX?-port.L:port.L,mirrorY?-port.t:port.t);
						Ki targetPort=edgeLayout.W;
						edgeLayout.W=new Ki(mirrorX?-targetPort.L:targetPort.L,mirrorY?-targetPort.t:targetPort.t);
					}
					edgeCursor.V();
				}
				((Graph)graph).q(info.DummyNode);
			}
			// This flips the whole drawing so mirrored subtrees become the majority orientation. x
			// becomes -x-width, which keeps each box in place relative to the flipped axis.
			if(R){
				if(horizontalBalance<0||verticalBalance<0){
					sc allNodes=graph.S();
					while(allNodes.W){
						sH node=allNodes.I;
						iJ nodeLayout=graph.HV(node);
						if(horizontalBalance<0){
							nodeLayout.a(-nodeLayout.d-nodeLayout.I,nodeLayout.V);
						}
						if(verticalBalance<0){
							nodeLayout.a(nodeLayout.d,-nodeLayout.V-nodeLayout.c);
						}
						sK outEdges=node.JJ();
						while(outEdges.W){
							Kz edge=outEdges.D;
							HX edgeLayout=graph.Hi(edge);
							Ki port=edgeLayout.V;
							edgeLayout.V=new Ki((horizontalBalance<0)?-port.L:port.L,(verticalBalance<0)?-port.t:port.t);
							port=edgeLayout.W;
							edgeLayout.W=new Ki((horizontalBalance<0)?-port.L:port.L,(verticalBalance<0)?-port.t:port.t);
							KY path=graph.u(edge);
							// Path points are negated in the same way as the ports.
							for(Kw cell=path.y;cell!=null;cell=cell.i()){
								Ki point=(Ki)cell.w;
								cell.w=new Ki((horizontalBalance<0)?-point.L:point.L,(verticalBalance<0)?-point.t:point.t);
							}
							graph.Q(edge,path);
							outEdges.V();
						}
						allNodes.V();
					}
				}
			}
			subtrees.Clear();
		}
		/// <summary>
		/// Lays out the graph using <see cref="M"/> while the set of dummy nodes is registered under <see cref="w"/>.
		/// </summary>
		///<param name="graph"> the graph to layout.</param>
		///<param name="dummyNodeMap"> the set of dummy nodes.</param>
		protected virtual void y(sv graph,Kg dummyNodeMap){
			Hc layouter=M;
			// The key is registered only for the duration of the core layout and removed
			// afterwards.
			graph.S(w,dummyNodeMap);
			layouter.Hf(graph);
			graph.Op(w);
		}
		///<summary>
		/// Sets the Hc that lays out the graph in which the subtree components are replaced by dummy nodes.
		/// </summary>
		public virtual Hc M{
			set{coreLayouter=value;}
			get{return coreLayouter;}
		}
		///<summary>
		/// Sets the Hc that calculates the layout for subtree components.
		/// </summary>
		public virtual Hc h{
			set{subtreeLayouter=value;}
			get{return subtreeLayouter;}
		}
		///<summary>
		/// Specifies whether the whole layout is mirrored when most subtree nodes had to be mirrored to fit their dummy nodes.
		/// </summary>
		public virtual bool R{
			set{mirrorMajority=value;}
			get{return mirrorMajority;}
		}
		
		private bool mirrorMajority;
		#region LENIENT
		internal sealed class SubtreeInfo {
			public sH DummyNode;
			public Kz ConnectingEdge;
			public KM Bounds;
			public ss Component;
			public se Edges;
		}
		/// <summary>
		/// Only the membership test C is supported. The other lookups throw.
		/// </summary>
		internal sealed class DummyNodeMap : Kg {
			internal DummyNodeMap(cf a) {
				dummyNodes = a;
			}
			private cf dummyNodes;
			public object D(object key) {
				throw new NotSupportedException("Objects not supported!");
			}
			public bool C(object key) {
				return dummyNodes.Contains(key);
			}
			public double f(object key) {
				throw new NotSupportedException("doubles not supported!");
			}
			public int U(object key) {
				throw new NotSupportedException("ints not supported!");
			}
		}
		#endregion
	}
}
