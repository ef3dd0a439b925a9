/*
 * Lays out a node's children by handing the work to an HPM built for assistants, while a separate
 * child placer (an HPT attached at the parent's border by default) covers the other children. N
 * stores the maps, the graph and a fresh Sy in inherited fields, adjusts one edge, then delegates
 * to the HPM. Ic merges both placers' orders into a comparer that puts assistant edges first.
 */
namespace E
{
	/// 
	/// Places assistant children with a dedicated placer and all other
	/// children with a configurable child placer.
	/// 
	public partial class HPX : HCy
	{
		/// <summary>
		/// Key of the graph data provider whose V answer marks an edge's target as an assistant.
		/// </summary>
		public static readonly object G = "y.layout.tree.AssistantPlacer.ASSISTANT_DPKEY";

		private yk childPlacer;
		private HPM assistantPlacer;

		/// Creates a new <tt>HPX</tt> instance.
		public HPX() : this(HCy.pKm.O)
		{
		}

		/// Constructs a new instance with the given mode.
		public HPX(HCy.pKm mode)
			: base(mode)
		{
			assistantPlacer = new HPM(mode);
			// The connector mode passed here is replaced by pcF.j two lines below, after attaching
			// at the border is switched on.
			childPlacer = new HPT(mode, HCy.pcF.i);
			((HPT)childPlacer).l = true;
			((HPT)childPlacer).s = HCy.pcF.j;
		}

		///
		protected override yT WH(SN node)
		{
			throw new System.InvalidOperationException("Should not be called");
		}

		///
		public override void eU(SN node, SZ data)
		{
			assistantPlacer.eU(node, data);
		}

		///
		protected virtual yM.mQ u(SN node)
		{
			// Reads ccd, which N assigns, so this lookup only works once N has run for the current
			// graph.
			return (yM.mQ)ccd.q(node);
		}

		///
		public override yF gk(yM layouter, Sk graph, SN node)
		{
			// A node with no children gets no connector.
			if(node.Q == 0)
			{
				return null;
			}
			return new Connector(this, graph, node);
		}

		///
		public override double E
		{
			set
			{
				base.E = value;
				// HPM forwards the same value to its vertical and horizontal distances, so one
				// spacing covers both.
				assistantPlacer.E = value;
			}
		}

		///
		public override yM.mQ N(HF shapeMap, HF dataMap, Sk graph, SN root, yT direction)
		{
			// Leaf nodes return their stored shape without touching the inherited fields.
			if(root.Q == 0)
			{
				return (yM.mQ)shapeMap.q(root);
			}
			ccd = shapeMap;
			ccc = dataMap;
			cca = graph;
			cce = new Sy();
			HZ edge = L(graph, root);
			graph.q(edge, edge.j, edge.j.H, Su.x, edge.L, null, Su.j);
			return assistantPlacer.N(shapeMap, dataMap, graph, root, direction);
		}

		///
		protected override HCj Id(SN node, yT direction)
		{
			throw new System.InvalidOperationException("Should not be called");
		}

		/// Gets or sets the placer used for the children that are not assistants.
		public virtual yk b
		{
			get
			{
				return childPlacer;
			}
			set
			{
				childPlacer = value;
			}
		}

		///
		public override System.Collections.IComparer Ic()
		{
			// Only a child placer that is an HPv contributes an order; otherwise all
			// non-assistants compare as equal.
			System.Collections.IComparer assistantOrder = assistantPlacer.Ib(),
				childOrder = (childPlacer is HPv) ? ((HPv) childPlacer).Ib() : null;
			return u(assistantOrder, childOrder);
		}

		/// Creates a comparer that orders assistants before all other children.
		public static System.Collections.IComparer u(System.Collections.IComparer assistantOrder, System.Collections.IComparer childOrder)
		{
			return new AssistantComparer(assistantOrder, childOrder);
		}

		private sealed class AssistantComparer : System.Collections.IComparer
		{
			private readonly System.Collections.IComparer assistantOrder;
			private readonly System.Collections.IComparer childOrder;
			public AssistantComparer(System.Collections.IComparer assistantOrder, System.Collections.IComparer childOrder)
			{
				this.assistantOrder = assistantOrder;
				this.childOrder = childOrder;
			}
			public int Compare(object first, object second)
			{
				HZ firstEdge = (HZ)first;
				HZ secondEdge = (HZ)second;
				zaldaNia.jalsaTro.Algorithms.Graph graph = firstEdge.h;
				HF assistants = graph.gJ(HPX.G);
				// Without a registered assistant provider no edge counts as an assistant, so every
				// pair falls through to childOrder.
				bool firstIsAssistant = assistants != null && assistants.V(firstEdge.L);
				bool secondIsAssistant = assistants != null && assistants.V(secondEdge.L);
				// Example: assistant versus non-assistant yields -1 and the reverse yields 1,
				// whatever either inner comparer would say.
				if(firstIsAssistant != secondIsAssistant)
				{
					return firstIsAssistant ? -1 : 1;
				}
				if(firstIsAssistant)
				{
					if(assistantOrder != null)
					{
						return assistantOrder.Compare(first, second);
					}
					return 0;
				}
				if(childOrder != null)
				{
					return childOrder.Compare(first, second);
				}
				return 0;
			}
		}

		private sealed partial class Connector : yF
		{
			internal readonly HPe placer;
			private readonly Sk graph;
			private readonly SN root;
			private HZ edge;
			private readonly HPX owner;
			internal Connector(HPX owner, Sk graph, SN root)
			{
				this.owner = owner;
				placer = new HPe();
				this.graph = graph;
				this.root = root;
			}
		}

		///
		/// Comparator that considers all children equal.
		/// 
		private sealed class NeutralComparer : System.Collections.IComparer
		{
			public int Compare(object first, object second)
			{
				return 0;
			}
		}
	}
}
