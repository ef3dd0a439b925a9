/*
 * Prepares the force layout for fixed groups. For each fixed group node it builds an inner LNI
 * boundary inside the group's insets and an outer LNI boundary made of an YSn border around the
 * group, and it sets the group's node data with d(1) and b(true). Every other node receives the
 * boundary list of its nearest fixed ancestor, or the shared top-level list, and edges that touch
 * fixed groups receive preferred lengths. The lists are exposed through a YSX provider that is
 * added to the layout. y must run afterwards to dispose the node map and remove that provider.
 */
namespace i {
	/// <summary>
	/// Force model that keeps the content of fixed groups together by surrounding the groups with
	/// boundaries and by adjusting the lengths of edges that leave fixed groups.
	/// </summary>
	/// <seealso cref="T:i.LLz" />
	internal sealed class LOe : LLz {
		private readonly LNw layout;
		private Nw nodeBoundaries;
		private LOe.YSX boundaryProvider;

		internal LOe(LNw layout) {
			this.layout = layout;
		}

		private Lh FixedGroupProvider(BI graph) {
			// When no provider is registered under LOx.u, one built by OL.fx from true is used in
			// its place.
			Lh provider = graph.PW(LOx.u);
			if (provider == null) {
				provider = OL.fx((object)true);
			}
			return provider;
		}

		public void MP(LNg data, LNL context) {
			BI graph = context.@do();
			// When wI.ue holds for the graph, nothing is created and nothing is registered.
			if (wI.ue(graph)) {
				return;
			}

			Lh insetsProvider = graph.PW(MM.K);

			nodeBoundaries = graph.xd();
			wI hierarchy = new wI(graph);
			Nw innerBoundaries = graph.xd();
			Nw outerBoundaries = graph.xd();
			BM topLevelBoundaries = new BM();
			Bg defaultInsets = new Bg(5d, 5d, 5d, 5d);

			Lh fixedGroups = FixedGroupProvider(graph);

			int fixedGroupCount = 0;
			
			for (NM nodeCursor = graph.xm(); nodeCursor.D; nodeCursor.Ph()) {
				NF node = nodeCursor.O;
				if (!hierarchy.uu(node) || !fixedGroups.m(node)) {
					continue;
				}
				fixedGroupCount++;
				Bg insets = defaultInsets;
				if (insetsProvider != null) {
					Bg nodeInsets = NP.Fi(insetsProvider.N(node));
					if (nodeInsets != null) {
						insets = nodeInsets;
					}
				}
				double minX = graph.X(node) + insets.w;
				double minY = graph.K(node) + insets.em;
				double width = graph.uu(node) - insets.w - insets.e;
				double height = graph.ua(node) - insets.em - insets.N;
				// defInsets is a tenth of what OL.wi.P yields for the inner width and height; a
				// result of 80 gives 8. It serves as the gap of the inner LBk box and as the
				// outward offset and buffer of the outer border.
				double defInsets = OL.wi.P(width, height, 243, 163) / 10d;
				LNI part1 = new LNI(new LBk(minX, minY, width, height, defInsets), LNI.S, 0d, 1d);
				part1.b(10d);
				BM innerList = new BM(1);
				innerList.Add(part1);
				innerBoundaries.N((object)node, (object)innerList);
				// The outer border grows by defInsets on every side, so a 100×60 group at (0,0)
				// with defInsets 6 gets a 112×72 border at (-6,-6) whose buffer is also 6.
				LNI part2 = new LNI(new LOe.YSn(graph.X(node) - defInsets, graph.K(node) - defInsets, graph.uu(node) + 2d * defInsets, graph.ua(node) + 2d * defInsets, defInsets), LNI.T, 0d, 1d);
				part2.a(LNI.K);
				part2.b(10d);
				// Outer boundaries of groups directly under the root apply to top-level nodes;
				// those of groups with no fixed ancestor deeper down are added below.
				if ((object)hierarchy.X(node) == (object)hierarchy.w) {
					topLevelBoundaries.Add(part2);
				}
				outerBoundaries.N((object)node, (object)part2);
				context.YF(node).d(1d);
				context.YF(node).b(true);
			}

			// Assigning lists, adjusting edges and registering the provider happen only if at
			// least one fixed group exists; otherwise the temporary maps are simply disposed.
			if (fixedGroupCount > 0) {
				for (NM groupCursor = graph.xm(); groupCursor.D; groupCursor.Ph()) {
					NF group = groupCursor.O;
					if (!hierarchy.uu(group) || !fixedGroups.m(group)) {
						continue;
					}
					// A nested fixed group's outer border joins the inner list of its nearest
					// fixed ancestor, so the group is kept inside that ancestor.
					NF outerGroup = hierarchy.X(group);
					while ((object)outerGroup != (object)hierarchy.w && !fixedGroups.m(outerGroup)) {
						outerGroup = hierarchy.X(outerGroup);
					}
					if ((object)outerGroup != (object)hierarchy.w) {
						((BM)innerBoundaries.N((object)outerGroup)).Add(outerBoundaries.N((object)group));
					} else if ((object)hierarchy.X(group) != (object)hierarchy.w) {
						topLevelBoundaries.Add(outerBoundaries.N((object)group));
					}
				}

				// Lists are shared by reference, so all nodes under the same fixed group see one
				// list object. Fixed nodes for which hz holds receive no list.
				for (NM nodeCursor = graph.xm(); nodeCursor.D; nodeCursor.Ph()) {
					NF node = nodeCursor.O;
					LNL.Ykr nodeData = context.YF(node);
					if (nodeData.hz() && fixedGroups.m(node)) {
						continue;
					}
					NF group = hierarchy.X(node);
					while ((object)group != (object)hierarchy.w && !fixedGroups.m(group)) {
						group = hierarchy.X(group);
					}
					if ((object)group == (object)hierarchy.w) {
						nodeBoundaries.N((object)node, (object)topLevelBoundaries);
					} else {
						nodeBoundaries.N((object)node, innerBoundaries.N((object)group));
					}
				}

				// Only the direct parent of each end node is checked, not further ancestors.
				for (NL edgeCursor = graph.xn(); edgeCursor.D; edgeCursor.Ph()) {
					Lz edge = edgeCursor.Y;
					if (hierarchy.uN(edge)) {
						continue;
					}

					NF source = edge.e;
					NF target = edge.c;
					NF sourceGroup = hierarchy.X(source);
					NF targetGroup = hierarchy.X(target);
					bool sourceFixed = (object)sourceGroup != (object)hierarchy.w && fixedGroups.m(sourceGroup);
					bool targetFixed = (object)targetGroup != (object)hierarchy.w && fixedGroups.m(targetGroup);
					// Between two distinct fixed groups, the edge takes what eT.i yields for the
					// squared distance between the y/d values of the two groups.
					if (sourceFixed && targetFixed && (object)targetGroup != (object)sourceGroup) {
						double sourceX = graph.y(sourceGroup);
						double sourceY = graph.d(sourceGroup);
						double targetX = graph.y(targetGroup);
						double targetY = graph.d(targetGroup);
						double distance = eT.i((targetX - sourceX) * (targetX - sourceX) + (targetY - sourceY) * (targetY - sourceY), '\u000C', 81);
						context.YF(edge).a(distance);
					} else if (targetFixed && (object)sourceGroup == (object)hierarchy.w) {
						double halfWidth = graph.uu(targetGroup) / 2d;
						double halfHeight = graph.ua(targetGroup) / 2d;
						double radius = eT.i(halfWidth * halfWidth + halfHeight * halfHeight, '\u0081', 220);
						context.YF(edge).a(radius * 0.3);
					} else if (sourceFixed && (object)targetGroup == (object)hierarchy.w) {
						double halfWidth = graph.uu(sourceGroup) / 2d;
						double halfHeight = graph.ua(sourceGroup) / 2d;
						double radius = eT.i(halfWidth * halfWidth + halfHeight * halfHeight, 'ψ', 917);
						context.YF(edge).a(radius * 0.3);
					}
				}

				boundaryProvider = new LOe.YSX(nodeBoundaries);
				layout.a((LNU)boundaryProvider);
			}

			// The lists held by these maps stay reachable through nodeBoundaries until y runs.
			graph.KQ(innerBoundaries);
			graph.KQ(outerBoundaries);
			hierarchy.X();
		}
		
