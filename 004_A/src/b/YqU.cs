/*
 * Configures a layouter's label handling, grid size and edge layout descriptors, and then runs
 * orthogonal routing in RG. RG first puts a copy of every edge's descriptor on the graph. It then
 * uses eg to decide whether the horizontal/vertical roles stay as they are. If they don't, eB
 * swaps them, and RG calls eB a second time after routing so the swap cancels out. Next, c, e and
 * N classify each edge into an orientation map and a direction map. A Yqf router, built from the
 * combined iU that t returns, reads these maps through the graph. Afterwards, the maps are
 * unregistered and the caller's descriptor provider is restored.
 */
using System;

namespace b
{
	/// <summary>
	/// Default settings for computing a complete orthogonal layout.
	/// </summary>
	public partial class YqU : tL
	{
		private bool optionB;
		private bool nodeLabels;
		private bool edgeLabels;
		/// <summary>
		/// The Vd instance that the y setter installs into base.C whenever node or edge labels are
		/// enabled.
		/// </summary>
		private LO labelTranslator;
		private Rx elementMap;
		private Yqi edgeLayoutDescriptor;
		private int gridSize = 20;
		private bool optionL = true;

		/// <summary>
		/// Constructs a layouter instance with default settings for orthogonal layout.
		/// </summary>
		public YqU()
		{
			labelTranslator = new Vd();
			B = false;
			f = false;
			LO labelLayoutTranslator = h;
			if (labelLayoutTranslator is tz)
			{
				((tz)labelLayoutTranslator).q = false;
			}
			// RG later reads this evaluator back from S and merges it with its own orientation
			// evaluator in t.
			iU defaultSubMinimumCostEvaluator = new iU();
			defaultSubMinimumCostEvaluator.H = false;
			S = defaultSubMinimumCostEvaluator;
		}

		/// <summary>
		/// Factory for the descriptor that the G getter creates lazily; a subclass can override it
		/// to supply different defaults.
		/// </summary>
		protected virtual Yqi e()
		{
			return new Yqi();
		}

		/// <summary>
		/// Returns the general description of edge layout requirements. </summary>
		/// <returns> the current description edge layout requirements. </returns>
		public virtual Yqi G
		{
			get
			{
				// On the first read, the getter creates and caches a descriptor. Because the
				// setter rejects null, a non-null descriptor stays in place once it is set.
				if (edgeLayoutDescriptor == null)
				{
					edgeLayoutDescriptor = e();
				}
				return edgeLayoutDescriptor;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				edgeLayoutDescriptor = value;
			}
		}


		/// <summary>
		/// Returns whether edge labels are taken into account. </summary>
		/// <returns> whether edge labels are taken into account </returns>
		public virtual bool x
		{
			set
			{
				// The flag is stored before y is re-applied, so that y pushes the new edge flag
				// into the translator's q while keeping the current node flag.
				edgeLabels = value;
				y = nodeLabels;
			}
			get
			{
				LO labelLayoutTranslator = base.C;
				// The value is read back from the installed translator, not from the field. If no
				// Vd is installed and edge labels were requested, the getter throws.
				if (labelLayoutTranslator is Vd)
				{
					return ((Vd)labelLayoutTranslator).q;
				}
				else if (edgeLabels)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				else
				{
					return false;
				}
			}
		}


		/// <summary>
		/// Returns whether node labels are taken into account. </summary>
		/// <returns> whether node labels are taken into account </returns>
		public virtual bool y
		{
			set
			{
				nodeLabels = value;
				// When either label flag is on, the Vd is installed and its h and s are set from
				// the node flag and its q from the edge flag. When both flags are off, only base.H
				// is cleared, and the translator keeps its old flags.
				if (nodeLabels || edgeLabels)
				{
					base.C = labelTranslator;
					LO labelLayoutTranslator = base.C;
					if (labelLayoutTranslator is Vd)
					{
						((Vd) labelLayoutTranslator).h = nodeLabels;
						((Vd) labelLayoutTranslator).s = nodeLabels;
						((Vd) labelLayoutTranslator).q = edgeLabels;
					}
					base.H = true;
				}
				else
				{
					base.H = false;
				}
			}
			get
			{
				LO labelLayoutTranslator = base.C;
				if (labelLayoutTranslator is Vd)
				{
					// Node labels count only when h is set; in that case s is the answer.
					if (((Vd)labelLayoutTranslator).h)
					{
						return ((Vd)labelLayoutTranslator).s;
					}
					else
					{
						return false;
					}
				}
				else if (nodeLabels)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				else
				{
					return false;
				}
			}
		}


