/*
 * Creates goals for every group node that GetFixedGroups marks as fixed. Each gets an inner DME
 * over a DDP of its bounds minus insets, and an outer DME over a VSj rectangle grown by a margin.
 * A nested fixed group's outer goal is added to the inner list of its nearest fixed ancestor.
 * Nodes are then mapped in ownerGroups to that ancestor's goal list, or to topLevelGoals if they
 * have no fixed ancestor. Edges touching fixed groups get a value derived from group positions or
 * sizes. ownerGroups and its VSl provider outlive WW until l releases them.
 */
namespace B{
	internal sealed class DwH : zz{
		private readonly DML optimizer;
		private wV ownerGroups;
		private VSl ownerGroupProvider;
		
		internal DwH(DML optimizer){
			this.optimizer = optimizer;
		}
		
		private DS GetFixedGroups(wa graph){
			// Callers use the result without a null check and rely on the UE.sv(true) fallback.
			DS fixedGroups = graph.BF(DwF.d);
			if(fixedGroups == null){
				fixedGroups = UE.sv((object)true);
			}
			return fixedGroups;
		}
		/// <summary>
		/// Creates goals that keep the content of each fixed group node inside the group's bounds
		/// and adjusts the preferred lengths of edges between such groups.
		/// </summary>
		public void WW(DMM core, DMD layoutGraph){
			wa graph = layoutGraph.@do();
			if(Ga.YR(graph)){
				return;
			}
			DS insetsProvider = graph.BF(VK.f);
			// Kept in a field because the VSl provider wraps it after WW returns, and l hands it
			// to TG later.
			ownerGroups = graph.OQ();
			Ga grouping = new Ga(graph);
			wV innerGoals = graph.OQ();
			wV outerGoals = graph.OQ();
			wK topLevelGoals = new wK();
			// Insets of 5 on every side apply when there is no VK.f provider or it yields no wb
			// for the node.
			wb defaultInsets = new wb(5d, 5d, 5d, 5d);
			DS fixedGroups = GetFixedGroups(graph);
			int count = 0;
			wU iterator = graph.OT();
			
			// create the goals of the fixed group nodes
			while(iterator.C){
				wG node = iterator.f;
				if(grouping.P(node) && fixedGroups.p(node)){
					count++;
					wb insets = defaultInsets;
					if(insetsProvider != null){
						wb nodeInsets = wF.Lf(insetsProvider.m(node));
						if(nodeInsets != null){
							insets = nodeInsets;
						}
					}
					// x and y add the left (V) and top (g) insets to f and oP. width and height
					// subtract both side insets from oJ and oM; with default insets, oJ = 100 and
					// oM = 60 give 90 and 50.
					double x = graph.f(node) + insets.V;
					double y = graph.oP(node) + insets.g;
					double width = graph.oJ(node) - insets.V - insets.dq;
					double height = graph.oM(node) - insets.g - insets.Q;
					// A tenth of xb.A over the inner width and height. It sizes the inner DDP goal
					// and the outer rectangle's growth.
					double margin = xb.A(width, height, 353, 261)/10.0d;
					DME inner = new DME(new DDP(x, y, width, height, margin), DME.A, 0.0d, 1.0d);
					inner.b(10d);
					wK goals = new wK(1);
					goals.Add(inner);
					innerGoals.m(node, goals);
					// The outer rectangle starts margin left of and above the group and is 2 *
					// margin larger in each dimension. For example, margin 5 on a 100 by 60 group
					// gives 110 by 70.
					DME outer = new DME(new VSj(graph.f(node)-margin, graph.oP(node)-margin, graph.oJ(node)+(2.0d * margin), graph.oM(node)+(2.0d * margin), margin), DME.O, 0.0d, 1.0d);
					outer.a(DME.W);
					outer.b(10d);
					// Only groups whose X parent is grouping.C go into topLevelGoals. Nested ones
					// are linked to their fixed ancestor in the next pass.
					if(grouping.X(node) == grouping.C){
						topLevelGoals.Add(outer);
					}
					outerGoals.m(node, outer);
					layoutGraph.IJ(node).d(1.0d);
					layoutGraph.IJ(node).b(true);
				}
				iterator.T();
			}
			
			if(count > 0){
				// nested fixed groups have to stay inside their fixed ancestor
				iterator = graph.OT();
				while(iterator.C){
					wG node = iterator.f;
					if(grouping.P(node) && fixedGroups.p(node)){
						wG parent = grouping.X(node);
						// Climbs through X until it reaches grouping.C or a fixed group, skipping
						// non-fixed groups in between.
						while(parent != grouping.C && !fixedGroups.p(parent)){
							parent = grouping.X(parent);
						}
						// The ancestor's inner list, created with capacity 1, now also holds the
						// outer goal of each fixed group nested in it.
						if(parent != grouping.C){
							((wK)innerGoals.m(parent)).Add(outerGoals.m(node));
						}
					}
					iterator.T();
				}
				
				// assign the goals of the nearest fixed ancestor to each node
				iterator = graph.OT();
				while(iterator.C){
					wG node = iterator.f;
					DMD.VGG nodeLayout = layoutGraph.IJ(node);
					// A fixed group for which hz() returns true gets no owner entry. Every other
					// node receives the goal list of its nearest fixed ancestor.
					if(!nodeLayout.hz() || !fixedGroups.p(node)){
						wG parent = grouping.X(node);
						while(parent != grouping.C && !fixedGroups.p(parent)){
							parent = grouping.X(parent);
						}
						if(parent == grouping.C){
							ownerGroups.m(node, topLevelGoals);
						}else{
							ownerGroups.m(node, innerGoals.m(parent));
						}
					}
					iterator.T();
				}
				
				// preferred lengths of edges between fixed groups
				wD edges = graph.OI();
				while(edges.C){
					Dz edge = edges.b;
					// Edges for which grouping.YY is true keep their value. For the others, the
					// groups come from X of source M and target H.
					if(!grouping.YY(edge)){
						wG sourceGroup = grouping.X(edge.M);
						wG targetGroup = grouping.X(edge.H);
						bool sourceFixed = sourceGroup != grouping.C && fixedGroups.p(sourceGroup);
						bool targetFixed = targetGroup != grouping.C && fixedGroups.p(targetGroup);
						// Between two different fixed groups, the value is jK.L of the squared
						// difference between the groups' P and U values.
						if(sourceFixed && targetFixed && targetGroup != sourceGroup){
							double sourceX = graph.P(sourceGroup);
							double sourceY = graph.U(sourceGroup);
							double targetX = graph.P(targetGroup);
							double targetY = graph.U(targetGroup);
							double distance = jK.L((targetX - sourceX) * (targetX - sourceX) + (targetY - sourceY) * (targetY - sourceY), 884, 'ͦ');
							layoutGraph.IJ(edge).a(distance);
						}else if(targetFixed && sourceGroup == grouping.C){
							double halfWidth = graph.oJ(targetGroup) / 2d;
							double halfHeight = graph.oM(targetGroup) / 2d;
							double radius = jK.L(halfWidth * halfWidth + halfHeight * halfHeight, 642, 'ʐ');
							layoutGraph.IJ(edge).a(radius * 0.3);
						}else if(targetGroup == grouping.C && sourceFixed){
							double halfWidth = graph.oJ(sourceGroup) / 2d;
							double halfHeight = graph.oM(sourceGroup) / 2d;
							double radius = jK.L(halfWidth * halfWidth + halfHeight * halfHeight, 308, 'Ħ');
							layoutGraph.IJ(edge).a(radius * 0.3);
						}
					}
					edges.T();
				}
				
				// The provider is registered only when at least one fixed group exists, so l
				// passes it to optimizer.b only in that case.
				ownerGroupProvider = new VSl(ownerGroups);
				this.optimizer.a((DMR)ownerGroupProvider);
			}
			
			// innerGoals and outerGoals go to TG here, while ownerGroups stays alive for l.
			// grouping.h() is called last.
			graph.TG(innerGoals);
			graph.TG(outerGoals);
			grouping.h();
		}
		
