/*
 * Runs a partition-based layout stage over a graph and removes its own temporary registrations
 * afterwards. The settings held by the paired accessor methods are read only when ld runs, which
 * registers an orientation and a node-type map, lets Gll compute a partition, and then builds a
 * GVO stage from a placement phase, a routing phase, a GGd compactor and a GGi step. Placement and
 * routing come either from the existing sketch (GGu and GGc) or from components found by Glb,
 * depending on useExistingLayout. The nested SpacingUpdater carries per-edge spacing over to the
 * parts an edge is split into.
 */
namespace p
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	internal sealed class GVM:uZ
	{
		private Gt sourceGroupInfo;
		private Gt targetGroupInfo;
		private bool useExistingLayout;
		private short primaryStyle;
		private short secondaryStyle;
		private Gke placer;
		private bool compactEnabled;
		private bool routingOption;
		private bool considerNodeLabels;
		private bool considerEdgeLabels;
		private GVn spacing;
		private fA orientation;
		/// <summary>
		/// Defaults used when no setter is called: grid 25, optimization on, maximum 50, alignment
		/// policy 2 and the final partitioner step on.
		/// </summary>
		private int gridSize = 25;
		private bool optimizeEnabled = true;
		private int maximumValue = 50;
		private short firstPolicy = 1;
		private short secondPolicy = 1;
		private short alignmentPolicy = 2;
		private bool finalStepEnabled = true;
		/// <summary>
		/// The placer defaults to a new Gkl and can be replaced through a(Gke) before ld runs.
		/// </summary>
		public GVM(fA orientation)
		{
			placer = new Gkl();
			this.orientation = orientation;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public GVn f()
		{
			return spacing;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(GVn value)
		{
			spacing = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool n()
		{
			return considerEdgeLabels;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			considerEdgeLabels = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool g()
		{
			return considerNodeLabels;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value)
		{
			considerNodeLabels = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int o()
		{
			return gridSize;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			gridSize = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return useExistingLayout;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(bool value)
		{
			useExistingLayout = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public short m()
		{
			return firstPolicy;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(short value)
		{
			firstPolicy = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public short i()
		{
			return primaryStyle;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(short value)
		{
			primaryStyle = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public short k()
		{
			return secondPolicy;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void d(short value)
		{
			secondPolicy = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public short h()
		{
			return secondaryStyle;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void e(short value)
		{
			secondaryStyle = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public short c()
		{
			return alignmentPolicy;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(short value)
		{
			alignmentPolicy = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool j()
		{
			return optimizeEnabled;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void f(bool value)
		{
			optimizeEnabled = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int b()
		{
			return maximumValue;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			maximumValue = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public Gke d()
		{
			return placer;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(Gke value)
		{
			placer = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void g(bool value)
		{
			compactEnabled = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool value)
		{
			finalStepEnabled = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void d(bool value)
		{
			routingOption = value;
		}
		public bool lU(WO graph)
		{
			return true;
		}
		public void ld(WO graph)
		{
			// The previous orientation is read without a null check, so a provider must already
			// exist under this key; the last line of ld puts that value back.
			Gt orientationProvider = graph.lm("PARTITION_ORIENTATION_DPKEY");
			fA previousOrientation = (fA) orientationProvider.g(graph);
			graph.I("PARTITION_ORIENTATION_DPKEY", us.o(orientation));
			new GM();
			// Every node is typed 5 in a fresh map, which is registered under GGd.T for the phases
			// below and removed again after the layout.
			WQ nodeTypes = graph.Uk();
			graph.I(GGd.T, (Gt) nodeTypes);
			for(Wu nodes = graph.Ug(); nodes.e; nodes.V())
			{
				nodeTypes.J(nodes.h, 5);
			}
			Gll partitioner = new Gll();
			WV spacings = (WV) graph.lm(GVX.btn);
			// The partitioner gets a SpacingUpdater bound to the spacing map registered under
			// GVX.btn, whose im method copies spacing onto edge parts.
			partitioner.j(new SpacingUpdater(this, graph, spacings));
			partitioner.a(useExistingLayout);
			sourceGroupInfo = graph.lm(GVh.W);
			targetGroupInfo = graph.lm(GVh.r);
			// The partition map filled here is shared by both branches and by mO after the layout.
			WQ partition = graph.Uk();
			partitioner.e(graph, partition, sourceGroupInfo, targetGroupInfo, nodeTypes);
			GVO stage = new GVO();
			stage.a(gridSize);
			stage.a(spacing);
			WV nodeData = null;
			WV sketchData = null;
			Glb components = null;
			WV componentData = null;
			WV extraData = null;
			GVt firstPhase;
			GVZ secondPhase;
			// With useExistingLayout both phases work from a single sketch map; otherwise Glb
			// finds components and the partitioner's second e overload fills three extra maps that
			// placement and routing share.
			if(useExistingLayout)
			{
				sketchData = graph.UV();
				GGu sketchPlacement = new GGu();
				sketchPlacement.a(true);
				sketchPlacement.a(sketchData);
				firstPhase = sketchPlacement;
				GGc sketchRouting = new GGc();
				sketchRouting.b(sketchData);
				sketchRouting.b(100);
				sketchRouting.a(20);
				secondPhase = sketchRouting;
			}
			else
			{
				components = new Glb(graph);
				nodeData = graph.UV();
				componentData = graph.UV();
				extraData = graph.UV();
				partitioner.e(graph, components, componentData, partition, extraData);
				Gls placement = new Gls();
				placement.hb(components);
				placement.b(componentData);
				placement.b(true);
				placement.a(partition);
				placement.e(nodeData);
				placement.c(extraData);
				placement.a(optimizeEnabled);
				placement.a(partitioner.b());
				placement.a(maximumValue);
				firstPhase = placement;
				Gli routing = new Gli();
				routing.a(routingOption);
				routing.a(components);
				routing.d(componentData);
				routing.a((Gt) nodeData);
				routing.a(partition);
				routing.e(extraData);
				routing.c(partitioner.b());
				routing.a(placer);
				secondPhase = routing;
			}
			// The compactor takes the grid size through o(), the two styles, the alignment policy
			// as an int and the compaction flag.
			GGd compactor = new GGd();
			compactor.b(compactEnabled);
			compactor.ae(o());
			compactor.a(primaryStyle);
			compactor.b(secondaryStyle);
			compactor.a((int) alignmentPolicy);
			compactor.a(true);
			stage.a(firstPhase);
			stage.a(secondPhase);
			stage.a((GGV) compactor);
			stage.a((GGA) new GGi());
			// This flag is true only when the graph has a provider under kG.d, while e receives
			// the node-label setting.
			stage.a(graph.lm(kG.d) != null);
			stage.e(considerNodeLabels);
			// y is called after every phase is set and before ld runs the stage.
			stage.y();
			stage.ld(graph);
			if(finalStepEnabled)
			{
				partitioner.mO(graph, partition);
			}
			// Only the maps created by the branch that ran are disposed; the component object of
			// the other branch is still null here.
			if(useExistingLayout)
			{
				graph.UY(sketchData);
			}
			else
			{
				components.L();
				graph.UY(nodeData);
				graph.UY(componentData);
				graph.UY(extraData);
			}
			// Teardown removes the partition, lets the partitioner clean up, drops the GGd.T
			// registration, disposes the node-type map and restores the orientation read at the
			// start.
			graph.Uj(partition);
			partitioner.a((Graph) graph);
			graph.UQ(GGd.T);
			graph.Uj(nodeTypes);
			graph.I("PARTITION_ORIENTATION_DPKEY", us.o(previousOrientation));
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(GfR value)
		{
		}
		public void B()
		{
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return 0;
		}
		private sealed class SpacingUpdater:GdR
		{
			private readonly WO graph;
			private readonly WV spacings;
			private readonly GVM owner;
			internal SpacingUpdater(GVM owner, WO graph, WV spacings)
			{
				this.owner = owner;
				this.graph = graph;
				this.spacings = spacings;
			}
			public void Xq(GZ edge, Gki[] first, Gki[] second)
			{
			}
			public void im(GZ edge, GZ[] parts)
			{
				// Only edges with registered spacing are handled; each part either gets its own
				// copy of that spacing or has its existing values merged with it through
				// Gfs.jWK.w.
				GVn edgeSpacing = (GVn) spacings.g(edge);
				if(edgeSpacing != null)
				{
					for(int i = 0; i < parts.Length; i++)
					{
						GZ part = parts[i];
						GVn partSpacing = (GVn) spacings.g(part);
						if(partSpacing == null)
						{
							// A copy is stored so parts never share one mutable GVn with the
							// original edge.
							spacings.V(part, edgeSpacing.A());
							continue;
						}
						partSpacing.G = Gfs.jWK.w(partSpacing.G, edgeSpacing.G, 927, 927);
						// G is merged into every part, X only into the first and s only into the
						// last; with three parts, part 0 gets G and X, part 1 only G and part 2 G
						// and s, and a single part gets all three.
						if(i == 0)
						{
							partSpacing.X = Gfs.jWK.w(partSpacing.X, edgeSpacing.X, 581, 581);
						}
						if(i == parts.Length - 1)
						{
							partSpacing.s = Gfs.jWK.w(partSpacing.s, edgeSpacing.s, 716, 716);
						}
					}
				}
			}
			public void ir(GZ[] parts, GZ edge)
			{
			}
			public void Xm(GZ edge, Gki[] first, Gki[] second)
			{
			}
		}
	}
}
