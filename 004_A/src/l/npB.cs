/*
 * Builds nested shape stages for group nodes and hands them to the layout algorithm through a
 * provider. For each group that hierarchy.I accepts and the active-group map allows, sp makes an
 * inner stage inset from the group box and an outer stage grown around it. It nests each outer
 * stage in the inner list of the nearest active ancestor, or in a shared top-level list. It binds
 * nodes to the list they must obey and adjusts lengths of edges that cross group borders. The
 * stage map and provider stay in fields until x is called, which must follow sp to dispose the map
 * and pass the provider back to the algorithm.
 */
namespace l
{
	internal sealed class npB : nnH
	{
		/// <summary>
		/// The algorithm that gets the provider through a() in sp and through b() in x.
		/// </summary>
		private readonly nnw algorithm;

		/// <summary>
		/// Per-node map that sp fills with the stage list each node is bound to; x disposes it and
		/// sets it back to null.
		/// </summary>
		private DC nodeStages;

		/// <summary>
		/// Provider wrapping nodeStages; set only when sp finds at least one active group, and
		/// reset to null by x.
		/// </summary>
		private npB.AOX stageProvider;

		internal npB(nnw algorithm)
		{
			this.algorithm = algorithm;
		}

		/// <summary>
		/// Looks up the active-group map stored on the graph under npy.l; when none is stored,
		/// pw.A(true) is used instead, so the K checks below always have a map to ask.
		/// </summary>
		private DD GetActiveGroups(pn graph)
		{
			DD activeGroups = graph.nO(npy.l);
			if (activeGroups == null)
			{
				activeGroups = pw.A(true);
			}
			return activeGroups;
		}

