/*
 * Builds, for one run, the handler lists used for nodes in and around selected group nodes, and
 * sets edge values from group geometry. RJ gives each selected group an inner handler over its
 * inset area and a boundary handler around its bounds. It files each boundary under the nearest
 * selected ancestor's list or in a shared top-level list, maps every other node to one of these
 * lists, and registers a ConstantHandlerLookup over that map. Cleanup must follow RJ to release
 * the node map and unregister the lookup.
 */
using E;

namespace zaldaNia.Layout.LabelLayout
{
	/// <summary>
	/// Keeps the nodes of selected group nodes inside the inner bounds of their group
	/// and adjusts the preferred lengths of edges that connect such groups.
	/// </summary>
	internal sealed class LabelMoverModule : AAj
	{
		/// <summary>
		/// Receives the lookup in RJ and takes it back in Cleanup.
		/// </summary>
		private readonly AAu handlerRegistry;
		/// <summary>
		/// Created on each RJ call, even when no group is selected. It outlives RJ because the
		/// registered lookup returns it, and only Cleanup releases it.
		/// </summary>
		private Yv nodeHandlers;
		private ConstantHandlerLookup handlerLookup;

		internal LabelMoverModule(AAu handlerRegistry)
		{
			this.handlerRegistry = handlerRegistry;
		}

		/// <summary>
		/// Uses the AjQ.E data when present, otherwise the value Fh.j builds from true.
		/// </summary>
		private Ax getGroupSelection(hY graph)
		{
			Ax selection = graph.Mf(AjQ.E);
			if (selection == null)
			{
				selection = Fh.j((object)true);
			}
			return selection;
		}