		public virtual int C
		{
			set
			{
				gridSize = value;
			}
			get
			{
				return gridSize;
			}
		}

		public virtual bool b
		{
			set
			{
				optionB = value;
			}
			get
			{
				return optionB;
			}
		}

		public virtual bool L
		{
			set
			{
				optionL = value;
			}
			get
			{
				return optionL;
			}
		}


		public override void bL(RW graph)
		{
			// Before the base run, the grid size C is copied into E, which must be a tW or the
			// cast throws.
			tW siueoSt = (tW) E;
			siueoSt.C = C;
			base.bL(graph);
		}

		// Returns the edge's own descriptor if there is one, else the general one.
		private Yqi H(Yx descriptors, Yh edge)
		{
			if (descriptors != null && descriptors.j(edge) != null)
			{
				return (Yqi) descriptors.j(edge);
			}
			return G;
		}

		public override void RG(RW graph)
		{
			Yz orientationMap = graph.fx();
			Yz directionMap = graph.fx();
			// The caller's descriptor provider is kept here so that it can be put back at the end
			// of RG.
			Yx edgeLayoutDescriptors = graph.yT(bkt);
			Yz edgeToEdgeLayoutDescriptor = bE.t();

			Rq edges = graph.fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				// Each edge gets its own copy, so the field swap in eA changes only these copies
				// and never the caller's descriptors.
				edgeToEdgeLayoutDescriptor.j(edge, H(edgeLayoutDescriptors, edge).Copy());
				edges.G();
			}
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(bkt, edgeToEdgeLayoutDescriptor);

			// True keeps the current roles. False makes RG swap the horizontal and vertical data
			// before routing and again after, with ep/eF around it when node labels are on.
			bool keepDirection = eg(graph);
			if (!keepDirection)
			{
				if (nodeLabels)
				{
					ep(graph);
				}
				eB(graph);
			}

			// c must run first: it fills both maps, and e then rewrites entries in those maps.
			c(graph, orientationMap, directionMap);
			e(graph, orientationMap, directionMap);
			N(graph, orientationMap, directionMap);