		/// <summary>
		/// Returns at once when Oj.Z(graph) holds, leaving both fields as they were, so a later x
		/// handles only what an earlier sp left.
		/// </summary>
		public void sp(nne context, nnU layout)
		{
			pn graph = layout.@do();
			if (Oj.Z(graph))
			{
				return;
			}
			DD insetsData = graph.nO(sB.Y);
			// The node-to-stage map has to outlive this method because the provider reads it;
			// innerStages and outerStages are scratch maps disposed at the end.
			this.nodeStages = graph.EX();
			Oj hierarchy = new Oj(graph);
			DC innerStages = graph.EX();
			DC outerStages = graph.EX();
			DB topLevelStages = new DB();
			// Insets used when a group has no custom value. With all four at 5, a group whose
			// graph.I is 100 and graph.t is 60 gets an inner width of 90 and height of 50, with
			// innerX and innerY 5 more than graph.G and graph.Y.
			Dg defaultInsets = new Dg(5.0, 5.0, 5.0, 5.0);
			DD activeGroups = this.GetActiveGroups(graph);
			int groupCount = 0;
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				DH node = nodes.c;
				if (hierarchy.I(node) && activeGroups.K(node))
				{
					groupCount++;
					Dg insets = defaultInsets;
					// Custom insets replace the defaults only when insetsData exists and DT.aT
					// returns non-null for this node's value.
					if (insetsData != null)
					{
						Dg customInsets = DT.aT(insetsData.l(node));
						if (customInsets != null)
						{
							insets = customInsets;
						}
					}
					double innerX = graph.G(node) + insets.l;
					double innerY = graph.Y(node) + insets.F;
					double innerWidth = graph.I(node) - insets.l - insets.j;
					double innerHeight = graph.t(node) - insets.F - insets.G;
					// cornerRadius is one tenth of what nUj.N returns for the inner width and
					// height. The outer stage grows the group box by it on every side, so its
					// width is graph.I(node) + 2 × cornerRadius, and it also becomes that stage's
					// corner radius.
					double cornerRadius = nUj.N(innerWidth, innerHeight, '\u0011', 't') / 10.0;
					nnR innerStage = new nnR(new npn(innerX, innerY, innerWidth, innerHeight, cornerRadius), nnR.S, 0.0, 1.0);
					innerStage.b(10.0);
					// Each active group's list starts with its own inner stage; outer stages of
					// child groups are appended in the next pass.
					DB groupStages = new DB(1);
					groupStages.Add(innerStage);
					innerStages.U(node, groupStages);
					nnR outerStage = new nnR(new AOS(graph.G(node) - cornerRadius, graph.Y(node) - cornerRadius, graph.I(node) + 2.0 * cornerRadius, graph.t(node) + 2.0 * cornerRadius, cornerRadius), nnR.D, 0.0, 1.0);
					outerStage.a(nnR.A);
					outerStage.b(10.0);
					outerStages.U(node, outerStage);
					layout.eV(node).d(1.0);
					layout.eV(node).b(true);
				}
				nodes.e();
			}
			// With no active group, nothing is registered with the algorithm, but the scratch maps
			// below are still disposed.
			if (groupCount > 0)
			{
				DM groupNodes = graph.Eu();
				while (groupNodes.r)
				{
					DH groupNode = groupNodes.c;
					// Nests each group's outer stage in the inner list of its nearest active
					// ancestor; inactive groups on the way are skipped, and groups with no active
					// ancestor go to the shared top-level list.
					if (hierarchy.I(groupNode) && activeGroups.K(groupNode))
					{
						DH parent = hierarchy.G(groupNode);
						// The climb stops at the sentinel value hierarchy.G or at the first
						// ancestor the active map accepts.
						while (parent != hierarchy.G && !activeGroups.K(parent))
						{
							parent = hierarchy.G(parent);
						}
						if (parent != hierarchy.G)
						{
							((DB)innerStages.l(parent)).Add(outerStages.l(groupNode));
						}
						else
						{
							topLevelStages.Add(outerStages.l(groupNode));
						}
					}
					groupNodes.e();
				}
				DM allNodes = graph.Eu();
				while (allNodes.r)
				{
					DH node = allNodes.c;
					nnU.AYY nodeData = layout.eV(node);
					// Nodes whose hz() is false, and nodes that are not active groups, are bound
					// to the stage list of their nearest active ancestor, or to topLevelStages
					// when there is none.
					if (!nodeData.hz() || !activeGroups.K(node))
					{
						DH parent = hierarchy.G(node);
						while (parent != hierarchy.G && !activeGroups.K(parent))
						{
							parent = hierarchy.G(parent);
						}
						if (parent == hierarchy.G)
						{
							this.nodeStages.U(node, topLevelStages);
						}
						else
						{
							this.nodeStages.U(node, innerStages.l(parent));
						}
					}
					allNodes.e();
				}
				// Lengths change only for edges that hierarchy.N rejects, and only when at least
				// one end's parent is an active group.
				Di edges = graph.EC();
				while (edges.r)
				{
					Dp edge = edges.T;
					if (!hierarchy.N(edge))
					{
						DH sourceGroup = hierarchy.G(edge.d);
						DH targetGroup = hierarchy.G(edge.A);
						bool sourceInGroup = sourceGroup != hierarchy.G && activeGroups.K(sourceGroup);
						bool targetInGroup = targetGroup != hierarchy.G && activeGroups.K(targetGroup);
						// Ends in two different active groups: the length is DH.NT.I of the
						// squared offset between the groups' graph.k and graph.r values. For
						// example, offsets of 30 and 40 give it 900 + 1600 = 2500. Ends in the
						// same group keep their length.
						if (sourceInGroup && targetInGroup)
						{
							if (targetGroup != sourceGroup)
							{
								double sourceX = graph.k(sourceGroup);
								double sourceY = graph.r(sourceGroup);
								double targetX = graph.k(targetGroup);
								double targetY = graph.r(targetGroup);
								double distance = DH.NT.I((targetX - sourceX) * (targetX - sourceX) + (targetY - sourceY) * (targetY - sourceY), 258, 'Ħ');
								layout.eV(edge).a(distance);
							}
						}
						else if (targetInGroup)
						{
							// Only the target's parent is an active group and the source's parent
							// is the sentinel: the length is 0.3 times DH.NT.I of the group's
							// squared half sizes, e.g. graph.I 60 and graph.t 80 give 30² + 40² =
							// 2500 as the input.
							if (sourceGroup == hierarchy.G)
							{
								double halfWidth = graph.I(targetGroup) / 2.0;
								double halfHeight = graph.t(targetGroup) / 2.0;
								double halfDiagonal = DH.NT.I(halfWidth * halfWidth + halfHeight * halfHeight, 822, '̒');
								layout.eV(edge).a(halfDiagonal * 0.3);
							}
						}
						else if (sourceInGroup && targetGroup == hierarchy.G)
						{
							// Mirror case with the group on the source side. In both mixed cases,
							// an end whose parent is an inactive group leaves the length
							// unchanged.
							double halfWidth = graph.I(sourceGroup) / 2.0;
							double halfHeight = graph.t(sourceGroup) / 2.0;
							double halfDiagonal = DH.NT.I(halfWidth * halfWidth + halfHeight * halfHeight, 757, 'ˑ');
							layout.eV(edge).a(halfDiagonal * 0.3);
						}
					}
					edges.e();
				}
				// The provider reads nodeStages, so the map is kept until x gives the provider
				// back.
				this.stageProvider = new AOX(this.nodeStages);
				this.algorithm.a((nnj)this.stageProvider);
			}
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(innerStages);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(outerStages);
			hierarchy.d();
		}

