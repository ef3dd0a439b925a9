using System;

namespace A
{
	/// <summary>
	/// This layout stage surrounds each selected group node with a force that keeps
	/// its children inside and with a force that pushes the other nodes out, and
	/// sets the preferred lengths of edges that connect the contents of such groups.
	/// </summary>
	internal class AIS : YNS
	{
		private readonly ZIS layouter;
		private IEE nodeForces;
		private FIS forceStage;

		internal AIS(ZIS layouter)
		{
			this.layouter = layouter;
		}

		/// <summary>
		/// Returns the data provider that selects the handled group nodes
		/// or a provider that selects all of them.
		/// </summary>
		private OBE GetHandledGroups(FZE graph)
		{
			OBE handledGroups = graph.RE(KIS.S);
			if (handledGroups == null)
			{
				// When no provider is registered under KIS.S, every group node is handled.
				handledGroups = TDC.L(true);
			}
			return handledGroups;
		}

		/// <summary>
		/// Creates the hull forces for the handled group nodes and assigns them to the nodes.
		/// </summary>
		public virtual void CE(VAS state, JIS organicGraph)
		{
			FZE graph = organicGraph.KE();
			// If OIC.SE reports the graph as having no grouping to handle, no forces are built and
			// no force stage is registered.
			if (OIC.SE(graph))
			{
				return;
			}
			OBE insetsProvider = graph.RE(GIC.T);
			this.nodeForces = graph.XS();
			OIC grouping = new OIC(graph);
			IEE innerForces = graph.XS();
			IEE outerForces = graph.XS();
			IES rootForces = new IES();
			MY defaultInsets = new MY(5, 5, 5, 5);
			OBE handledGroups = GetHandledGroups(graph);
			int groupCount = 0;
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				if (!grouping.D(node) || !handledGroups.M(node))
				{
					nodes.G();
					continue;
				}

				groupCount++;
				MY insets = defaultInsets;
				if (insetsProvider != null)
				{
					MY groupInsets = MAC.S(insetsProvider.Q(node));
					if (groupInsets != null)
					{
						insets = groupInsets;
					}
				}

				double x = graph.XC(node) + insets.P;
				double y = graph.BN(node) + insets.S;
				double width = graph.SN(node) - insets.P - insets.T;
				double height = graph.CN(node) - insets.S - insets.L;
				// The margin is a tenth of the smaller inner side. For example, an inner area of
				// 200 by 80 gives a margin of 8.
				double margin = Math.Min(width, height) / 10;

				MJS inner = new MJS(new FAS(x, y, width, height, margin), MJS.avb, 0, 1);
				inner.P(10);
				IES innerList = new IES(1);
				innerList.M(inner);
				innerForces.H(node, innerList);

				// The outer rectangle is the group bounds grown by the margin on every side, and
				// its force pushes foreign nodes out.
				MJS outer = new MJS(new VIS(graph.XC(node) - margin, graph.BN(node) - margin, graph.SN(node) + 2 * margin, graph.CN(node) + 2 * margin, margin), MJS.auy, 0, 1);
				outer.S(MJS.Z);
				outer.P(10);
				// Outer forces of groups without a handled ancestor apply to all nodes whose
				// nearest handled ancestor is the root.
				KSE outerParent = grouping.I(node);
				while (outerParent != grouping.Z && !handledGroups.M(outerParent))
				{
					outerParent = grouping.I(outerParent);
				}
				if (outerParent == grouping.Z)
				{
					rootForces.M(outer);
				}
				outerForces.H(node, outer);
				// The group node gets value 1 and is flagged, which makes LIS skip it. The flag is
				// also what the node-assignment loop below reads, so this must run before that
				// loop.
				organicGraph.P(node).T(1);
				organicGraph.P(node).P(true);
				nodes.G();
			}

