/*
 * Configures and runs one YqG layout pass over a graph whose edges can be bundled into source and
 * target groups. bL installs its own orientation and temporary node maps on the graph, and lets a
 * YCz grouping step build group nodes. It then picks one of two stage pairs: a simple YqV/YqM
 * pair, or a YnY/YnR pair sharing an Ynq network with flow and cost maps. After the run it
 * optionally post-processes the groups, releases every map it created and restores the previous
 * orientation provider. YqO holds per-group settings and the keys the group providers are
 * registered under.
 */
namespace b
{
	internal sealed class Yqf:Lj
	{
        /// <summary>
        /// Looked up again from the YqO.F and YqO.R keys on each bL run.
        /// </summary>
        private Yx sourceGroups;
        private Yx targetGroups;
        private bool simpleMode;
        protected short styleOne;
        protected short styleTwo;
        protected Yih orderStrategy;
        private bool routingOption;
        private bool labelingOption;
        private bool finalizeOption;
        private bool extraOption;
        private Yqi defaultCellParameters;
        private iU orientation;
        /// <summary>
        /// Defaults used when the setters are not called: spacing 25, ordering on, iteration limit
        /// 50, post-processing on.
        /// </summary>
        private int gridSpacing = 25;
        private bool orderOption = true;
        private int iterationLimit = 50;
        protected short optionOne = 1;
        protected short optionTwo = 1;
        private short styleThree = 2;
        private bool postProcess = true;