			((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(YqO.F, orientationMap);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(YqO.R, directionMap);

			// When the direction is kept the style is 2, otherwise 0. t merges this style with the
			// style of the stored evaluator S.
			sbyte style = keepDirection ? (sbyte) 2 : (sbyte) 0;
			iU orientation = new iU((iC) style);
			orientation.H = false;
			iU current = (iU) S;
			iU combined = t(orientation, current);
			Yqf router = new Yqf(combined);
			router.a(G);
			router.b(graph.yT(iz.t) != null);
			router.a(graph.yT(iz.H) != null);
			router.e((short) 0);
			// optionL selects 2 for c, otherwise 3.
			if (optionL)
			{
				router.c((short) 2);
			}
			else
			{
				router.c((short) 3);
			}
			router.f(true);
			router.c(b);
			router.b(C);
			orientation.x = router;
			orientation.bL(graph);

			// The maps were registered under YqO.F and YqO.R only so the router could read them.
			// Here they are unregistered and passed to kX.
			graph.kR(YqO.F);
			graph.kX(orientationMap);
			graph.kR(YqO.R);
			graph.kX(directionMap);

			if (!keepDirection)
			{
				if (nodeLabels)
				{
					eF(graph);
				}
				eB(graph);
			}

			// If the graph had no descriptor provider before, the key is removed; otherwise the
			// original provider is registered again.
			if (edgeLayoutDescriptors == null)
			{
				graph.kR(bkt);
			}
			else
			{
				((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(bkt, edgeLayoutDescriptors);
			}
			new Ls().bL(graph);
		}


		/// <summary>
		/// Merges two evaluators. The style comes from Y, and the flag value is non-zero only when
		/// exactly one of the two styles is supported. Example: lower style 2 and upper style 0
		/// give Y(2,0) = 2; if only one side supports its style, u(2, true) returns 4.
		/// </summary>
		private iU t(iU lower, iU upper)
		{
			sbyte lowerStyle = (sbyte) lower.e;
			sbyte upperStyle = (sbyte) upper.e;
			sbyte combinedStyle = Y(lowerStyle, upperStyle);
			bool lowerSupported = lower.XC((iC) lowerStyle);
			bool upperSupported = upper.XC((iC) upperStyle);
			bool supported = F(lowerSupported, upperSupported);
			int combinedLS = u(combinedStyle, supported);
			iU returnCodomain = new iU((iC) combinedStyle);
			returnCodomain.C = (iE) combinedLS;
			returnCodomain.H = false;
			return returnCodomain;
		}

		/// <summary>
		/// Maps style to flag value: 2 to 4, 0 to 1, 3 to 2 and 1 to 8. Any unsupported case gives
		/// 0, and a supported style outside 0–3 throws.
		/// </summary>
		private int u(sbyte style, bool supported)
		{
			if (supported)
			{
				switch (style)
				{
					case 2:
						return 4;
					case 0:
						return 1;
					case 3:
						return 2;
					case 1:
						return 8;
					default:
						throw new System.ArgumentException(nz.T(style, '\u0364', 796));
				}
			}
			return 0;
		}



		private bool F(bool first, bool second)
		{
			// Exclusive or: true only when exactly one of the two is supported.
			return first ^ second;
		}



		private sbyte Y(sbyte first, sbyte second)
		{
			// The table gives (first + second) mod 4. For example, Y(3, 2) = 5 mod 4 = 1. Any
			// input outside 0–3 throws.
			switch (first)
			{
				case 1:
					switch (second)
					{
						case 0:
							return 1;
						case 1:
							return 2;
						case 2:
							return 3;
						case 3:
							return 0;
					}
					throw new System.ArgumentException(nz.T(second, '\u031A', 866));
				case 2:
					switch (second)
					{
						case 0:
							return 2;
						case 1:
							return 3;
						case 2:
							return 0;
						case 3:
							return 1;
					}
					throw new System.ArgumentException(nz.T(second, '\u03FF', 903));
				case 3:
					switch (second)
					{
						case 0:
							return 3;
						case 1:
							return 0;
						case 2:
							return 1;
						case 3:
							return 2;
					}
					throw new System.ArgumentException(nz.T(second, '\u039A', 994));
				case 0:
					switch (second)
					{
						case 0:
							return 0;
						case 1:
							return 1;
						case 2:
							return 2;
						case 3:
							return 3;
					}
					throw new System.ArgumentException(nz.T(second, '\u008F', 247));
				default:
					throw new System.ArgumentException(System.Convert.ToString(first));
			}
		}



		internal virtual void eF(RW graph)
		{
			// For each edge that has an iW array under iz.H, each element's x is set from
			// elementMap, and then bx is called on the map. Edges without elements are skipped.
			Yx edgeElements = graph.yT(iz.H);
			Rq edges = graph.fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				if (edgeElements != null)
				{
					iW[] elements = (iW[]) edgeElements.j(edge);
					if (elements != null)
					{
						for (int l = 0; l < elements.Length; l++)
						{
							iW element = elements[l];
							fY node = (fY) elementMap.yv(element);
							element.x = node;
						}
					}
				}
				edges.G();
			}
			elementMap.bx();
		}


		/// <summary>
		/// Swaps the providers under Up.E and Up.x and exchanges H and t in each descriptor under
		/// bkt. Because both steps are swaps, calling this twice leaves these providers and fields
		/// as they were. Edges whose descriptor is null are skipped.
		/// </summary>
		internal virtual void eB(RW graph)
		{
			Rq edges = graph.fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				Yf points = graph.lG(edge);
				graph.kH(edge);
				points.O();
				graph.O(edge, points);
				edges.G();
			}

			Yx origHEdges = graph.yT(Up.E);
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(Up.E, graph.yT(Up.x));
			((zaldaNia.jalsaTro.Algorithms.Graph) graph).l(Up.x, origHEdges);

			Yx descriptors = graph.yT(bkt);
			Rq descriptorEdges = graph.fp();
			while (descriptorEdges.h)
			{
				Yqi descriptor = (Yqi) descriptors.j(descriptorEdges.S);
				if (descriptor != null)
				{
					eA(descriptor);
				}
				descriptorEdges.G();
			}
		}


		private static void eA(Yqi ed)
		{
			double temp = ed.H;
			ed.H = ed.t;
			ed.t = temp;
		}

		/// <summary>
		/// Each edge whose orientation and direction entries both return false from d() goes to
		/// nodeMapper, which is undone by YY at the end.
		/// </summary>
		internal virtual void e(RW graph, Yz orientationMap, Yz directionMap)
		{
			bh nodeMapper = new bh(graph);

			Rq edges = graph.fp();
			while (edges.h)
			{
				YqO orientation = (YqO) orientationMap.j(edges.S);
				YqO direction = (YqO) directionMap.j(edges.S);
				if (!orientation.d() && !direction.d())
				{
					nodeMapper.bD(edges.S);
				}
				edges.G();
			}

			int[] nodeLevel = new int[graph.I];
			fp.Q(graph, nodeLevel);
			Rx replacements = new Rz();
			Rq levelEdges = graph.fp();
			while (levelEdges.h)
			{
				Yh edge = levelEdges.S;
				if (nodeLevel[edge.R.U] < nodeLevel[edge.e.U])
				{
					YqO orientation = (YqO) orientationMap.j(levelEdges.S);
					if (replacements.yv(orientation) == null && orientation.d())
					{
						replacements.U(orientation, new YqO(orientation.h(), orientation.b(), 1, false, 1));
					}
					YqO direction = (YqO) directionMap.j(levelEdges.S);
					if (replacements.yv(direction) == null && direction.d())
					{
						replacements.U(direction, new YqO(direction.h(), direction.b(), 1, false, 1));
					}
				}
				levelEdges.G();
			}

			Rq allEdges = graph.fp();
			while (allEdges.h)
			{
				Yh edge = allEdges.S;
				YqO orientation = (YqO) orientationMap.j(edge);
				if (orientation != null && replacements.yn(orientation))
				{
					orientationMap.j(edge, replacements.yv(orientation));
				}
				YqO direction = (YqO) directionMap.j(edge);
				if (direction != null && replacements.yn(direction))
				{
					directionMap.j(edge, replacements.yv(direction));
				}
				allEdges.G();
			}
			nodeMapper.YY();
		}


		/// <summary>
		/// By default, every edge gets one YqO that serves as both its orientation and its
		/// direction: edges marked under bkw get (1,2,2), all others (0,2,1). H then overwrites
		/// these defaults for grouped edges.
		/// </summary>
		private void c(RW graph, Yz orientationMap, Yz directionMap)
		{
			Yx incrEdges = graph.yT(bkw);
			Yx origHEdges = graph.yT(Up.E);
			Yx origVEdges = graph.yT(Up.x);
			Rq edges = graph.fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				if (incrEdges != null && incrEdges.V(edge))
				{
					YqO o2gOrdinary = new YqO(1, 2, 2, false, 1);
					orientationMap.j(edge, o2gOrdinary);
					directionMap.j(edge, o2gOrdinary);
				}
				else
				{
					YqO o2gIncr = new YqO(0, 2, 1, false, 1);
					orientationMap.j(edge, o2gIncr);
					directionMap.j(edge, o2gIncr);
				}
				edges.G();
			}
			H((zaldaNia.jalsaTro.Algorithms.Graph) graph, origHEdges, true, incrEdges, orientationMap);
			H((zaldaNia.jalsaTro.Algorithms.Graph) graph, origVEdges, false, incrEdges, directionMap);
		}