		/// <summary>
		/// Undoes the registration made by MP and nulls both fields, so a second call does nothing;
		/// LOx calls this through its YSF helper.
		/// </summary>
		internal void y(LNL context) {
			if (nodeBoundaries != null) {
				context.@do().KQ(nodeBoundaries);
				nodeBoundaries = null;
			}
			if (boundaryProvider != null) {
				layout.b((LNU)boundaryProvider);
				boundaryProvider = null;
			}
		}

		/// <summary>
		/// Helper class that provides the boundaries of the nodes.
		/// </summary>
		internal sealed class YSX : LBh {
			private Lh provider;

			internal YSX(Lh provider) {
				this.provider = provider;
			}

			/// <summary>
			/// Returns the node-to-list map whatever graph is passed.
			/// </summary>
			protected override Lh jx(BI graph) {
				return provider;
			}
		}

		/// <summary>
		/// Helper class that creates mock borders that glue nodes together.
		/// </summary>
		/// <seealso cref="T:i.LNU" />
		internal sealed class YSn : LNU {
			private double width;
			private double height;
			private double left;
			private double top;
			private double centerX;
			private double centerY;

			/// <summary>
			/// Width of the band inside the border in which a side or corner push acts; the
			/// five-argument constructor replaces this default.
			/// </summary>
			private double buffer = 50;

			public void f(double h, double k, double l, double o) {
				left = h;
				top = k;
				width = l;
				height = o;
				centerX = left + width/2;
				centerY = top + height/2;
			}

