/*
 * Splits a parent's children into assistants, which the data provider under AssistantDpKey marks
 * true, and all other children. For a parent whose H is not zero, ng returns an
 * AssistantProcessor. Its nw inserts a dummy node, moves the non-assistant edges onto it, links
 * the parent to the dummy and gives the dummy the ChildPlacer. Its si later reattaches those edges
 * to the parent with merged points and deletes the dummy. pV is handed to an internal
 * LeftRightPlacer, and OV sorts assistants first, each group by its own placer's comparer.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	/// <summary>
	/// Places children that are marked as assistants beside their parent and all other
	/// children below a dummy node that is inserted between the parent and those children.
	/// </summary>
	public class AssistantPlacer : neM
	{
		/// <summary>
		/// Key of the data provider that marks the nodes that are assistants.
		/// </summary>
		public static readonly System.Object AssistantDpKey = "y.layout.tree.AssistantPlacer.ASSISTANT_DPKEY";
		/// <summary>
		/// Given to the dummy node in nw, so it arranges the non-assistant children.
		/// </summary>
		private VH childPlacer;
		private LeftRightPlacer assistantPlacer;

		public AssistantPlacer() : this(neM.AEX.I)
		{
		}

		public AssistantPlacer(neM.AEX mode) : base(mode)
		{
			// Both placers share the mode. The child placer starts with OffsetRoot on and
			// RootAlignment w, which replaces the E passed to its constructor.
			assistantPlacer = new LeftRightPlacer(mode);
			childPlacer = new SequentialChildPlacer(mode, neM.Amg.E);
			((SequentialChildPlacer) childPlacer).OffsetRoot = true;
			((SequentialChildPlacer) childPlacer).RootAlignment = neM.Amg.w;
		}

		/// <summary>
		/// Throws if called, because placement goes to the LeftRightPlacer through pV and to the
		/// placer assigned to the dummy node.
		/// </summary>
		protected override VC gR(DH parent)
		{
			throw new System.InvalidOperationException("Should not be called");
		}

		public override void pV(DH node, pp placer)
		{
			assistantPlacer.pV(node, placer);
		}

		protected virtual VM.Adg GetModel(DH parent)
		{
			return (VM.Adg) cjb.l(parent);
		}

		public override Ve ng(VM context, pn layout, DH parent)
		{
			// A parent whose H is zero gets no processor, so no dummy node is inserted for it.
			if (parent.H == 0)
				return null;
			return new AssistantProcessor(this, layout, parent);
		}

		public override double m
		{
			set
			{
				// LeftRightPlacer.m also copies the value into its HorizontalDistance and
				// VerticalDistance.
				base.m = value;
				assistantPlacer.m = value;
			}
		}

		private static Dp FindFirstNonAssistantEdge(pn layout, DH parent)
		{
			// Walks from parent.b along Q and returns the first edge whose target is not marked.
			// Without the provider this is simply the first edge. If every edge is marked, or
			// there is none, it throws.
			DD isAssistant = layout.nO(AssistantDpKey);
			for (Dp edge = parent.b; edge != null; edge = edge.Q)
			{
				if (isAssistant == null || !isAssistant.K(edge.A))
					return edge;
			}
			throw new System.InvalidOperationException("No edge found that is *not* an assistant");
		}

		protected override neC Oj(DH parent, VC connectorDirection)
		{
			throw new System.InvalidOperationException("Should not be called");
		}

		/// <summary>
		/// Gets or sets the placer used for the children that are not assistants.
		/// </summary>
		public virtual VH ChildPlacer
		{
			get { return childPlacer; }
			set { childPlacer = value; }
		}

		public override System.Collections.IComparer OV()
		{
			System.Collections.IComparer assistantComparer = assistantPlacer.Oy();
			// Only an nUO child placer supplies a comparer; otherwise non-assistant edges compare
			// as equal.
			System.Collections.IComparer childComparer = childPlacer is nUO ? ((nUO) childPlacer).Oy() : null;
			return CreateComparer(assistantComparer, childComparer);
		}

		public static System.Collections.IComparer CreateComparer(System.Collections.IComparer assistantComparer, System.Collections.IComparer childComparer)
		{
			return new AssistantComparer(assistantComparer, childComparer);
		}

		private sealed class AssistantComparer : System.Collections.IComparer
		{
			private readonly System.Collections.IComparer assistantComparer;
			private readonly System.Collections.IComparer otherComparer;

			public AssistantComparer(System.Collections.IComparer assistantComparer, System.Collections.IComparer otherComparer)
			{
				this.assistantComparer = assistantComparer;
				this.otherComparer = otherComparer;
			}

			/// <summary>
			/// Assistants always sort before the other edges, so an assistant compared with a
			/// non-assistant gives -1. Within a group the matching comparer decides, or the result
			/// is 0 when that comparer is null. A missing provider makes every edge a
			/// non-assistant.
			/// </summary>
			public int Compare(System.Object a, System.Object b)
			{
				Dp first = (Dp) a;
				Dp second = (Dp) b;
				Graph graph = first.I;
				DD isAssistant = graph.nO(AssistantPlacer.AssistantDpKey);
				bool firstIsAssistant = isAssistant != null && isAssistant.K(first.A);
				bool secondIsAssistant = isAssistant != null && isAssistant.K(second.A);
				if (firstIsAssistant != secondIsAssistant)
				{
					return firstIsAssistant ? -1 : 1;
				}
				if (firstIsAssistant)
				{
					return assistantComparer != null ? assistantComparer.Compare(a, b) : 0;
				}
				return otherComparer != null ? otherComparer.Compare(a, b) : 0;
			}
		}

		private sealed class AssistantProcessor : Ve
		{
			internal readonly AssistantPortAssignment portAssignment;
			private readonly pn graph;
			private readonly DH parent;
			private Dp dummyEdge;
			private readonly AssistantPlacer placer;

			internal AssistantProcessor(AssistantPlacer placer, pn graph, DH parent)
			{
				this.placer = placer;
				portAssignment = new AssistantPortAssignment();
				this.graph = graph;
				this.parent = parent;
			}

			public void nw(pp placers, pp portAssignments, pp comparers)
			{
				DH dummy = graph.F();
				pj dummyLayout = graph.nC(dummy);
				dummyLayout.K(1.0, 1.0);
				dummyLayout.a(0.0, 0.0);
				portAssignments.U(dummy, portAssignment);
				DD isAssistant = graph.nO(AssistantPlacer.AssistantDpKey);
				if (parent.H > 0)
				{
					System.Collections.IComparer comparer = (System.Collections.IComparer) comparers.l(parent);
					// The parent's own comparer becomes EqualComparer, which returns 0 for any
					// pair. The original comparer is still used below on the moved edges and in
					// parent.G.
					comparers.U(parent, new EqualComparer());
					if (comparer != null)
					{
						// move the children that are not assistants to the dummy in sorted order
						De edges = new De();
						// Edges are collected first and moved afterwards, so the moves do not
						// disturb the walk over the parent's list.
						for (Dp edge = parent.b; edge != null; edge = edge.Q)
						{
							if (isAssistant == null || !isAssistant.K(edge.A))
								edges.Add(edge);
						}
						edges.S(comparer);
						for (Di it = edges.u(); it.r; it.e())
						{
							graph.f(it.T, dummy, it.T.A);
						}
						parent.G(comparer);
					}
					else
					{
						// move the children that are not assistants to the dummy
						for (Dp edge = parent.b; edge != null; )
						{
							// next is read before a possible move, so the walk keeps following the
							// parent's list.
							Dp next = edge.Q;
							if (isAssistant == null || !isAssistant.K(edge.A))
								graph.f(edge, dummy, edge.A);
							edge = next;
						}
					}
				}

				// This edge is created after the moves, so it is not re-parented itself. si relies
				// on its target being the dummy.
				dummyEdge = graph.U(parent, dummy);
				placers.U(dummy, placer.childPlacer);
			}

			/// <summary>
			/// Reconnects the children of the dummy node to the original parent, keeping the
			/// bends of the removed dummy edge, and removes the dummy node.
			/// </summary>
			public void si()
			{
				DH dummy = dummyEdge.A;
				ni sourcePoint = graph.nV(dummyEdge);
				nH dummyPath = graph.S(dummyEdge);
				// dummyPath holds the dummy edge's points followed by the dummy node's point. It
				// forms the shared start of every reattached edge's points.
				dummyPath.Add(graph.b(dummy));
				for (Dp edge = dummy.b; edge != null; )
				{
					Dp next = edge.Q;
					graph.f(edge, parent, edge.A);
					// Each edge gets a new nH made from dummyPath plus its own points. Each edge
					// also takes the dummy edge's source point.
					nH points = new nH((Dy) dummyPath);
					points.f((Dy) graph.S(edge));
					graph.y(edge, points);
					graph.k(edge, sourcePoint);
					edge = next;
				}

				// remove dummy node
				((Graph) graph).r(dummy);
			}
		}

		/// <summary>
		/// Returns 0 for every pair, so all edges compare as equal under it.
		/// </summary>
		private sealed class EqualComparer : System.Collections.IComparer
		{
			public int Compare(System.Object a, System.Object b)
			{
				return 0;
			}
		}
	}
}