		/// <summary>
		/// The orientation is not applied here; bL installs it under the partition orientation key
		/// only for the length of one run.
		/// </summary>
		public Yqf(iU orientation) 
        { 
            orderStrategy = new Yiz();
            this.orientation = orientation;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Yqi f()
        { 
            return defaultCellParameters; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(Yqi value)
        { 
            defaultCellParameters = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool n()
        { 
            return extraOption; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool value)
        { 
            extraOption = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool g()
        { 
            return finalizeOption; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void b(bool value)
        { 
            finalizeOption = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int o()
        { 
            return gridSpacing; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void b(int value)
        { 
            gridSpacing = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool a()
        { 
            return simpleMode; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void c(bool value)
        { 
            simpleMode = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public short m()
        { 
            return optionOne; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(short value)
        { 
            optionOne = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public short i()
        { 
            return styleOne; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void b(short value)
        { 
            styleOne = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public short k()
        { 
            return optionTwo; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void d(short value)
        { 
            optionTwo = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public short h()
        { 
            return styleTwo; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void e(short value)
        { 
            styleTwo = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public short c()
        { 
            return styleThree; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void c(short value)
        { 
            styleThree = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool j()
        { 
            return orderOption; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void f(bool value)
        { 
            orderOption = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int b()
        { 
            return iterationLimit; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(int value)
        { 
            iterationLimit = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public Yih d()
        { 
            return orderStrategy; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(Yih value)
        {
            orderStrategy = value; 
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void g(bool value)
        {
            routingOption = value; 
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void e(bool value)
        {
            postProcess = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void d(bool value)
        {
            labelingOption = value;
        }
		public bool bb(RW graph)
		{
			return true;
		}		
		public void bL(RW graph)
		{
			// The old orientation is read first so it can be put back under the same key at the
			// end of the method.
			Yx orientationProvider = graph.yT("PARTITION_ORIENTATION_DPKEY");
			iU previousOrientation = (iU)orientationProvider.j(graph);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).l((object)"PARTITION_ORIENTATION_DPKEY", bW.nu(orientation));
			new Ys();
			// Every node is marked 5, and the map is published under Yqx.C until the cleanup at
			// the end.
			Rb nodeMarks = graph.fY();
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).l(Yqx.C, (Yx)nodeMarks);
			RR nodes = graph.fu();
			while (nodes.h)
			{
				nodeMarks.T((object)nodes.d, 5);
				nodes.G();
			}
			YCz grouping = new YCz();
			Yz cellProvider = (Yz)graph.yT(YqU.bkt);
			// FPO is the grouping's callback: when an edge is split, it hands the edge's cell
			// parameters on to the parts.
			grouping.u(new FPO(this, graph, cellProvider));
			grouping.a(simpleMode);
			sourceGroups = graph.yT(YqO.F);
			targetGroups = graph.yT(YqO.R);
			Rb groupNodes = graph.fY();
			// Fills groupNodes from the source and target group providers and the node marks. The
			// same map later feeds the stages and the post-processing.
			grouping.O(graph, groupNodes, sourceGroups, targetGroups, nodeMarks);
			YqG layouter = new YqG();
			layouter.a(gridSpacing);
			layouter.a(defaultCellParameters);
			// Only the maps of the chosen branch are created, so the cleanup below disposes of
			// them by the same simpleMode test.
			Yz edgeMap = null;
			Yz simpleEdgeMap = null;
			Ynq network = null;
			Yz flowMap = null;
			Yz costMap = null;
			Yqk firstStage;
			YqE secondStage;
			// Simple mode shares one edge map between YqV and YqM; YqM also gets the fixed values
			// 100 and 20.
			if (simpleMode)
			{
				simpleEdgeMap = graph.fx();
				YqV simpleFirst = new YqV();
				simpleFirst.a(true);
				simpleFirst.a(simpleEdgeMap);
				firstStage = simpleFirst;
				YqM simpleSecond = new YqM();
				simpleSecond.b(simpleEdgeMap);
				simpleSecond.b(100);
				simpleSecond.a(20);
				secondStage = simpleSecond;
			}
			else
			{
				// The second grouping.O overload fills the network together with the flow map,
				// group nodes and cost map. Both network stages then read these same objects.
				network = new Ynq(graph);
				edgeMap = graph.fx();
				flowMap = graph.fx();
				costMap = graph.fx();
				grouping.O(graph, network, flowMap, groupNodes, costMap);
				YnY networkFirst = new YnY();
				networkFirst.hb(network);
				networkFirst.b(flowMap);
				networkFirst.b(true);
				networkFirst.a(groupNodes);
				networkFirst.e(edgeMap);
				networkFirst.c(costMap);
				// orderOption and iterationLimit reach only the first stage, and labelingOption
				// and orderStrategy only the second; grouping.b() goes to both.
				networkFirst.a(orderOption);
				networkFirst.a(grouping.b());
				networkFirst.a(iterationLimit);
				firstStage = networkFirst;
				YnR networkSecond = new YnR();
				networkSecond.a(labelingOption);
				networkSecond.a(network);
				networkSecond.d(flowMap);
				networkSecond.a((Yx)edgeMap);
				networkSecond.a(groupNodes);
				networkSecond.e(costMap);
				networkSecond.c(grouping.b());
				networkSecond.a(orderStrategy);
				secondStage = networkSecond;
			}
			// The router takes routingOption, the grid spacing from o() and the three style
			// values, with styleThree widened to int.
			Yqx router = new Yqx();
			router.b(routingOption);
			router.ae(o());
			router.a(styleOne);
			router.b(styleTwo);
			router.a((int)styleThree);
			router.a(true);
			layouter.a(firstStage);
			layouter.a(secondStage);
			layouter.a((Yqt)router);
			layouter.a((YYb)new YYR());
			// Port handling is turned on only when the graph has a provider under iz.H.
			layouter.a(!(graph.yT(iz.H) == null));
			layouter.e(finalizeOption);
			// tk is called after all stages are set and before bL runs the layout.
			layouter.tk();
			layouter.bL(graph);
			// Post-processing runs before the maps are released, because it reads groupNodes.
			if (postProcess)
			{
				grouping.Pj(graph, groupNodes);
			}
			// Teardown goes in this order: the branch maps, group nodes, grouping state, the Yqx.C
			// key and the node marks. The saved orientation is restored last.
			if (simpleMode)
			{
				graph.kX(simpleEdgeMap);
			}
			else
			{
				network.Y();
				graph.kX(edgeMap);
				graph.kX(flowMap);
				graph.kX(costMap);
			}
			graph.kv(groupNodes);
			grouping.a((zaldaNia.jalsaTro.Algorithms.Graph)graph);
			graph.kR(Yqx.C);
			graph.kv(nodeMarks);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).l((object)"PARTITION_ORIENTATION_DPKEY", bW.nu(previousOrientation));
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(Yin value)
		{
		}
		public void Y()
		{
			
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return 0;
		}
        /// <summary>
        /// Split listener bound to one graph and one cell-parameter map; only sR does any work.
        /// </summary>
        private sealed class FPO : YOn
        {
            private readonly RW graph;
            private readonly Yz cellProvider;
            private readonly Yqf owner;
            internal FPO(Yqf owner, RW graph, Yz cellProvider)
            {
                this.owner = owner;
                this.graph = graph;
                this.cellProvider = cellProvider;
            }
            public void bR(Yh edge, YfR[] first, YfR[] second)
            {
            }
            /// <summary>
            /// If the split edge has no parameters, the parts are left untouched. A part without
            /// data receives original.H(). Otherwise its u is merged with the original's, the first
            /// part also merges H, and the last part also merges t. With three parts, part 0 merges
            /// u and H, part 1 only u, and part 2 u and t; a single part merges all three.
            /// </summary>
            public void sR(Yh edge, Yh[] parts)
            {
                Yqi original = (Yqi)cellProvider.j((object)edge);
                if (original == null)
                {
                    return;
                }
                for (int index = 0; index < parts.Length; index++)
                {
                    Yh part = parts[index];
                    Yqi partData = (Yqi)cellProvider.j((object)part);
                    if (partData == null)
                    {
                        cellProvider.j((object)part, (object)original.H());
                    }
                    else
                    {
                        partData.u = Ybi.FSm.h(partData.u, original.u, 534, 612);
                        if (index == 0)
                        {
                            partData.H = Ybi.FSm.h(partData.H, original.H, 768, 882);
                        }
                        if (index == parts.Length - 1)
                        {
                            partData.t = Ybi.FSm.h(partData.t, original.t, 931, 977);
                        }
                    }
                }
            }
            public void sP(Yh[] parts, Yh edge)
            {
            }
            public void bP(Yh edge, YfR[] first, YfR[] second)
            {
            }
        }
	} 
	/// <summary>
	/// Holder for five group settings with derived tests: e() is false only for packing mode 2, H()
	/// is true only for generation mode 1, and d() only for border mode 2.
	/// </summary>
	internal sealed class YqO{
		private short generationMode;
		private short packingMode;
		private short borderMode;
		private short distance;
		private bool option;

		public YqO(short generationMode, short packingMode, short borderMode, bool option, short distance) 
		{ 
			this.generationMode = generationMode; 
			this.packingMode = packingMode; 
			this.borderMode = borderMode;
			this.option = option;
			this.distance = distance;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public short h() 
		{ 
			return generationMode; 
		}
        [System.Runtime.CompilerServices.SpecialName]
        public short b() 
		{ 
			return packingMode; 
		}
        [System.Runtime.CompilerServices.SpecialName]
        public short c() 
		{ 
			return borderMode; 
		}
        [System.Runtime.CompilerServices.SpecialName]
        public bool g() 
		{ 
			return option; 
		}
        [System.Runtime.CompilerServices.SpecialName]
        public short f() 
		{
			return distance;
		}
        [System.Runtime.CompilerServices.SpecialName]
        public bool e() 
		{ 
			return !(packingMode == 2); 
		}
        public bool H()
        {
            return generationMode == 1;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool d()
        {
            return borderMode == 2;
        }

        /// <summary>
        /// Keys under which Yqf.bL looks up the source and target group providers.
        /// </summary>
        public static readonly object F = "yext.layout.orthogonal.mixed.Group.SOURCE_GROUP_KEY";
        public static readonly object R = "yext.layout.orthogonal.mixed.Group.TARGET_GROUP_KEY";	
	}
	
}