		public void RJ(AAh context, AAF data)
		{
			hY graph = data.@do();
			if (oG.o(graph))
				return;

			Ax insetsProvider = graph.Mf(nI.L);
			nodeHandlers = graph.SP();
			oG groupings = new oG(graph);
			Yv groupHandlers = graph.SP();
			Yv boundaryHandlers = graph.SP();
			jQ topLevelHandlers = new jQ();
			jh defaultInsets = new jh(5d, 5d, 5d, 5d);
			Ax groupSelection = getGroupSelection(graph);
			int groupCount = 0;

			for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
			{
				YG group = nodeCursor.y;
				if (!groupings.B(group) || !groupSelection.Z(group))
					continue;

				groupCount++;
				jh insets = defaultInsets;
				if (insetsProvider != null)
				{
					jh groupInsets = jA.sD(insetsProvider.E(group));
					if (groupInsets != null)
						insets = groupInsets;
				}

				double innerX = graph.n(group) + insets.q;
				double innerY = graph.W(group) + insets.l;
				double innerWidth = graph.A(group) - insets.q - insets.H;
				double innerHeight = graph.m(group) - insets.l - insets.a;
				// margin is a tenth of the value Ajd.U derives from the inner width and height,
				// and it sets the width of the boundary handler's band.
				double margin = Ajd.U(innerWidth, innerHeight, '˺', 'ʼ') / 10d;

				// Each group's list starts with only its inner handler. The second pass appends
				// the boundary handlers of the selected groups nested in it.
				AAW innerHandler = new AAW(new AYB(innerX, innerY, innerWidth, innerHeight, margin), AAW.y, 0d, 1d);
				innerHandler.b(10d);
				jQ handlers = new jQ(1);
				handlers.Add(innerHandler);
				groupHandlers.v(group, handlers);

				// The boundary rectangle is the group grown by margin on each side, so inside the
				// handler width minus 2 * margin is the group width again: a 100 by 60 group at
				// (0, 0) with margin 2 gives (-2, -2) sized 104 by 64.
				AAW boundaryHandler = new AAW(new GroupBoundaryHandler(graph.n(group) - margin, graph.W(group) - margin,
					graph.A(group) + 2d * margin, graph.m(group) + 2d * margin, margin), AAW.E, 0d, 1d);
				boundaryHandler.a(AAW.R);
				boundaryHandler.b(10d);
				// The boundary goes to the nearest selected ancestor, or into the shared top-level
				// list when there is none, in the next pass.
				boundaryHandlers.v(group, boundaryHandler);
				// The third pass skips nodes whose hz() holds and that groupSelection accepts,
				// which keeps selected groups themselves out of nodeHandlers.
				data.pY(group).d(1d);
				data.pY(group).b(true);
			}

			// This second pass needs every selected group's list to exist already, since a parent
			// may be visited after its child, so it cannot be folded into the first.
			if (groupCount > 0)
			{
				for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
				{
					YG group = nodeCursor.y;
					if (!groupings.B(group) || !groupSelection.Z(group))
						continue;

					YG parent = groupings.V(group);
					while (parent != groupings.N && !groupSelection.Z(parent))
						parent = groupings.V(parent);

					if (parent != groupings.N)
					{
						((jQ)groupHandlers.E(parent)).Add(boundaryHandlers.E(group));
					}
					else
					{
						topLevelHandlers.Add(boundaryHandlers.E(group));
					}
				}
			}

			if (groupCount > 0)
			{
				for (Yu nodeCursor = graph.SK(); nodeCursor.r; nodeCursor.v())
				{
					// Every other node gets the list of its nearest selected ancestor, holding
					// that ancestor's inner handler and the boundaries of the selected groups
					// nested directly in it, or else the shared top-level list.
					YG node = nodeCursor.y;
					AAF.SAl nodeData = data.pY(node);
					if (nodeData.hz() && groupSelection.Z(node))
						continue;

					YG parent = groupings.V(node);
					while (parent != groupings.N && !groupSelection.Z(parent))
						parent = groupings.V(parent);

					if (parent == groupings.N)
						nodeHandlers.v(node, topLevelHandlers);
					else
						nodeHandlers.v(node, groupHandlers.E(parent));
				}

				for (Yo edgeCursor = graph.SS(); edgeCursor.r; edgeCursor.v())
				{
					Az edge = edgeCursor.l;
					// The cases below use each endpoint's direct parent from groupings.V without
					// the upward walk. An endpoint inside an unselected group that has its own
					// parent therefore sets no edge value.
					if (groupings.j(edge))
						continue;

					YG sourceGroup = groupings.V(edge.m);
					YG targetGroup = groupings.V(edge.N);
					bool sourceSelected = sourceGroup != groupings.N && groupSelection.Z(sourceGroup);
					bool targetSelected = targetGroup != groupings.N && groupSelection.Z(targetGroup);

					// Edges between two different selected groups get a value from the squared
					// offset between the groups' c and j coordinates. An edge inside a single
					// selected group fails every case and keeps its value.
					if (sourceSelected && targetSelected && targetGroup != sourceGroup)
					{
						double sourceX = graph.c(sourceGroup);
						double sourceY = graph.j(sourceGroup);
						double targetX = graph.c(targetGroup);
						double targetY = graph.j(targetGroup);
						double distance = Bz.V((targetX - sourceX) * (targetX - sourceX) + (targetY - sourceY) * (targetY - sourceY), 657, 734);
						data.pY(edge).a(distance);
					}
					else if (targetSelected && sourceGroup == groupings.N)
					{
						double halfWidth = graph.A(targetGroup) / 2d;
						double halfHeight = graph.m(targetGroup) / 2d;
						double halfDiagonal = Bz.V(halfWidth * halfWidth + halfHeight * halfHeight, 920, 983);
						data.pY(edge).a(halfDiagonal * 0.3);
					}
					else if (sourceSelected && targetGroup == groupings.N)
					{
						double halfWidth = graph.A(sourceGroup) / 2d;
						double halfHeight = graph.m(sourceGroup) / 2d;
						double halfDiagonal = Bz.V(halfWidth * halfWidth + halfHeight * halfHeight, 904, 967);
						data.pY(edge).a(halfDiagonal * 0.3);
					}
				}

				// The lookup is registered only when some group is selected, so Cleanup checks for
				// null before unregistering it.
				handlerLookup = new ConstantHandlerLookup(nodeHandlers);
				handlerRegistry.a((AAk)handlerLookup);
			}

			// Releasing these maps leaves the jQ lists alive, since nodeHandlers still refers to
			// them.
			graph.SF(groupHandlers);
			graph.SF(boundaryHandlers);
			groupings.h();
		}

		/// <summary>
		/// Nulls each field after use, so a second call does nothing.
		/// </summary>
		internal void Cleanup(AAF data)
		{
			if (nodeHandlers != null)
			{
				data.@do().SF(nodeHandlers);
				nodeHandlers = null;
			}
			if (handlerLookup != null)
			{
				handlerRegistry.b((AAk)handlerLookup);
				handlerLookup = null;
			}
		}

		/// <summary>
		/// Returns the same map for every graph it is asked about.
		/// </summary>
		internal sealed class ConstantHandlerLookup : AjY
		{
			private Ax handlers;

			internal ConstantHandlerLookup(Ax handlers)
			{
				this.handlers = handlers;
			}

			protected override Ax qb(hY graph)
			{
				return handlers;
			}
		}