			[System.Runtime.CompilerServices.SpecialName] public double e() { return buffer; }
			[System.Runtime.CompilerServices.SpecialName] public void d(double h) { buffer = h; }

			[System.Runtime.CompilerServices.SpecialName] public double b() { return height; }
			[System.Runtime.CompilerServices.SpecialName] public void b(double h) { 
				height = h; 
				centerY = top + h / 2;
			}

			[System.Runtime.CompilerServices.SpecialName] public double c() { return width; }
			[System.Runtime.CompilerServices.SpecialName] public void e(double h) { 
				width = h; 
				centerX = left + h/2;
			}

			[System.Runtime.CompilerServices.SpecialName] public double a() { return left; }
			[System.Runtime.CompilerServices.SpecialName] public void a(double h) {
				left = h; 
				centerX = h + width/2;
			} 

			[System.Runtime.CompilerServices.SpecialName] public double d() { return top; }
			[System.Runtime.CompilerServices.SpecialName] public void c(double h) { 
				top = h; 
				centerY = h + height / 2;
			}

			public YSn() {
				centerX = left + width/2;
				centerY = top + height/2;
			}

			/// <summary>
			/// Creates a new mock border for a group node.
			/// </summary>
			/// <param name="h">the x position for the outer border</param>
			/// <param name="k">the y position for the outer border</param>
			/// <param name="l">the width of the node</param>
			/// <param name="o"> the height of the node</param>
			/// <param name="p"> the internal buffer space between the mock border and real nodes.</param>
			public YSn(double h, double k, double l, double o, double p) {
				// These two lines use fields that are still zero; f sets the real center.
				centerX = left + width/2;
				centerY = top + height/2;
				f(h, k, l, o);
				buffer = p;
			}

			/// <summary>
			/// vec is cleared with QT when Lwc.Y of either offset exceeds half the size. When both
			/// offsets stay within half the inner size (the size minus twice the buffer), vec
			/// becomes the offset after Qe; otherwise a side or corner case below applies.
			/// </summary>
			public LNB kk(LNO node, LNg data, LNM vec) {
				LNB pos = node.h0();
				if (width <= 0d) {
					return vec;
				}
				if (height <= 0d) {
					return vec;
				}
				double innerWidth = width - 2 * buffer;
				double innerHeight = height - 2 * buffer;
				// Offsets are measured from the center.
				double dx = pos.ex() - centerX;
				double dy = pos.ez() - centerY;
				if (Lwc.Y(dx, 816, 866) > width/2) {
					vec.QT();
					return vec;
				}
				if (Lwc.Y(dy, 955, 1001) > height/2) {
					vec.QT();
					return vec;
				}
				if (Lwc.Y(dx, 611, 561) <= innerWidth/2 && Lwc.Y(dy, 1014, 932) <= innerHeight/2) {
					vec.kO(dx, dy, 0d);
					vec.Qe();
					return vec;
				}
				double pushX = 0;
				double pushY = 0;
				// Example: a width of 100 and a buffer of 10 give an inner width of 80, so dx 45
				// exceeds 40 and pushX is 5; with dy in the inner range, the x component is 5 / 10
				// = 0.5.
				if (dx > innerWidth/2) {
					pushX = width/2 - dx;
					if (Lwc.Y(dy, 192, 146) <= innerHeight/2) {
						vec.kO(pushX/buffer, 0d, 0d);
						return vec;
					}
				} else if (dx < -innerWidth/2) {
					pushX = -width/2 - dx;
					if (Lwc.Y(dy, 305, 355) <= innerHeight/2) {
						vec.kO(pushX/buffer, 0d, 0d);
						return vec;
					}
				}
				if (dy > innerHeight/2) {
					pushY = height/2 - dy;
					if (Lwc.Y(dx, 996, 950) <= innerWidth/2) {
						vec.kO(0d, pushY/buffer, 0d);
						return vec;
					}
				} else if (dy < -innerHeight/2) {
					pushY = -height/2 - dy;
					if (Lwc.Y(dx, 341, 263) <= innerWidth/2) {
						vec.kO(0d, pushY/buffer, 0d);
						return vec;
					}
				}
				// This is reached only when both offsets lie outside the inner range. Beyond a
				// distance of buffer from the corner, vec is cleared; otherwise the push direction
				// after Qe is scaled by 1 - distance / buffer.
				double cornerX = buffer - Lwc.Y(pushX, 168, 250);
				double cornerY = buffer - Lwc.Y(pushY, 1003, 953);
				double cornerDist = eT.i(cornerX*cornerX + cornerY*cornerY, 'ʱ', 748);
				if (cornerDist > buffer) {
					vec.QT();
					return vec;
				}
				double strength = 1 - cornerDist/buffer;
				vec.kO(pushX, pushY, 0d);
				vec.Qe();
				vec.ux(strength);
				return vec;		
			}
		}
	}
}