		/// <summary>
		/// Disposes nodeStages through the graph's nk and passes the provider to algorithm.b. Both
		/// fields are then nulled, so a second call in a row does nothing.
		/// </summary>
		internal void x(nnU layout)
		{
			if (this.nodeStages != null)
			{
				((zaldaNia.jalsaTro.Algorithms.Graph)layout.@do()).nk(this.nodeStages);
				this.nodeStages = null;
			}
			if (this.stageProvider != null)
			{
				this.algorithm.b((nnj)this.stageProvider);
				this.stageProvider = null;
			}
		}

		/// <summary>
		/// Provider that returns the same map for whatever graph QD is given.
		/// </summary>
		internal sealed class AOX : npC
		{
			private DD data;

			internal AOX(DD data)
			{
				this.data = data;
			}

			protected override DD QD(pn graph)
			{
				return this.data;
			}
		}

		/// <summary>
		/// Rounded-box stage given by x, y, width, height and a corner radius, with centerX and
		/// centerY kept in step by every setter.
		/// </summary>
		internal sealed class AOS : nnj
		{
			private double width;

			private double height;

			private double x;

			private double y;

			private double centerX;

			private double centerY;

			/// <summary>
			/// Sets the whole box and recomputes both centre values; each single setter below
			/// updates only the centre coordinate it affects.
			/// </summary>
			public void W(double x, double y, double width, double height)
			{
				this.x = x;
				this.y = y;
				this.width = width;
				this.height = height;
				this.centerX = this.x + this.width / 2;
				this.centerY = this.y + this.height / 2;
			}

			public double e()
			{
				return this.radius;
			}

			public void d(double value)
			{
				this.radius = value;
			}

			public double b()
			{
				return this.height;
			}

			public void b(double value)
			{
				this.height = value;
				this.centerY = this.y + value / 2;
			}

			public double c()
			{
				return this.width;
			}

			public void e(double value)
			{
				this.width = value;
				this.centerX = this.x + value / 2;
			}

			public double a()
			{
				return this.x;
			}

			public void a(double value)
			{
				this.x = value;
				this.centerX = value + this.width / 2;
			}

			public double d()
			{
				return this.y;
			}

			public void c(double value)
			{
				this.y = value;
				this.centerY = value + this.height / 2;
			}

			/// <summary>
			/// Corner radius; 50 unless the five-argument constructor or d sets it.
			/// </summary>
			private double radius = 50.0;

			public AOS()
			{
				this.centerX = this.x + this.width / 2;
				this.centerY = this.y + this.height / 2;
			}

			public AOS(double x, double y, double width, double height, double radius)
			{
				this.centerX = this.x + this.width / 2;
				this.centerY = this.y + this.height / 2;
				this.W(x, y, width, height);
				this.radius = radius;
			}