		/// <summary>
		/// Pushes items back into a rectangle; the push grows within the margin along the border.
		/// </summary>
		internal sealed class GroupBoundaryHandler : AAk
		{
			/// <summary>
			/// Every setter keeps centerX and centerY in step with the bounds, because bb measures
			/// offsets from the center.
			/// </summary>
			private double width;
			private double height;
			private double x;
			private double y;
			private double centerX;
			private double centerY;

			public void SetBounds(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				centerX = this.x + this.width / 2d;
				centerY = this.y + this.height / 2d;
			}

			public double Margin
			{
				get { return margin; }
				set { margin = value; }
			}

			public double Height
			{
				get { return height; }
				set
				{
					height = value;
					centerY = y + value / 2d;
				}
			}

			public double Width
			{
				get { return width; }
				set
				{
					width = value;
					centerX = x + value / 2d;
				}
			}

			public double X
			{
				get { return x; }
				set
				{
					x = value;
					centerX = value + width / 2d;
				}
			}

			public double Y
			{
				get { return y; }
				set
				{
					y = value;
					centerY = value + height / 2d;
				}
			}

			private double margin = 50d;

			public GroupBoundaryHandler()
			{
				centerX = x + width / 2d;
				centerY = y + height / 2d;
			}

			public GroupBoundaryHandler(double x, double y, double width, double height, double margin)
			{
				centerX = this.x + this.width / 2d;
				centerY = this.y + this.height / 2d;
				SetBounds(x, y, width, height);
				this.margin = margin;
			}

			/// <summary>
			/// A rectangle with no area leaves result untouched. Otherwise the Bz.V comparisons
			/// against the outer and inner half-extents sort the item's h0() offset into one of
			/// three endings: gk, a full-offset bN with gp, or a push.
			/// </summary>
			public AAo bb(AAI item, AAh context, AAM result)
			{
				AAo position = item.h0();
				if (width <= 0d || height <= 0d)
				{
					return result;
				}

				// These are the bounds without the margin band. For the group-sized example, 104 -
				// 2 * 2 = 100.
				double innerWidth = width - 2d * margin;
				double innerHeight = height - 2d * margin;
				// The offset from the center.
				double dx = position.ex() - centerX;
				double dy = position.ez() - centerY;
				if (Bz.V(dx, 725, 645) > width / 2d || Bz.V(dy, 838, 790) > height / 2d)
				{
					result.gk();
					return result;
				}

				if (Bz.V(dx, 446, 494) <= innerWidth / 2d && Bz.V(dy, 268, 348) <= innerHeight / 2d)
				{
					result.bN(dx, dy, 0d);
					result.gp();
					return result;
				}

				// A push along one side is divided by margin. With width 104, margin 2 and dx 51,
				// pushX is 52 - 51 = 1 and bN gets 0.5, provided dy stays within the inner
				// half-height.
				double pushX = 0d;
				double pushY = 0d;
				if (dx > innerWidth / 2d)
				{
					pushX = width / 2d - dx;
					if (Bz.V(dy, 911, 991) <= innerHeight / 2d)
					{
						result.bN(pushX / margin, 0d, 0d);
						return result;
					}
				}
				else if (dx < -innerWidth / 2d)
				{
					pushX = -width / 2d - dx;
					if (Bz.V(dy, 272, 320) <= innerHeight / 2d)
					{
						result.bN(pushX / margin, 0d, 0d);
						return result;
					}
				}

				// If the side test above failed on dy, pushX keeps its value, so the corner step
				// below sees both pushes.
				if (dy > innerHeight / 2d)
				{
					pushY = height / 2d - dy;
					if (Bz.V(dx, 283, 331) <= innerWidth / 2d)
					{
						result.bN(0d, pushY / margin, 0d);
						return result;
					}
				}
				else if (dy < -innerHeight / 2d)
				{
					pushY = -height / 2d - dy;
					if (Bz.V(dx, 726, 646) <= innerWidth / 2d)
					{
						result.bN(0d, pushY / margin, 0d);
						return result;
					}
				}

				// In a corner both pushes feed cornerDistance. Above margin the result is reset by
				// gk. Otherwise factor falls from 1 toward 0 as cornerDistance approaches margin,
				// and vb receives it.
				double cornerX = margin - Bz.V(pushX, 41, 121);
				double cornerY = margin - Bz.V(pushY, 660, 708);
				double cornerDistance = Bz.V(cornerX * cornerX + cornerY * cornerY, 206, 129);
				if (cornerDistance > margin)
				{
					result.gk();
					return result;
				}

				double factor = 1d - cornerDistance / margin;
				result.bN(pushX, pushY, 0d);
				result.gp();
				result.vb(factor);
				return result;
			}
		}
	}
}