		/// <summary>
		/// Returns true when there is no Up.E provider, and false when Up.E exists but Up.x does
		/// not. Otherwise it counts the edges with a value in each provider and returns true when
		/// the Up.x count is at least the Up.E count. Example: three edges in each gives true.
		/// </summary>
		private bool eg(RW graph)
		{
			Yx origHEdges = graph.yT(Up.E);
			Yx origVEdges = graph.yT(Up.x);
			if (origHEdges == null)
			{
				return true;
			}
			if (origVEdges == null)
			{
				return false;
			}
			int olderVEdges = 0;
			int olderHEdges = 0;
			Rq localEdges = graph.fp();
			while (localEdges.h)
			{
				Yh localEdge = localEdges.S;
				if (origHEdges.j(localEdge) != null)
				{
					olderHEdges++;
				}
				if (origVEdges.j(localEdge) != null)
				{
					olderVEdges++;
				}
				localEdges.G();
			}
			return olderVEdges >= olderHEdges;
		}


		/// <summary>
		/// Groups edges by the pair (their origEdges value, their R endpoint when horizontal or
		/// their e endpoint otherwise). Each group whose C exceeds 1 gets one shared YqO. That YqO
		/// has first and third arguments 1 and 2 if any edge in the group is marked under bkw, and
		/// 0 and 1 otherwise; its fourth argument is !horizontal. Ungrouped edges keep the defaults
		/// set in c.
		/// </summary>
		private void H(zaldaNia.jalsaTro.Algorithms.Graph graph, Yx origEdges, bool horizontal, Yx incrEdges, Yz yEdgeToEdgeType)
		{
			if (origEdges == null)
			{
				return;
			}
			Yf edgesFilter = new Yf();
			Rx edgeGroups = new Rz();
			Rq edges = graph.fp();
			while (edges.h)
			{
				Yh edge = edges.S;
				if (origEdges.j(edge) != null)
				{
					object pair = new zaldaNia.jalsaTro.Algorithms.Util.Tuple(origEdges.j(edge), horizontal ? edge.R : edge.e);
					RU currEdgeGroup = (RU) edgeGroups.yv(pair);
					if (currEdgeGroup == null)
					{
						currEdgeGroup = new RU(edge);
						edgeGroups.U(pair, currEdgeGroup);
						edgesFilter.Add(currEdgeGroup);
					}
					else
					{
						currEdgeGroup.Add(edge);
					}
				}
				edges.G();
			}

			Yk edgeGroupKeys = edgesFilter.v();
			while (edgeGroupKeys.h)
			{
				RU currGroup = (RU) edgeGroupKeys.U;
				if (currGroup.C > 1)
				{
					bool incrEdgeIncluded = false;
					Rq localEdges = currGroup.A();
					while (localEdges.h)
					{
						if (incrEdges != null && incrEdges.V(localEdges.S))
						{
							incrEdgeIncluded = true;
							break;
						}
						localEdges.G();
					}
					YqO edgesG2d = new YqO(incrEdgeIncluded ? (short) 1 : (short) 0, (short) 1, incrEdgeIncluded ? (short) 2 : (short) 1, !horizontal, 1);
					Rq groupEdges = currGroup.A();
					while (groupEdges.h)
					{
						yEdgeToEdgeType.j(groupEdges.S, edgesG2d);
						groupEdges.G();
					}
				}
				edgeGroupKeys.G();
			}
		}


		/// <summary>
		/// Accepts every graph.
		/// </summary>
		public override bool RO(RW graph)
		{
			return true;
		}


		public static readonly Object bkt = Yqb.bkj;
		/// <summary>
		/// Key of the provider that marks edges; c and H read it to pick the marked variants of
		/// YqO.
		/// </summary>
		public static readonly Object bkw = "#DIRECTED_EDGE_DPKEY";
	}

}
