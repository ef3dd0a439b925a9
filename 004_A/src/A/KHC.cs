/*
 * Lays out a node whose children are partly marked as assistants, using marks read from the graph
 * data provider stored under key H. Before layout, LE returns a processor whose Z method moves
 * every unmarked child edge onto a new 1×1 dummy node hung below the node, and gives that dummy
 * the childPlacer. The TYC delegate then places the real node. After layout, the processor's Q
 * method moves the edges back to the node, prefixes each path with the dummy edge's path, and
 * deletes the dummy. Q relies on the dummyEdge field that Z sets, so Z must run first.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Placer that arranges the assistant children of a node with a delegate placer.
	/// The remaining children are gathered under a dummy node and arranged by a separate placer.
	/// </summary>
	/// <see cref="H" />
	/// <see cref="ES" />
	public class KHC : NHC
	{
		/// <summary>
		/// Placer given to the dummy node that carries the non-assistant children; it can be
		/// replaced through ES.
		/// </summary>
		private WFC childPlacer;
		/// <summary>
		/// Performs the placement that PE, KE and the assistant ordering delegate to; it is created
		/// with the same S direction as this instance.
		/// </summary>
		private TYC delegatePlacer;

		public KHC() : this(SHC.S)
		{
		}

		/// <summary>
		/// Creates an instance.
		/// </summary>
		/// <param name="S">Specifies the direction
		/// where the children of the group are placed.</param>
		public KHC(SHC S) : base(S)
		{
			delegatePlacer = new TYC(S);
			// The default child placer has EC and TS set; Z reads this field at call time, so
			// replacing it through ES affects only runs that start afterwards.
			childPlacer = new KYC(S, EHC.S)
				{
					EC = true,
					TS = EHC.P
				};
		}

		/// <summary>
		/// Defines the data provider key that marks the assistant nodes.
		/// </summary>
		public static readonly object H = "y.layout.tree.AssistantPlacer.ASSISTANT_DPKEY";

		//we have to redefine the Y option in order to pass it to the delegate TYC layout
		public override double YE
		{
			// Setting YE on the base alone would leave the delegate with its old value, and the
			// delegate is what PE actually runs.
			set
			{
				base.YE = value;
				delegatePlacer.YE = value;
			}
		}

		public override DUC.MUC PE(OBE S, OBE P, FZE L, KSE T, KUC R)
		{
			// A node whose child count VE is zero needs no placement, so the value already stored
			// for it in S is returned.
			if (T.VE == 0)
			{
				return (DUC.MUC) S.Q(T);
			}

			// The base fields are filled before delegating, so methods such as RE can read the
			// current S through D.
			D = S;
			M = P;
			this.L = L;
			J = new IES();

			// The first unmarked edge is passed to L.HE together with its source, the source's ZE
			// value and its target; FindNonAssistantEdge throws when every edge is marked.
			ABE ae = FindNonAssistantEdge(L, T);
			L.HE(ae, ae.O, ae.O.ZE, EEE.P, ae.G, null, EEE.S);

			return delegatePlacer.PE(S, P, L, T, R);
		}

		private static ABE FindNonAssistantEdge(FZE S, KSE P)
		{
			// A missing provider counts every child as a non-assistant, so the first edge is
			// returned.
			var o = S.RE(H);
			for (ABE ae = P.AE; ae != null; ae = ae.SE)
			{
				if (o == null || !o.M(ae.G))
				{
					return ae;
				}
			}
			throw new InvalidOperationException("No edge found that is *not* an assistant");
		}

		protected override KUC NE(KSE S)
		{
			throw new InvalidOperationException("Should not be called");
		}

		protected override FYC PE(KSE S, KUC P)
		{
			throw new InvalidOperationException("Should not be called");
		}

		public override void KE(KSE S, WBE P)
		{
			delegatePlacer.KE(S, P);
		}

		protected virtual DUC.MUC RE(KSE S)
		{
			return (DUC.MUC) D.Q(S);
		}

		public override FHC LE(DUC S, FZE P, KSE L)
		{
			if (L.VE == 0)
			{
				return null;
			}

			// Each node gets its own processor, which holds the dummy node and dummy edge between
			// its Z and Q calls.
			return new AssistantProcessor(this, P, L);
		}

		/// <summary>
		/// Gets or sets the placer for the children that are not assistants.
		/// </summary>
		public virtual WFC ES
		{
			get { return childPlacer; }
			set { childPlacer = value; }
		}

		public override IComparer UE()
		{
			// The delegate orders the assistants and the child placer orders the others; a child
			// placer that is not an HJC gives null, which makes all non-assistants compare equal.
			IComparer assistantComparer = delegatePlacer.FE();
			IComparer childComparer = (childPlacer as HJC)?.FE();
			return NC(assistantComparer, childComparer);
		}

		public static IComparer NC(IComparer S, IComparer P)
		{
			return new AssistantComparer(S, P);
		}

		private sealed class AssistantComparer : IComparer
		{
			private readonly IComparer assistantComparer;
			private readonly IComparer childComparer;

			public AssistantComparer(IComparer assistantComparer, IComparer childComparer)
			{
				this.assistantComparer = assistantComparer;
				this.childComparer = childComparer;
			}

			public int Compare(object o1, object o2)
			{
				var ae1 = (ABE) o1;
				var ae2 = (ABE) o2;

				var graph = ae1.H;
				var assistantMap = graph.RE(KHC.H);

				var firstIsAssistant = assistantMap != null && assistantMap.M(ae1.G);
				var secondIsAssistant = assistantMap != null && assistantMap.M(ae2.G);

				// Assistants always sort first: an assistant compared with a non-assistant gives
				// -1, and the reverse gives 1.
				if (firstIsAssistant != secondIsAssistant)
				{
					return firstIsAssistant ? -1 : 1;
				}

				if (firstIsAssistant)
				{
					return (assistantComparer != null) ? assistantComparer.Compare(o1, o2) : 0;
				}

				return (childComparer != null) ? childComparer.Compare(o1, o2) : 0;
			}
		}

		private sealed class NeutralComparer : IComparer
		{
			public int Compare(object o1, object o2)
			{
				return 0;
			}
		}

		private class AssistantProcessor : FHC
		{
			internal readonly ZHC placerMap;

			private readonly FZE graph;
			private readonly KSE node;

			private ABE dummyEdge;

			private readonly KHC owner;

			internal AssistantProcessor(KHC S, FZE P, KSE L)
			{
				owner = S;
				placerMap = new ZHC();
				graph = P;
				node = L;
			}

			public virtual void Z(WBE S, WBE P, WBE L)
			{
				// The dummy is a 1×1 node at the origin, and its ZHC placer map is stored in P
				// under the dummy.
				KSE kse = graph.IE();
				FQE fqe = graph.JC(kse);
				fqe.Z(1d, 1d);
				fqe.I(0d, 0d);
				P.H(kse, placerMap);

				var assistantMap = graph.RE(KHC.H);

				if (node.VE > 0)
				{
					// The node's own comparer is taken out and replaced with NeutralComparer in L,
					// so later readers of L see no ordering for this node.
					var comparer = (IComparer) L.Q(node);
					L.H(node, new NeutralComparer());

					if (comparer != null)
					{
						UBE uBE = new UBE();
						for (ABE aE2 = node.AE; aE2 != null; aE2 = aE2.SE)
						{
							if (assistantMap == null || !assistantMap.M(aE2.G))
							{
								uBE.M(aE2);
							}
						}
						// Sorting first makes the non-assistant edges reach the dummy in comparer
						// order; the node's remaining edges are then ordered with the same
						// comparer through BS.
						uBE.XE(comparer);
						for (YBE yBE = uBE.DS(); yBE.O; yBE.G())
						{
							ABE aE = yBE.PE;
							graph.HE(aE, kse, aE.G);
						}
						node.BS(comparer);
					}
					else
					{
						ABE aE = node.AE;
						while (aE != null)
						{
							// The next edge is read before HE runs because HE moves aE to the
							// dummy and so takes it out of this node's edge list.
							ABE nextEdge = aE.SE;
							if (assistantMap == null || !assistantMap.M(aE.G))
							{
								graph.HE(aE, kse, aE.G);
							}
							aE = nextEdge;
						}
					}
				}

				// The dummy edge is created only after the moves, so it is not moved itself.
				dummyEdge = graph.ZE(node, kse);
				S.H(kse, owner.childPlacer);
			}

			public virtual void Q()
			{
				// Uses the dummyEdge set by Z, so Q can only follow a Z call on this processor.
				KSE kse = dummyEdge.G;
				RY point = graph.DN(dummyEdge);
				MBE mBE = graph.VN(dummyEdge);
				// The dummy's WC value is appended after the dummy edge's own path, forming the
				// prefix shared by every moved edge.
				mBE.M(graph.WC(kse));

				ABE aE = kse.AE;
				while (aE != null)
				{
					ABE nextEdge = aE.SE;
					graph.HE(aE, node, aE.G);

					// Each edge gets a new MBE built from the prefix and followed by its own path.
					MBE mBE2 = new MBE(mBE);
					mBE2.D(graph.VN(aE));
					graph.QN(aE, mBE2);

					// The point DN took from the dummy edge is set on each moved edge with HN.
					graph.HN(aE, point);
					aE = nextEdge;
				}
				// The dummy node is removed only after all of its edges have been moved back.
				graph.QE(kse);
			}
		}
	}
} //namespace