			/// <summary>
			/// Measures the location from node.h0() relative to the box centre and records in
			/// result which region it falls in.
			/// </summary>
			public nnT DD(nna node, nne context, nng result)
			{
				nnT location = node.h0();
				// A box with no width or no height returns result untouched.
				if (this.width <= 0 || this.height <= 0)
				{
					return result;
				}
				// Straight-edge core of the box: width 100 and radius 10 give 80, so the core
				// reaches 40 to either side of the centre.
				double innerWidth = this.width - 2 * this.radius;
				double innerHeight = this.height - 2 * this.radius;
				double dx = location.ex() - this.centerX;
				double dy = location.ez() - this.centerY;
				// Points beyond half the width or half the height, as judged by ATh.E of dx and
				// dy, get result.iH() and stop here.
				if (nfX.ATh.E(dx, '̀', 791) > this.width / 2)
				{
					result.iH();
					return result;
				}
				if (nfX.ATh.E(dy, 'ͤ', 819) > this.height / 2)
				{
					result.iH();
					return result;
				}
				// Inside the core on both axes, result gets the raw offsets followed by iU().
				if (nfX.ATh.E(dx, 'ē', 324) <= innerWidth / 2 && nfX.ATh.E(dy, '\u00A0', 247) <= innerHeight / 2)
				{
					result.DX(dx, dy, 0);
					result.iU();
					return result;
				}
				double overlapX = 0;
				double overlapY = 0;
				// Side band. With width 100, radius 10 and dx 45, overlapX is 50 − 45 = 5 and
				// result gets 5 / 10 = 0.5. No iU() call is made here, unlike the core and corner
				// cases.
				if (dx > innerWidth / 2)
				{
					overlapX = this.width / 2 - dx;
					if (nfX.ATh.E(dy, 'D', 19) <= innerHeight / 2)
					{
						result.DX(overlapX / this.radius, 0, 0);
						return result;
					}
				}
				else if (dx < -innerWidth / 2)
				{
					overlapX = -this.width / 2 - dx;
					if (nfX.ATh.E(dy, 'ȱ', 614) <= innerHeight / 2)
					{
						result.DX(overlapX / this.radius, 0, 0);
						return result;
					}
				}
				// When dx was also past the core, this block still runs, but its returns need dx
				// within the core, so points outside the core on both axes fall through to the
				// corner test.
				if (dy > innerHeight / 2)
				{
					overlapY = this.height / 2 - dy;
					if (nfX.ATh.E(dx, 'Ɩ', 449) <= innerWidth / 2)
					{
						result.DX(0, overlapY / this.radius, 0);
						return result;
					}
				}
				else if (dy < -innerHeight / 2)
				{
					overlapY = -this.height / 2 - dy;
					if (nfX.ATh.E(dx, 'ʥ', 754) <= innerWidth / 2)
					{
						result.DX(0, overlapY / this.radius, 0);
						return result;
					}
				}
				// cornerX and cornerY are the radius minus ATh.E of each overlap. A cornerDistance
				// beyond the radius gets iH(); otherwise the weight 1 − cornerDistance / radius
				// goes from 1 at distance 0 to 0 at the radius, e.g. 0.5 for distance 5 with
				// radius 10.
				double cornerX = this.radius - nfX.ATh.E(overlapX, 'ɘ', 527);
				double cornerY = this.radius - nfX.ATh.E(overlapY, 'ʺ', 749);
				double cornerDistance = DH.NT.I(cornerX * cornerX + cornerY * cornerY, 196, 'à');
				if (cornerDistance > this.radius)
				{
					result.iH();
					return result;
				}
				double weight = 1 - cornerDistance / this.radius;
				result.DX(overlapX, overlapY, 0);
				result.iU();
				result.Up(weight);
				return result;
			}

			/// <summary>
			/// Compares f and g with string.Equals when its state machine reaches state 9, while
			/// the path through the states is set by entries of the char tables. Both arguments are
			/// cast to string, so a non-string argument throws InvalidCastException.
			/// </summary>
			internal static bool q<T0, T1>(T1 f, T0 g, short h, char i) where T0 : class where T1 : class
			{
				bool result = default(bool);
				int counter = 0;
				char[] first = Ma.nd;
				char[] second = niM.nm;
				char[] third = wy.rg;
				char[] fourth = nes.ra;
				char[] fifth = Dg.nj;
				int state = first[279] - 31745;
				while (true)
				{
					switch (state)
					{
						case 0:
						case 2:
							counter++;
							if ((i * i + i) % 2 == 0)
							{
								state = first[314] - 17137;
							}
							else
							{
								state = first[72] - 31317;
							}
							break;
						case 1:
							result = true;
							state = third[176] - 42514;
							break;
						case 3:
						case 4:
							return result;
						case 5:
							state = fourth[253] - 33713;
							break;
						case 6:
							state = fifth[63] - 4157;
							break;
						case 8:
							if (((h ^ i) - 78 ^ counter) == 0)
							{
								char key = second[301];
								wy.rg[50] = (char)((uint)wy.rg[50] * (uint)yO.B[18] & 141u);
								state = key - 15643;
							}
							else
							{
								state = 1;
							}
							break;
						case 9:
							result = ((string)(object)f).Equals((string)(object)g);
							state = fourth[86] - 27640;
							break;
						case 11:
							counter = 0;
							state = first[279] - 31745;
							break;
						default:
							state = 11;
							break;
					}
				}
			}
		}
	}
}
