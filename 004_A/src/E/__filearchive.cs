/*
 * Holds several layout stages that share one layout graph. HoB assigns edge lengths and HoH
 * shrinks positions toward an ellipse center. HoS registers Hoa, Hoo and a pDJ that calls back
 * into the same Hoo. Hoo builds rectangular HHN fields around group nodes marked under the HoS.i
 * key, and publishes a node-to-field-list map through a pDm registered on its owner; Hoo.D later
 * releases that map and unregisters the provider. Hoa lays out the contents of each marked group
 * inside its inset rectangle. HoN walks the nodes, applies each node's fields and reorders the
 * walk.
 */
namespace E {
	/// <summary>
	/// Gives an edge a length only if its current length, read by al(), is exactly 0 or 50; any
	/// other value is left as it is.
	/// </summary>
	internal sealed class HoB:HBd {
		private HBZ layouter;
		internal HoB(HBZ a) {
			layouter = a;
		}
		public void oe(HBX graph,HBe layout) {
			// The map may be null when no provider is registered under HBZ.J; every matching edge
			// then gets layouter.q().
			HF edgeLengths=layout.@do().gJ(HBZ.J);
			SH edges=layout.@do().RC();
			while(edges.m) {
				HZ edge=edges.s;
				HBe.pFU edgeInfo=(HBe.pFU)layout.vo(edge);
				// Example: al() is 50 and the provider yields 120, so the edge gets 120; if it
				// yields 0 or less, the edge gets layouter.q() instead.
				if(edgeInfo.al() == 0d || edgeInfo.al() == 50d) {
					double length=layouter.q();
					if(edgeLengths != null) {
						int preferred=edgeLengths.y(edge);
						if(preferred > 0) {
							length=preferred;
						}
					}
					edgeInfo.a(length);
				}
				edges.J();
			}
		}
	}
	/// <summary>
	/// Shrinks node positions toward (centerX,centerY) by one shared factor, so that node corners
	/// come within the ellipse given by radiusX and radiusY.
	/// </summary>
	internal sealed class HoH:HBd {
		private double centerX;
		private double centerY;
		private double radiusX;
		private double radiusY;
		public HoH(double a,double b,double c,double d) {
			centerX=a;
			centerY=b;
			radiusX=c;
			radiusY=d;
		}
		public void oe(HBX graph,HBe layout) {
			Sk layoutGraph=layout.@do();
			// Nodes whose h9() is 1 are hidden with Hq before scaling and restored by jX
			// afterwards; every Hq here needs the matching jX.
			@or hider=new @or(layoutGraph);
			SS fixedNodes=new SS();
			for(So nodes=layoutGraph.Rt();nodes.m;nodes.J()) {
				SN node=nodes.w;
				if(layout.vg(node).h9() == 1d) {
					fixedNodes.Add(node);
				}
			}
			hider.Hq(fixedNodes);
			ScaleTowardsCenter(graph,layout);
			hider.jX();
		}
		private void ScaleTowardsCenter(HBX graph,HBe layout) {
			// The factor starts at 1 and is combined through HHM.d with the w result for each of
			// the four corners of every node; the scan stops once it reaches 0.
			double factor=1d;
			Sk layoutGraph=layout.@do();
			for(So nodes=layoutGraph.Rt();nodes.m;nodes.J()) {
				HBk node=layout.ve(nodes.w);
				double halfWidth=node.h5()*0.5;
				double x=node.h1();
				double halfHeight=node.h4()*0.5;
				double y=node.h2();
				factor=HHM.d(factor,w(centerX,centerY,radiusX,radiusY,x,y,halfWidth,halfHeight),112,1);
				factor=HHM.d(factor,w(centerX,centerY,radiusX,radiusY,x,y,-halfWidth,halfHeight),460,445);
				factor=HHM.d(factor,w(centerX,centerY,radiusX,radiusY,x,y,halfWidth,-halfHeight),796,877);
				factor=HHM.d(factor,w(centerX,centerY,radiusX,radiusY,x,y,-halfWidth,-halfHeight),118,7);
				if(factor == 0d) {
					break;
				}
			}
			// Positions are rewritten only when the factor fell below 1, so this stage never
			// spreads nodes apart.
			if(factor < 1d) {
				for(So nodes=layoutGraph.Rt();nodes.m;nodes.J()) {
					HBe.pFR info=layout.vg(nodes.w);
					double oldX=info.h1();
					double oldY=info.h2();
					// Example: center (0,0), factor 0.5, node at (40,-20) moves to (20,-10).
					double newX=centerX+(oldX-centerX)*factor;
					double newY=centerY+(oldY-centerY)*factor;
					info.g(newX);
					info.f(newY);
				}
			}
		}
		/// <summary>
		/// Coordinates are divided by the radii so the ellipse becomes the unit circle. Example:
		/// center 0, radii 100 and 50, node (50,0), offset (10,10) gives (0.6,0.2); the squared
		/// distance is 0.4, so 1 is returned. Otherwise the line from the node center (start) to
		/// the corner (end) is intersected with the unit circle.
		/// </summary>
		internal static double w(double centerX,double centerY,double radiusX,double radiusY,double nodeX,double nodeY,double offsetX,double offsetY) {
			double cornerX=nodeX+offsetX;
			double cornerY=nodeY+offsetY;
			double normalX=(cornerX-centerX)/radiusX;
			double normalY=(cornerY-centerY)/radiusY;
			double distanceSquared=normalX*normalX+normalY*normalY;
			if(distanceSquared <= 1d) {
				return 1d;
			}
			double baseX=(nodeX-centerX)/radiusX;
			double baseY=(nodeY-centerY)/radiusY;
			double baseDistance=HHM.n(baseX*baseX+baseY*baseY,870,791);
			double deltaX=normalX-baseX;
			double deltaY=normalY-baseY;
			// start works out to (baseX,baseY), the normalized node center, and end works out to
			// (normalX,normalY), the normalized corner.
			double startX=normalX-deltaX;
			double startY=normalY-deltaY;
			double endX=deltaX+startX;
			double endY=deltaY+startY;
			double radius=1d;
			double startSquared=startX*startX+startY*startY;
			double cross=deltaX*endY-endX*deltaY;
			double discriminant=radius*radius*startSquared-cross*cross;
			// A negative discriminant means no intersection with the circle, and the result is 0.
			if(discriminant < 0d) {
				return 0d;
			}
			double root=HHM.n(discriminant,569,584);
			double hitX=(cross*startY+startX*root)/startSquared;
			double hitY=(-cross*startX+startY*root)/startSquared;
			double gapX=hitX-normalX;
			// Because radius is 1, the -1d+radius term is zero, so gapY is hitY-normalY.
			double gapY=-1d+radius+hitY-normalY;
			double gap=HHM.n(gapX*gapX+gapY*gapY,962,947);
			// The result is the share of baseDistance left after subtracting gap; when gap reaches
			// baseDistance the result is 0.
			if(gap < baseDistance) {
				return (baseDistance-gap)/baseDistance;
			}
			return 0d;
		}
		internal static long N(long a,long b,short c,short d) {
			long result=0L;
			int counter=0;
			int[] first=Gj.Iz.Bt;
			int[] second=ud.I;
			char[] third=HCv.pKJ.R;
			char[] fourth=vd.Be;
			byte[] fifth=Ca.D;
			int state=second[23]-60908;
			while(true) {
				switch(state) {
					case 0:
					case 3:
					case 4:
					case 9:
						return result;
					case 1:
						counter=0;
						state=second[23]-60908;
						break;
					case 2:
						state=((d^c)-66^counter) == 0 ? third[42]-39929 : 8;
						break;
					case 7:
						state=fifth[444]-30;
						break;
					case 8:
						result=0L;
						state=0;
						break;
					case 10:
						result=System.Math.Max(a,b);
						state=0;
						break;
					default:
						state=first[42]-2992;
						break;
				}
			}
		}
	}
	/// <summary>
	/// vT adds three stages, Hoa through w, Hoo through b and pDJ through K, and pDJ holds that
	/// same Hoo instance so it can undo what Hoo.oe set up.
	/// </summary>
	internal sealed class HoS:HHT {
		public override void vT(HBZ graph) {
			base.vT(graph);
			O(graph,typeof(HSW));
			graph.w((oT)new Hoa());
			Hoo c=new Hoo(graph);
			graph.b((HBd)c);
			graph.K((HBd)new pDJ(c));
		}
		public HoS() {
		}
		/// <summary>
		/// The key under which Hoo and Hoa look up, with gJ, the provider that marks group nodes as
		/// fixed.
		/// </summary>
		public static readonly object i="y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
		/// <summary>
		/// Forwards to Hoo.D, which releases the field map and unregisters the provider created by
		/// Hoo.oe.
		/// </summary>
		private sealed class pDJ:HBd {
			private readonly Hoo target;
			public pDJ(Hoo b) {
				this.target=b;
			}
			public void oe(HBX b,HBe c) {
				target.D(c);
			}
		}
	}
	/// <summary>
	/// Builds an inner and an outer field for each marked group node, then maps every node to the
	/// field list of its nearest marked ancestor. The map is registered on the owner as a pDm until
	/// D runs.
	/// </summary>
	internal sealed class Hoo:HBd {
		private readonly HBZ owner;
		private Sa fieldMap;
		private Hoo.pDm fieldProvider;
		internal static byte[] tl;
		internal Hoo(HBZ a) {
			owner=a;
		}
		/// <summary>
		/// When no provider is registered under HoS.i, the provider returned by oG.LL(true) is used
		/// instead.
		/// </summary>
		private HF GetFixedGroups(Sk a) {
			HF b=a.gJ(HoS.i);
			if(b == null) {
				b=oG.LL(true);
			}
			return b;
		}
		public void oe(HBX graph,HBe layout) {
			Sk layoutGraph=layout.@do();
			// When Wq.tR is true for the graph, nothing is built or registered.
			if(Wq.tR(layoutGraph)) {
				return;
			}
			HF insets=layoutGraph.gJ(NH.s);
			fieldMap=layoutGraph.RY();
			Wq grouping=new Wq(layoutGraph);
			Sa innerFields=layoutGraph.RY();
			Sa outerFields=layoutGraph.RY();
			Sy rootFields=new Sy();
			// Insets of 5 on every side apply when there is no NH.s provider or when it yields
			// null for a node.
			Sl defaultInsets=new Sl(5d,5d,5d,5d);
			HF fixedGroups=GetFixedGroups(layoutGraph);
			int fixedGroupCount=0;
			for(So nodes=layoutGraph.Rt();nodes.m;nodes.J()) {
				SN node=nodes.w;
				if(!grouping.G(node) || !fixedGroups.V(node)) {
					continue;
				}
				fixedGroupCount++;
				Sl nodeInsets=defaultInsets;
				if(insets != null) {
					Sl custom=SC.ET(insets.q(node));
					if(custom != null) {
						nodeInsets=custom;
					}
				}
				// Example: a 100x80 group at (0,0) with default insets gets an inner rectangle at
				// (5,5) of size 90x70; margin is HHM.d of those sizes divided by 10.
				double x=layoutGraph.wA(node)+nodeInsets.L;
				double y=layoutGraph.ww(node)+nodeInsets.j;
				double width=layoutGraph.wV(node)-nodeInsets.L-nodeInsets.t;
				double height=layoutGraph.wU(node)-nodeInsets.j-nodeInsets.X;
				double margin=HHM.d(width,height,354,275)/10d;
				HHN inner=new HHN(new HSP(x,y,width,height,margin),HHN.L,0d,1d);
				inner.b(10d);
				Sy innerList=new Sy(1);
				innerList.Add(inner);
				innerFields.q(node,innerList);
				// The outer pDz covers the group bounds grown by margin on each side, and margin
				// also serves as its strength.
				HHN outer=new HHN(new pDz(layoutGraph.wA(node)-margin,layoutGraph.ww(node)-margin,layoutGraph.wV(node)+2d*margin,layoutGraph.wU(node)+2d*margin,margin),HHN.F,0d,1d);
				outer.a(HHN.A);
				outer.b(10d);
				// Only outer fields of marked groups whose parent is the root go into rootFields.
				if(grouping.B(node) == grouping.l) {
					rootFields.Add(outer);
				}
				outerFields.q(node,outer);
				layout.vg(node).d(1d);
				layout.vg(node).b(true);
			}
			if(fixedGroupCount > 0) {
				// Each marked group's outer field is added to the inner list of its nearest marked
				// ancestor, so members of that ancestor are also held away from the nested group.
				for(So nodes=layoutGraph.Rt();nodes.m;nodes.J()) {
					SN node=nodes.w;
					if(!grouping.G(node) || !fixedGroups.V(node)) {
						continue;
					}
					SN ancestor=grouping.B(node);
					while(ancestor != grouping.l && !fixedGroups.V(ancestor)) {
						ancestor=grouping.B(ancestor);
					}
					if(ancestor != grouping.l) {
						((Sy)innerFields.q(ancestor)).Add(outerFields.q(node));
					}
				}
				// Each node is skipped only when it is a marked group and hz() is true. Every
				// other node gets the list of its nearest marked ancestor, or rootFields at top
				// level. Nodes with the same ancestor share one list instance.
				for(So nodes=layoutGraph.Rt();nodes.m;nodes.J()) {
					SN node=nodes.w;
					HBe.pFR info=layout.vg(node);
					if(info.hz() && fixedGroups.V(node)) {
						continue;
					}
					SN ancestor=grouping.B(node);
					while(ancestor != grouping.l && !fixedGroups.V(ancestor)) {
						ancestor=grouping.B(ancestor);
					}
					if(ancestor == grouping.l) {
						fieldMap.q(node,rootFields);
					} else {
						fieldMap.q(node,innerFields.q(ancestor));
					}
				}
				// Edges for which grouping.tQ is true keep their length. An edge between two
				// different marked groups gets HHM.n of their squared center distance. An edge
				// between a top-level node and a marked group gets 0.3 times HHM.n of the group's
				// squared half-diagonal; a 60x80 group gives 30*30+40*40=2500 as that input.
				for(SH edges=layoutGraph.RC();edges.m;edges.J()) {
					HZ edge=edges.s;
					if(grouping.tQ(edge)) {
						continue;
					}
					SN source=grouping.B(edge.j);
					SN target=grouping.B(edge.L);
					bool sourceFixed=source != grouping.l && fixedGroups.V(source);
					bool targetFixed=target != grouping.l && fixedGroups.V(target);
					if(sourceFixed && targetFixed && target != source) {
						double sourceX=layoutGraph.w(source);
						double sourceY=layoutGraph.D(source);
						double targetX=layoutGraph.w(target);
						double targetY=layoutGraph.D(target);
						double distance=HHM.n((targetX-sourceX)*(targetX-sourceX)+(targetY-sourceY)*(targetY-sourceY),754,643);
						layout.vg(edge).a(distance);
					} else if(targetFixed && source == grouping.l) {
						double halfWidth=layoutGraph.wV(target)/2d;
						double halfHeight=layoutGraph.wU(target)/2d;
						double radius=HHM.n(halfWidth*halfWidth+halfHeight*halfHeight,569,584);
						layout.vg(edge).a(radius*0.3);
					} else if(sourceFixed && target == grouping.l) {
						double halfWidth=layoutGraph.wV(source)/2d;
						double halfHeight=layoutGraph.wU(source)/2d;
						double radius=HHM.n(halfWidth*halfWidth+halfHeight*halfHeight,427,474);
						layout.vg(edge).a(radius*0.3);
					}
				}
				// The provider is created and registered only when at least one marked group was
				// found.
				fieldProvider=new pDm(fieldMap);
				owner.a((HHW)fieldProvider);
			}
			// The inner and outer maps are released here, but fieldMap stays alive because pDm
			// reads it until D runs.
			layoutGraph.oc(innerFields);
			layoutGraph.oc(outerFields);
			grouping.fR();
		}
		/// <summary>
		/// Both fields are set to null after release, so a second call does nothing.
		/// </summary>
		internal void D(HBe a) {
			if(fieldMap != null) {
				a.@do().oc(fieldMap);
				fieldMap=null;
			}
			if(fieldProvider != null) {
				owner.b((HHW)fieldProvider);
				fieldProvider=null;
			}
		}
		/// <summary>
		/// Returns the same map whatever graph is passed to sv.
		/// </summary>
		internal sealed class pDm:HSj {
			private HF provider;
			internal pDm(HF a) {
				provider=a;
			}
			protected override HF sv(Sk a) {
				return provider;
			}
		}
		/// <summary>
		/// A rectangle with a band of width strength inside its edges. Each setter recomputes
		/// centerX or centerY so the center always matches left/top and the size.
		/// </summary>
		internal sealed class pDz:HHW {
			private double width,height,left,top,centerX,centerY;
			public void O(double x,double y,double fieldWidth,double fieldHeight) {
				left=x;
				top=y;
				width=fieldWidth;
				height=fieldHeight;
				centerX=left+width/2d;
				centerY=top+height/2d;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double e() {
				return strength;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void d(double value) {
				strength=value;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double b() {
				return height;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void b(double value) {
				height=value;
				centerY=top+value/2d;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double c() {
				return width;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void e(double value) {
				width=value;
				centerX=left+value/2d;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double a() {
				return left;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void a(double value) {
				left=value;
				centerX=value+width/2d;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double d() {
				return top;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void c(double value) {
				top=value;
				centerY=value+height/2d;
			}
			private double strength=50d;
			public pDz() {
				centerX=left+width/2d;
				centerY=top+height/2d;
			}
			/// <summary>
			/// The center computed before O comes from zero fields; O then recomputes it from the
			/// given bounds.
			/// </summary>
			public pDz(double x,double y,double fieldWidth,double fieldHeight,double fieldStrength) {
				centerX=left+width/2d;
				centerY=top+height/2d;
				O(x,y,fieldWidth,fieldHeight);
				strength=fieldStrength;
			}
			/// <summary>
			/// A zero or negative size returns result untouched. A center outside the rectangle
			/// calls Fk. A center inside the rectangle shrunk by strength on each side gets
			/// Hy(dx,dy,0) and FW. Inside the band, the push toward the edge is divided by
			/// strength.
			/// </summary>
			public HBT HH(HBk node,HBX graph,HBF result) {
				HBT center=node.h0();
				if(width <= 0d || height <= 0d) {
					return result;
				}
				double innerWidth=width-2d*strength;
				double innerHeight=height-2d*strength;
				double dx=center.ex()-centerX;
				double dy=center.ez()-centerY;
				if(HNu.pRD.J(dx,'Ø',186) > width/2d || HNu.pRD.J(dy,'Ž',287) > height/2d) {
					result.Fk();
					return result;
				}
				if(HNu.pRD.J(dx,'ɍ',559) <= innerWidth/2d && HNu.pRD.J(dy,'ˠ',642) <= innerHeight/2d) {
					result.Hy(dx,dy,0d);
					result.FW();
					return result;
				}
				double moveX=0d;
				double moveY=0d;
				// Example: width 100, strength 10, dx 45 gives innerWidth 80; 45 exceeds 40, so
				// moveX is 5, and if the dy check passes the result is Hy(0.5,0,0).
				if(dx > innerWidth/2d) {
					moveX=width/2d-dx;
					if(HNu.pRD.J(dy,'ì',142) <= innerHeight/2d) {
						result.Hy(moveX/strength,0d,0d);
						return result;
					}
				} else if(dx < -innerWidth/2d) {
					moveX=-width/2d-dx;
					if(HNu.pRD.J(dy,'Ħ',324) <= innerHeight/2d) {
						result.Hy(moveX/strength,0d,0d);
						return result;
					}
				}
				if(dy > innerHeight/2d) {
					moveY=height/2d-dy;
					if(HNu.pRD.J(dx,'ö',148) <= innerWidth/2d) {
						result.Hy(0d,moveY/strength,0d);
						return result;
					}
				} else if(dy < -innerHeight/2d) {
					moveY=-height/2d-dy;
					if(HNu.pRD.J(dx,'ϛ',953) <= innerWidth/2d) {
						result.Hy(0d,moveY/strength,0d);
						return result;
					}
				}
				// In a corner of the band, the leftover distance is measured on both axes; beyond
				// strength the result is cleared, otherwise it is scaled by 1-rest/strength.
				double restX=strength-HNu.pRD.J(moveX,'Ό',1006);
				double restY=strength-HNu.pRD.J(moveY,'ϵ',919);
				double rest=HHM.n(restX*restX+restY*restY,943,990);
				if(rest > strength) {
					result.Fk();
					return result;
				}
				double scale=1d-rest/strength;
				result.Hy(moveX,moveY,0d);
				result.FW();
				result.vv(scale);
				return result;
			}
		}
	}
	/// <summary>
	/// Lays out the children of each marked group inside its inset rectangle, after running any
	/// chained stage q.
	/// </summary>
	internal sealed class Hoa:oI {
		public Hoa() {
		}
		public override bool He(Sk a) {
			return true;
		}
		public override void Ho(Sk a) {
			if(q != null) {
				q.Ho(a);
			}
			HF insets=a.gJ(NH.s);
			HF fixedGroups=a.gJ(HoS.i);
			bool grouped=!Wq.tR(a);
			// Without grouping or without a provider under HoS.i, the stage returns after q.
			if(!grouped || fixedGroups == null) {
				return;
			}
			Sl defaultInsets=new Sl(5d,5d,5d,5d);
			Wq grouping=new Wq(a);
			Sa owners=a.RY();
			oa seen=new oa();
			SS groups=new SS();
			for(So nodes=a.Rt();nodes.m;nodes.J()) {
				SN node=nodes.w;
				if(grouping.G(node) && fixedGroups.V(node)) {
					// seen keeps a group from being queued twice; every other node is mapped to
					// its nearest marked ancestor, or to grouping.l when there is none.
					if(seen.Add(node)) {
						groups.Add(node);
					}
				} else {
					SN groupOwner=grouping.B(node);
					while(groupOwner != grouping.l && !fixedGroups.V(groupOwner)) {
						groupOwner=grouping.B(groupOwner);
					}
					owners.q(node,groupOwner);
				}
			}
			// mover is built from the owners map. B is called for each group before its layout,
			// and xU is called once after all groups.
			uB mover=new uB(a,owners);
			for(So groupCursor=groups.D();groupCursor.m;groupCursor.J()) {
				SN group=groupCursor.w;
				mover.B(group);
				Sl groupInsets=defaultInsets;
				if(insets != null) {
					Sl custom=SC.ET(insets.q(group));
					if(custom != null) {
						groupInsets=custom;
					}
				}
				double x=a.wA(group)+groupInsets.L;
				double y=a.ww(group)+groupInsets.j;
				double width=a.wV(group)-groupInsets.L-groupInsets.t;
				double height=a.wU(group)-groupInsets.j-groupInsets.X;
				@or hider=new @or(a);
				HF marked=a.gJ(HoW.W);
				// Unmarked nodes are hidden only when a HoW.W provider exists, and jX is called
				// under the same condition, so hiding and restoring stay paired.
				if(marked != null) {
					for(So members=a.Rt();members.m;members.J()) {
						SN member=members.w;
						if(!marked.V(member)) {
							hider.Hq(member);
						}
					}
				}
				O.Q(a,x,y,width,height);
				if(marked != null) {
					hider.jX();
				}
			}
			mover.xU();
			a.oc(owners);
			grouping.fR();
		}
	}
	/// <summary>
	/// On each sF call it walks a cached node array. Nodes whose h9() is not 1 get their fields
	/// applied by O and may be swapped within the order by E; nodes whose h9() is 1 only have their
	/// state reset and e set from m.FW.
	/// </summary>
	internal sealed class HoN:HSo {
		private SN[] nodes;
		private int stamp;
		private bool alternate;
		private int stride;
		private HBF scratch,fieldResult;
		internal HoN():this(false) {
		}
		/// <summary>
		/// Used by E: with alternate on, a node whose h6() exceeds limit*(2-threshold) triggers a
		/// swap.
		/// </summary>
		private double threshold=2.5e-1;
		internal HoN(bool f):base() {
			scratch=new HHC();
			fieldResult=new HHC();
			alternate=f;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b() {
			return threshold;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double f) {
			threshold=f;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool a() {
			return alternate;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool f) {
			alternate=f;
		}
		/// <summary>
		/// Clearing the array and the stamp makes the next sF rebuild the node order.
		/// </summary>
		public override void Fl() {
			nodes=null;
			stamp=-1;
		}
		public override void sF(HBX graph) {
			HBe layout=graph.B();
			// The array is rebuilt whenever layout.de() differs from the stamp saved by
			// CollectNodes.
			if(nodes == null || stamp != layout.de()) {
				nodes=CollectNodes(layout);
			}
			for(int index=0;index < nodes.Length;index++) {
				HBe.pFR info=layout.vg(nodes[index]);
				if(info.h9() != 1d) {
					O(info,graph);
					E(index,info,graph);
				} else {
					info.i();
					info.e(m.FW(info,graph));
				}
			}
		}
		/// <summary>
		/// Example with alternate on: limit 10 and threshold 0.25 give 17.5; with 9 nodes and
		/// stride 4, index 6 swaps with (6+4+1)%9 = 2.
		/// </summary>
		private void E(int index,HBk node,HBX graph) {
			double limit=graph.d().dp();
			double value=node.h6();
			if(!alternate) {
				Swap(index,graph.j().eP(index+1));
				return;
			}
			if(value > limit*(2d-threshold)) {
				Swap(index,(index+stride+1)%nodes.Length);
			}
			if(nodes.Length > 2 && graph.j().Y(0,2) == 1) {
				// The two indices come from separate Y calls; when they are equal, Swap leaves the
				// order unchanged.
				Swap(graph.j().Y(index+1,index+stride)%nodes.Length,graph.j().Y(index+1,index+stride)%nodes.Length);
			}
		}
		/// <summary>
		/// For each field in i, fieldResult is cleared and passed to HH, and the returned result is
		/// given to info.d. The two a hooks around each field do nothing here.
		/// </summary>
		protected void O(HBe.pFR info,HBX graph) {
			info.i();
			int index=0;
			while(true) {
				if(index >= i.i) {
					break;
				}
				HHW field=(HHW)i.J(index);
				fieldResult.Fk();
				a(info);
				info.d(field.HH(info,graph,fieldResult));
				a(field);
				index++;
			}
			info.e(m.FW(info,graph));
			scratch.Fk();
			btu.HX(info,graph,scratch);
		}
		private SN[] CollectNodes(HBe layout) {
			stamp=layout.de();
			// stride is a third of F plus one; for example, F of 10 gives 4.
			stride=layout.@do().F/3+1;
			return layout.@do().RN();
		}
		protected void a(HBe.pFR f) {
		}
		protected void a(HHW f) {
		}
		///<summary>
		///Swaps two entries of the node order.
		///</summary>
		private void Swap(int first,int second) {
			if(first != second) {
				SN node=nodes[second];
				nodes[second]=nodes[first];
				nodes[first]=node;
			}
		}
	}
}