		/// <summary>
		/// Both fields are set to null after use, so a second call, or a call after a run with no
		/// fixed groups, skips that part.
		/// </summary>
		internal void l(DMD layoutGraph){
			if(ownerGroups != null){
				layoutGraph.@do().TG(ownerGroups);
				ownerGroups = null;
			}
			if(ownerGroupProvider != null){
				this.optimizer.b((DMR)ownerGroupProvider);
				ownerGroupProvider = null;
			}
		}
		
		/// <summary>
		/// ua returns the same wrapped DS no matter which graph it is given.
		/// </summary>
		internal sealed class VSl : DDS{
			private DS provider;

			internal VSl(DS provider){
				this.provider = provider;
			}
			
			protected override DS ua(wa graph){
				return provider;
			}
		
		}
		
		/// <summary>
		/// Goal that keeps a point inside a rectangle, pushing it away from a margin along the border.
		/// </summary>
		internal sealed class VSj : DMR{
			private double w;
			private double h;
			private double x;
			private double y;
			/// <summary>
			/// cx and cy hold the rectangle's center. M and each setter of x, y, w or h recompute
			/// them so they stay consistent.
			/// </summary>
			private double cx;
			private double cy;

			public void M(double x, double y, double w, double h){
				this.x = x;
				this.y = y;
				this.w = w;
				this.h = h;
				this.cx = this.x + this.w/2.0d;
				this.cy = this.y + this.h/2.0d;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public double e(){
				return margin;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void d(double p0){
				margin = p0;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public double b(){
				return h;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void b(double p0){
				h = p0;
				cy = y+p0/2.0d;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public double c(){
				return w;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void e(double p0){
				w = p0;
				cx = x+p0/2.0d;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public double a(){
				return x;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(double p0){
				x = p0;
				cx = p0+w/2.0d;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public double d(){
				return y;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void c(double p0){
				y = p0;
				cy = p0+h/2.0d;
			}

			/// <summary>
			/// Used when the parameterless constructor is called; the other constructor replaces
			/// it.
			/// </summary>
			private double margin = 50d;
	
			public VSj(){
				cx = x+w/2.0d;
				cy = y+h/2.0d;
			}
			
			public VSj(double x, double y, double w, double h, double margin){
				cx = this.x+this.w/2.0d;
				cy = this.y+this.h/2.0d;
				M(x, y, w, h);
				this.margin = margin;
			}

			/// <summary>
			/// Works on x2 and y2, the point's offset from the center minus box.ia(). If Ux.Ch.Ci.s
			/// of either exceeds half of w or h, the result is cleared. Inside the core shrunk by
			/// margin on each side, it gets (x2, y2) and vo(). In a side band it gets the edge
			/// distance divided by margin. In a corner band it gets the distances weighted through
			/// Iu.
			/// </summary>
			public DMU JJ(DMV box, DMM core, DMG result)
			{
				DMU point = box.h0();
				double width, height, x2, y2, diffX, diffY;

				// A rectangle with zero or negative width or height returns result without
				// clearing it.
				if(w <= 0d || h <= 0d){
					return result;
				}
				// With w = 200 and margin 50, the core width is 100, so the right band covers x2
				// from 50 to 100.
				width = this.w - 2.0d * margin;
				height = h - 2.0d * margin;
				x2 = point.ex() - cx - box.ia();
				y2 = point.ez() - cy - box.ia();
				if(Ux.Ch.Ci.s(x2, 'Ȁ', 594) > this.w / 2.0d || Ux.Ch.Ci.s(y2, '\u0083', 209) > h / 2.0d){
					result.vD();
					return result;
				}
				if(Ux.Ch.Ci.s(x2, '̒', 832) <= width / 2.0d && Ux.Ch.Ci.s(y2, '̭', 895) <= height / 2.0d){
					result.JN(x2, y2, 0.0d);
					result.vo();
					return result;
				}
				diffX = 0;
				diffY = 0;
				// Right band example: w = 200 and x2 = 80 give diffX = 20, so with y2 in the core
				// range JN gets 20 / 50 = 0.4.
				if(x2 > width / 2.0d){
					diffX = this.w / 2.0d - x2;
					if(Ux.Ch.Ci.s(y2, 'ï', 189) <= height / 2.0d){
						result.JN(diffX / margin, 0.0d, 0.0d);
						return result;
					}
				}else if(x2 < - width / 2.0d){
					diffX = - this.w / 2.0d - x2;
					if(Ux.Ch.Ci.s(y2, 'd', 54) <= height / 2.0d){
						result.JN(diffX / margin, 0.0d, 0.0d);
						return result;
					}
				}
				if (y2 > height / 2.0d) {
					diffY = h / 2.0d - y2;
					if(Ux.Ch.Ci.s(x2, '˝', 655) <= width / 2.0d){
						result.JN(0.0d, diffY / margin, 0.0d);
						return result;
					}
				}else if(y2 < - height / 2.0d) {
					diffY = - h / 2.0d - y2;
					if(Ux.Ch.Ci.s(x2, 'ͳ', 801) <= width / 2.0d){
						result.JN(0.0d, diffY / margin, 0.0d);
						return result;
					}
				}
				// In the corner case, diffXn and diffYn are margin minus s of each edge distance.
				// The result is cleared when jK.L of their squares exceeds margin; otherwise Iu
				// gets 1 - lenD / margin.
				double diffXn = margin - Ux.Ch.Ci.s(diffX, '˫', 697);
				double diffYn = margin - Ux.Ch.Ci.s(diffY, 'k', 57);
				double lenD = jK.L(diffXn * diffXn + diffYn * diffYn, 872, 'ͺ');
				if(lenD > margin){
					result.vD();
					return result;
				}
				result.JN(diffX, diffY, 0.0d);
				result.vo();
				result.Iu(1.0d - lenD / margin);
				return result;
			}
		}
	}
}