			if (groupCount > 0)
			{
				REE groups = graph.IS();
				while (groups.O)
				{
					KSE group = groups.RE;
					if (grouping.D(group) && handledGroups.M(group))
					{
						KSE parent = grouping.I(group);
						// Unhandled ancestors are skipped, so a nested handled group is registered
						// with its nearest handled ancestor. That ancestor's inner force list then
						// pushes the nested group's siblings out of it.
						while (parent != grouping.Z && !handledGroups.M(parent))
						{
							parent = grouping.I(parent);
						}
						if (parent != grouping.Z)
						{
							((IES)innerForces.Q(parent)).M(outerForces.Q(group));
						}
					}
					groups.G();
				}

				REE allNodes = graph.IS();
				while (allNodes.O)
				{
					KSE node = allNodes.RE;
					JIS.DIS data = organicGraph.P(node);
					// Handled groups that were flagged above get no force list. All other nodes
					// get the list of their nearest handled ancestor, or the root list.
					if (!data.SE() || !handledGroups.M(node))
					{
						KSE parent = grouping.I(node);
						while (parent != grouping.Z && !handledGroups.M(parent))
						{
							parent = grouping.I(parent);
						}
						if (parent == grouping.Z)
						{
							this.nodeForces.H(node, rootForces);
						}
						else
						{
							this.nodeForces.H(node, innerForces.Q(parent));
						}
					}
					allNodes.G();
				}

				YBE edges = graph.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					if (!grouping.H(edge))
					{
						KSE sourceParent = grouping.I(edge.O);
						KSE targetParent = grouping.I(edge.G);
						bool sourceHandled = sourceParent != grouping.Z && handledGroups.M(sourceParent);
						bool targetHandled = targetParent != grouping.Z && handledGroups.M(targetParent);
						// Between members of two different handled groups, the preferred length
						// equals the distance between the group centres.
						if (sourceHandled && targetHandled && targetParent != sourceParent)
						{
							double dx = graph.YC(targetParent) - graph.YC(sourceParent);
							double dy = graph.OC(targetParent) - graph.OC(sourceParent);
							organicGraph.P(edge).S(Math.Sqrt(dx * dx + dy * dy));
						}
						else if (targetHandled && sourceParent == grouping.Z)
						{
							// From a top-level node into a handled group, the preferred length is
							// 0.3 times the group's half diagonal. For example, a 60 by 80 group
							// gives 15.
							double halfWidth = graph.SN(targetParent) / 2;
							double halfHeight = graph.CN(targetParent) / 2;
							organicGraph.P(edge).S(Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight) * 0.3);
						}
						else if (targetParent == grouping.Z && sourceHandled)
						{
							double halfWidth = graph.SN(sourceParent) / 2;
							double halfHeight = graph.CN(sourceParent) / 2;
							organicGraph.P(edge).S(Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight) * 0.3);
						}
					}
					edges.G();
				}

				// The force stage is registered only when at least one group was handled, and
				// S(JIS) removes it again later.
				forceStage = new FIS(this.nodeForces);
				layouter.S(forceStage);
			}
			// The inner and outer maps are released here, because the force lists already sit in
			// nodeForces. nodeForces itself stays alive until S(JIS) runs.
			graph.EC(innerForces);
			graph.EC(outerForces);
			grouping.W();
		}

		/// <summary>
		/// Releases the node map and removes the registered force stage.
		/// </summary>
		internal virtual void S(JIS organicGraph)
		{
			// Each resource is released only once and then reset to null, so calling this again
			// has no effect.
			if (nodeForces != null)
			{
				FZE graph = organicGraph.KE();
				graph.EC(nodeForces);
				nodeForces = null;
			}
			if (forceStage != null)
			{
				layouter.P(forceStage);
				forceStage = null;
			}
		}

		/// <summary>
		/// Provides the forces that are assigned to each node.
		/// </summary>
		internal class FIS : YAS
		{
			private OBE provider;

			/// <param name="provider">
			///       provider that maps nodes to their forces. </param>
			internal FIS(OBE provider)
			{
				this.provider = provider;
			}

			protected override OBE LE(FZE graph)
			{
				return this.provider;
			}
		}

		/// <summary>
		/// Force that pushes nodes out of a rectangle. Within a band of the given margin
		/// along the border its strength fades.
		/// </summary>
		internal class VIS : GNS
		{
			private double width;
			private double height;
			private double x;
			private double y;
			private double centerX;
			private double centerY;
			private double margin = 50;

			public VIS()
			{
				centerX = this.x + width / 2;
				centerY = y + height / 2;
			}

			public VIS(double x, double y, double width, double height, double margin)
			{
				// The centre is computed from fields that are still zero here; the call to S on
				// the next line corrects it.
				centerX = this.x + this.width / 2;
				centerY = this.y + this.height / 2;
				this.S(x, y, width, height);
				this.margin = margin;
			}

			public virtual void S(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				centerX = this.x + this.width / 2;
				centerY = this.y + this.height / 2;
			}

			/// <returns> the width of the band along the border of the rectangle. </returns>
			public virtual double R()
			{
				return margin;
			}

			/// <summary>
			/// Sets the width of the band along the border of the rectangle.
			/// </summary>
			public virtual void T(double value)
			{
				margin = value;
			}

			public virtual double P()
			{
				return height;
			}

			public virtual void P(double value)
			{
				height = value;
				centerY = y + value / 2;
			}

			public virtual double L()
			{
				return width;
			}

			public virtual void R(double value)
			{
				width = value;
				centerX = x + value / 2;
			}

			public virtual double S()
			{
				return x;
			}

			public virtual void S(double value)
			{
				x = value;
				centerX = value + width / 2;
			}

			public virtual double T()
			{
				return y;
			}

			public virtual void L(double value)
			{
				y = value;
				centerY = value + height / 2;
			}

			public virtual OZS NE(UIS node, VAS state, GZS force)
			{
				OZS position = node.PE();
				if (width <= 0 || height <= 0)
				{
					return force;
				}
				double innerWidth = width - 2 * margin;
				double innerHeight = height - 2 * margin;
				// The node's offset from the rectangle centre.
				double dx = position.Z() - centerX;
				double dy = position.Q() - centerY;
				// A node outside the rectangle gets no push, because J() clears the force.
				if (Math.Abs(dx) > width / 2 || Math.Abs(dy) > height / 2)
				{
					// outside of the rectangle
					force.J();
					return force;
				}
				if (Math.Abs(dx) <= innerWidth / 2 && Math.Abs(dy) <= innerHeight / 2)
				{
					// Deep inside, the push points away from the centre, and G() presumably
					// normalises it.
					force.CE(dx, dy, 0);
					force.G();
					return force;
				}

				double pushX = 0;
				double pushY = 0;
				if (dx > innerWidth / 2)
				{
					pushX = width / 2 - dx;
					if (Math.Abs(dy) <= innerHeight / 2)
					{
						// In a side band, the strength falls linearly from 1 at the inner edge to
						// 0 at the border.
						force.CE(pushX / margin, 0, 0);
						return force;
					}
				}
				else if (dx < -innerWidth / 2)
				{
					pushX = -width / 2 - dx;
					if (Math.Abs(dy) <= innerHeight / 2)
					{
						force.CE(pushX / margin, 0, 0);
						return force;
					}
				}

				if (dy > innerHeight / 2)
				{
					pushY = height / 2 - dy;
					if (Math.Abs(dx) <= innerWidth / 2)
					{
						force.CE(0, pushY / margin, 0);
						return force;
					}
				}
				else if (dy < -innerHeight / 2)
				{
					pushY = -height / 2 - dy;
					if (Math.Abs(dx) <= innerWidth / 2)
					{
						force.CE(0, pushY / margin, 0);
						return force;
					}
				}

				// corner area
				double cornerX = margin - Math.Abs(pushX);
				double cornerY = margin - Math.Abs(pushY);
				double distance = Math.Sqrt(cornerX * cornerX + cornerY * cornerY);
				if (distance > margin)
				{
					force.J();
					return force;
				}
				double strength = 1 - distance / margin;
				force.CE(pushX, pushY, 0);
				force.G();
				force.NE(strength);
				return force;
			}
		}
	}
}
