/*
 * Lays out a graph inside a partition grid. RG snapshots the nodes and edges, copies per-edge cell
 * parameters into a temporary provider, sorts port candidates and resizes qualifying group nodes.
 * It then splits some edges at new nodes before running an inner YqG with packer, placer, assigner
 * and router stages. The grid, graph and partition live in fields only during one RG call, and H,
 * o and yF rely on them. Afterwards the caller's cell-parameter provider is put back and the
 * fields are cleared.
 */
namespace b
{
	internal sealed partial class Yqn:tL
	{
		/// <summary>
		/// Starts with spacing 25 and its own default cell parameters; the partition stays null
		/// until a(Yfj) sets one.
		/// </summary>
		public Yqn()
		{
			partition = null;
			D = false;
			base.B = false;
			base.E = new YfE();
			((tL)this).i = true;
			defaultCellParameters = new Yqi();
			this.b(25);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool e()
		{
			return primaryMode;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(bool value)
		{
			primaryMode = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(Yfj value)
		{
			partition = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public Yqi a()
		{
			return defaultCellParameters;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(Yqi value)
		{
			defaultCellParameters = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int b()
		{
			return spacing;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			spacing = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return packingLevel;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			packingLevel = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool c()
		{
			return this.mediumQuality;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			this.mediumQuality = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool g()
		{
			return highQuality;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value)
		{
			highQuality = value;
		}
        public override bool RO(RW layoutGraph)
        {
            return true;
        }
        public override void RG(RW layoutGraph)
		{
            // The node list bli and edge list R are taken on entry, so R holds only edges present
            // before any split; the packer and placer receive that list.
            graph = layoutGraph;
            bli = new RY();
            R = new RU();
            bli.x((Yk)graph.fu());
            R.x((Yk)graph.fp());

		    // yF runs before the provider is replaced, so values come from the caller's map, or
		    // from the default for edges lacking an entry.
		    Yx previousCells = graph.yT(YqC.W);
		    Yz edgeCells = bE.t();
		    Rq edges = graph.fp();
		    while (edges.h)
		    {
		        Yh edge = edges.S;
		        Yqi cell = yF(edge);
		        if (cell != null)
		        {
		            edgeCells.j((object)edge, (object)cell.H());
		        }
		        edges.G();
		    }
		    ((zaldaNia.jalsaTro.Algorithms.Graph)graph).l(YqC.W, (Yx)edgeCells);
		    Yz portOrders = graph.fx();
		    Yx portCandidates = graph.yT(iz.H);
		    if (portCandidates != null)
		    {
		        Rq candidateEdges = layoutGraph.fp();
		        while (candidateEdges.h)
		        {
		            Yh candidateEdge = candidateEdges.S;
		            // For each edge with a candidate array under iz.H, the array is copied into a
		            // list and sorted with FPm by direction rank.
		            iW[] candidates = (iW[])portCandidates.j(candidateEdge);
		            if (candidates != null)
		            {
		                Rt sortedCandidates = l(candidates);
		                YM.B(sortedCandidates, new FPm());
		                portOrders.j((object)candidateEdge, (object)sortedCandidates);
		            }
		            candidateEdges.G();
		        }
		    }
		    // A partition set through a(Yfj) is used for this run only, since it is cleared at the
		    // end; without one, YfV.l builds it from the graph.
		    if (partition == null)
		    {
		        partition = YfV.l(graph);
		    }
		    Yx minimumSizes = graph.yT(UR.W);
		    if (minimumSizes != null)
		    {
		        iM groupInfo = new iM(graph);
		        RR nodes = graph.fu();
		        while (nodes.h)
		        {
		            RL node = nodes.d;
		            Yft nodeCell = partition.a(node);
		            // Only nodes whose cell passes iw() and that groupInfo.ll accepts are resized.
		            // Each side combines the current and minimum size through Ybi.FSm.h, and nodes
		            // without a minimum keep their size.
		            if (nodeCell != null && nodeCell.iw() && groupInfo.ll(node))
		            {
		                Yp minimumSize = (Yp)minimumSizes.j(node);
		                Yp size = graph.lh(node);
		                if (minimumSize != null)
		                {
		                    graph.P(node, Ybi.FSm.h(size.q, minimumSize.q, 782, 892), Ybi.FSm.h(size.Y, minimumSize.Y, 25, 107));
		                }
		            }
		            nodes.G();
		        }
		        groupInfo.xs();
		    }
		    // Every edge of the grid's own graph is registered with the grid before o adds any
		    // split edges.
		    grid = new Yfn(graph, partition);
		    Rq gridEdges = grid.d().fp();
		    while (gridEdges.h)
		    {
		        grid.Ke(gridEdges.S);
		        gridEdges.G();
		    }
		    o(portOrders, edgeCells);
		    // Runs after o, so the grid already holds any split parts when YfM.t orders its edges
		    // for KA.
		    RU orderedEdges = YfM.t(grid.d(), grid.e());
		    Rq orderedCursor = orderedEdges.A();
		    while (orderedCursor.h)
		    {
		        grid.KA(orderedCursor.S);
		        orderedCursor.G();
		    }
		    Yfs.H(grid, portOrders, edgeCells);
		    YqG layouter = new YqG();
		    layouter.a(spacing);
		    layouter.a(defaultCellParameters);
		    ((tL)layouter).i = false;
		    layouter.a(grid);
		    Yfd packer = new Yfd(grid, R);
		    packer.a(packingLevel);
		    packer.b(highQuality);
		    packer.a(this.mediumQuality);
		    layouter.a((Yqk)packer);
		    layouter.D = false;
		    YiW placer = new YiW(grid, R);
		    layouter.a((Yqd)placer);
		    Yfi assigner = new Yfi();
		    assigner.a(partition);
		    assigner.a(grid);
		    layouter.a((YqE)assigner);
		    YiM router = new YiM();
		    // Router mode is 1 when primaryMode is set and 3 otherwise; Yqx.C is published as
		    // bW.nu built from 5.
		    router.a(primaryMode ? 1 : 3);
		    ((zaldaNia.jalsaTro.Algorithms.Graph)graph).l(Yqx.C, bW.nu((object)5));
		    layouter.a((Yqt)router);
		    // The e and a switches follow whether the graph carries providers under iz.t and iz.H.
		    layouter.e(!(graph.yT(iz.t) == null));
		    layouter.a(!(graph.yT(iz.H) == null));
		    layouter.a((YYb)new Yfp(portOrders));
		    layouter.d(false);
		    layouter.c(false);
		    layouter.G = false;
		    layouter.bL(graph);
		    // H runs before grid.H and before the fields are cleared, since it reads graph and
		    // grid.
		    H();
		    grid.H();
		    new Ls().bL(graph);
		    // The caller's provider goes back under YqC.W, or the key is removed when there was
		    // none, so the copied map never outlives the run.
		    if (previousCells == null)
		    {
		        graph.kR(YqC.W);
		    }
		    else
		    {
		        ((zaldaNia.jalsaTro.Algorithms.Graph)graph).l(YqC.W, previousCells);
		    }
		    partition = null;
		    grid = null;
		    graph = null;
		    R = null;
		    bli = null;
		}
		private static Rt l(object[] items)
		{
		    Rt list = new Rt(items.Length);
		    for (int index = 0; index < items.Length; index++)
		    {
		        list.Add(items[index]);
		    }
		    return list;
		}
		/// <summary>
		/// For each edge that the grid maps to a part list, passes the e of that list's t() to
		/// graph.t.
		/// </summary>
		internal void H()
		{
		    Rq edges = graph.fp();
		    while (edges.h)
		    {
		        RU parts = grid.Kj(edges.S);
		        if (parts != null)
		        {
		            graph.t(parts.t().e);
		        }
		        edges.G();
		    }
		}
		/// <summary>
		/// Self-loops are skipped. When Yfa.B of the two end cells returns one of them, the edge
		/// becomes two parts joined by a new zero-size node in a fresh cell under that cell's iv().
		/// Port orders and cell parameters move to the parts before grid.Pb records the split and
		/// yR receives the original edge.
		/// </summary>
		private void o(Yz portOrders, Yz edgeCells)
		{
		    Rq edges = graph.fp();
		    edges.v();
		    while (edges.h)
		    {
		        Yh edge = edges.S;
		        if (!object.ReferenceEquals(edge.R, edge.e))
		        {
		            YfC sourceCell = partition.a(edge.R);
		            YfC targetCell = partition.a(edge.e);
		            YfC commonCell = (YfC)Yfa.B(sourceCell, targetCell);
		            if (object.ReferenceEquals(commonCell, sourceCell) || object.ReferenceEquals(commonCell, targetCell))
		            {
		                YfC splitCell = (YfC)commonCell.iv();
		                RL splitNode = graph.p();
		                graph.P(splitNode, 0d, 0d);
		                YfC nodeCell = partition.PR(splitCell, splitNode);
		                splitCell.a((Yft)nodeCell);
		                Yh firstPart = graph.o(edge.R, splitNode);
		                Yh secondPart = graph.o(splitNode, edge.e);
		                RU parts = new RU();
		                parts.Y((object)firstPart);
		                parts.Y((object)secondPart);
		                p(edge, parts, portOrders, false);
		                t(edge, parts, edgeCells);
		                grid.Pb(edge, parts);
		                graph.yR(edge);
		            }
		        }
		        edges.n();
		    }
		}
		/// <summary>
		/// Prefers the edge's entry in the YqC.W provider and falls back to the default parameters
		/// when the provider or the entry is missing.
		/// </summary>
		private Yqi yF(Yh edge)
		{
		    Yx cells = graph.yT(YqC.W);
		    if (cells != null && cells.j(edge) != null)
		    {
		        return (Yqi)cells.j(edge);
		    }
		    return defaultCellParameters;
		}
		/// <summary>
		/// A new part gets original.H(), with H zeroed unless it is first and t zeroed unless it is
		/// last. For two parts, part 0 keeps H but loses t, and part 1 loses H but keeps t. A part
		/// with its own data instead merges u, plus H on the first part and t on the last. Edges
		/// without parameters are skipped.
		/// </summary>
		private void t(Yh edge, RU parts, Yz edgeCells)
		{
		    Yqi original = (Yqi)edgeCells.j((object)edge);
		    if (original == null)
		    {
		        return;
		    }
		    int index = 0;
		    Rq partCursor = parts.A();
		    while (partCursor.h)
		    {
		        Yh part = partCursor.S;
		        Yqi partData = (Yqi)edgeCells.j((object)part);
		        if (partData == null)
		        {
		            partData = original.H();
		            if (index > 0)
		            {
		                partData.H = 0d;
		            }
		            if (index < parts.C - 1)
		            {
		                partData.t = 0d;
		            }
		            edgeCells.j((object)part, (object)partData);
		        }
		        else
		        {
		            partData.u = Ybi.FSm.h(partData.u, original.u, 427, 473);
		            if (index == 0)
		            {
		                partData.H = Ybi.FSm.h(partData.H, original.H, 421, 471);
		            }
		            if (index == parts.C - 1)
		            {
		                partData.t = Ybi.FSm.h(partData.t, original.t, 431, 477);
		            }
		        }
		        partCursor.G();
		        index++;
		    }
		}
		internal static long u(ref System.DateTime time, short first, char second)
        {
            long result = 0L;
            int square = 0;
            int counter = 0;
            char[] primaryTable = xR.pW;
            char[] secondaryTable = YOE.FeS.M;
            int state = 6;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        state = 4;
                        break;
                    case 2:
                    case 5:
                        return result;
                    case 3:
                        result = time.Ticks;
                        state = 7;
                        break;
                    case 4:
                        state = ((first ^ second) - 69 ^ counter) == 0 ? 3 : primaryTable[192] - 61199;
                        break;
                    case 6:
                        counter = 0;
                        state = primaryTable[111] - 52664;
                        break;
                    case 7:
                        counter++;
                        square = second * second;
                        square = second + square;
                        state = 9;
                        break;
                    case 8:
                        state = 7;
                        break;
                    case 9:
                        state = square % 2 == 0 ? 2 : secondaryTable[173] - 51127;
                        break;
                    case 11:
                        result = 0L;
                        state = 7;
                        break;
                    default:
                        state = 6;
                        break;
                }
            }
        }

		/// <summary>
		/// Run state: set by RG and cleared at its end.
		/// </summary>
		private Yfn grid;
		private RW graph;
		private Yfj partition;
		private int spacing;
		private Yqi defaultCellParameters;
		private int packingLevel = 1;
		private bool mediumQuality = true;
		private bool highQuality = true;
		private bool primaryMode = true;

        internal sealed partial class FPm : System.Collections.IComparer
        {
            /// <summary>
            /// Orders port candidates by the rank l gives their direction x, lowest first; equal
            /// ranks compare as 0.
            /// </summary>
            public int Compare(object first, object second)
			{
				iW firstCandidate = (iW) first;
				iW secondCandidate = (iW) second;
                fY firstDirection = firstCandidate.x;
                fY secondDirection = secondCandidate.x;
                int firstRank = l(firstDirection);
                int secondRank = l(secondDirection);
				if (firstRank < secondRank)
				{
					return - 1;
				}
				if (firstRank > secondRank)
				{
					return 1;
				}
				return 0;
			}
        }
        /// <summary>
        /// Debug output: for each node of structure.k(), writes a node header and then its
        /// out-edges, one tab-indented line each, to the console.
        /// </summary>
        protected void b(YRM structure)
        {
            RR nodes = structure.k().fu();
            while (nodes.h)
            {
                RL node = nodes.d;
                YRp.FSI.T<string, System.IO.TextWriter>(Ef.kU.l('ż', 288), Gx.H<object, object, object>("\nNode [", node, "]: ", 828, 883), '\u0085', 149);
                YRp.FSI.T<string, System.IO.TextWriter>(Ef.kU.l('Ñ', 141), "Outedges: ", 'ʔ', 644);
                Rq outEdges = node.yI();
                while (outEdges.h)
                {
                    System.Console.Out.WriteLine(string.Concat((object)"\t", (object)outEdges.S));
                    outEdges.G();
                }
                nodes.G();
            }
        }
		/// <summary>
		/// Debug output: writes a faces heading, then the hd() value of each face from
		/// structure.Q() on its own line.
		/// </summary>
		protected void a(YRM structure)
		{
            YRp.FSI.T<string, System.IO.TextWriter>(Ef.kU.l('\u000F', 83), "\nFaces: \n------", 'į', 319);
			YfY faces = structure.Q();
			while (faces.h)
			{
                Ef.kU.l('Ƃ', 478).WriteLine((object)faces.hd());
				faces.G();
			}
		}
	}
}
