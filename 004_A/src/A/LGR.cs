/*
 * Builds a graph that copies an original graph (BN) and its layout (VCR). The constructor copies
 * the original's nodes, then its edges, and gives each copy its own layout and label objects built
 * from the original's. It records maps from original to copy and from copy to original. The
 * original's data providers are registered again here behind wrappers that translate copy elements
 * back to originals before reading or writing. LU brings the copy's nodes and edges back in step
 * with the original graph, UU writes the copies' layouts and label values back into the original
 * layout, and SU gives a layout view keyed by originals.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class LGR:JCR
	{
		/// <summary>
		/// Runtime types of the objects Graph.XL and Graph.RL return, found once in the static
		/// constructor; WrapDataProviders compares providers against them by exact type.
		/// </summary>
		private static readonly object NodeMapType;
		private static readonly object EdgeMapType;
		private KRR nodeLayouts;
		private NXR edgeLayouts;
		private KRR nodeLabels;
		private NXR edgeLabels;
		/// <summary>
		/// Label objects created here, each mapped to the node or edge copy it belongs to; read by
		/// the YL overloads.
		/// </summary>
		private CTL nodeLabelOwners;
		private CTL edgeLabelOwners;
		/// <summary>
		/// For each copy node, the original it was made from; with originalEdges this backs WU, MU
		/// and the provider wrappers.
		/// </summary>
		private KRR originalNodes;
		/// <summary>
		/// Maps each copied label to its label in the original layout; used by HCR.XR, while UU
		/// matches labels by index instead.
		/// </summary>
		private CTL originalNodeLabels;
		private NXR originalEdges;
		private CTL originalEdgeLabels;
		/// <summary>
		/// Keyed by original node or edge and holding its copy; nodes and edges share this one map,
		/// so IU and VU cast whatever is stored.
		/// </summary>
		private CTL copies;
		private BN originalGraph;
		private VCR originalLayout;
		/// <summary>
		/// Creates a throwaway Graph only to learn the concrete map types, then hands each map back
		/// with AL and LL.
		/// </summary>
		static LGR()
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			KRR nodeMapForString = graph.XL();
			NodeMapType = nodeMapForString.GetType();
			graph.AL(nodeMapForString);
			NXR edgeMapForString = graph.RL();
			EdgeMapType = edgeMapForString.GetType();
			graph.LL(edgeMapForString);
		}
		/// <summary>
		/// R must be both a BN and a VCR, otherwise a cast throws InvalidCastException before any
		/// copying.
		/// </summary>
		public LGR(JCR R):this((BN) R, (VCR) R)
		{
		}
		public LGR(BN R, VCR L)
		{
			// Every map must exist before CopyNodes and CopyEdges, since KR and GR write into
			// them.
			nodeLabelOwners = new OOL();
			edgeLabelOwners = new OOL();
			originalGraph = R;
			originalLayout = L;
			nodeLayouts = XL();
			nodeLabels = XL();
			edgeLayouts = RL();
			edgeLabels = RL();
			originalNodes = XL();
			originalEdges = RL();
			originalEdgeLabels = new OOL();
			originalNodeLabels = new OOL();
			copies = new OOL();
			// Nodes are copied before edges because GR looks up the copies of an edge's end nodes
			// in copies.
			CopyNodes(R);
			CopyEdges(R);
			// Providers are wrapped after copying, and the ODR.R and ODR.L registrations follow,
			// so for those two keys PCR and BCR are the last wrappers registered.
			WrapDataProviders(R);
			BXR bxr = R.IR(ODR.R);
			WL(ODR.R, new PCR(this, bxr));
			BXR bxr2 = R.IR(ODR.L);
			WL(ODR.L, new BCR(this, bxr2));
		}
		private void WrapDataProviders(BN R)
		{
			System.Object[] keys = R.VR;
			for (int i = 0; i < keys.Length; i++)
			{
				BXR provider = R.IR(keys[i]);
				// The type comparison is exact, so a provider whose class derives from a map type
				// skips these branches; it goes to NCR if it is an EXR, or to the read-only HCR
				// otherwise.
				if ((object) provider.GetType() == NodeMapType)
					WL(keys[i], new XGR(this, (KRR) provider));
				else if ((object) provider.GetType() == EdgeMapType)
					WL(keys[i], new RGR(this, (NXR) provider));
				else if (provider is EXR)
					WL(keys[i], new NCR(this, provider));
				else
					WL(keys[i], new HCR(this, provider));
			}
		}
		private void CopyEdges(BN R)
		{
			QE qe = R.UR();
			while ((qe.J))
			{
				this.GR(qe.T());
			}
		}
		/// <summary>
		/// Copies one original edge R and takes its end nodes' copies from copies, so KR must
		/// already have run for both ends. The copy gets a UGR built from the original edge layout
		/// and one PGR per original label, each with a new MP from that label's M. For an original
		/// edge with two labels, edgeLabels gets a two-element array and each label map gets two
		/// entries.
		/// </summary>
		public virtual OXR GR(System.Object R)
		{
			VAR v = (VAR) copies.K(originalGraph.WR(R));
			VAR v2 = (VAR) copies.K(originalGraph.MR(R));
			OXR oxr = this.GR(v, v2);
			originalEdges.D(oxr, R);
			copies.G(R, oxr);
			edgeLayouts.D(oxr, new UGR(originalLayout.CL(R)));
			YGR[] yGRArray = originalLayout.FL(R);
			YGR[] array = new YGR[yGRArray.Length];
			int i;
			for (i = 0; i < array.Length; i++)
			{
				PGR pgr = new PGR();
				pgr.M = new MP(yGRArray[i].M);
				pgr.I = yGRArray[i].I;
				pgr.O = yGRArray[i].V;
				pgr.T = yGRArray[i].T;
				array[i] = pgr;
				edgeLabelOwners.G(array[i], oxr);
				originalEdgeLabels.G(array[i], yGRArray[i]);
			}
			edgeLabels.D(oxr, array);
			return oxr;
		}
		/// <summary>
		/// ECR copies elements into another LGR through the originals of this graph's elements, so
		/// the new copy refers to the same originals.
		/// </summary>
		protected override IXR.XXR TR()
		{
			return new ECR(this);
		}
		private void CopyNodes(BN R)
		{
			QE qe = R.SR();
			while ((qe.J))
			{
				this.KR(qe.T());
			}
		}
		public virtual VAR KR(System.Object R)
		{
			VAR v = KR();
			copies.G(R, v);
			originalNodes.D(v, R);
			nodeLayouts.D(v, new TGR(originalLayout.KL(R)));
			IGR[] iGRArray = originalLayout.GL(R);
			IGR[] array = new IGR[iGRArray.Length];
			for (int i = 0; i < array.Length; i++)
			{
				UZR label = new UZR();
				label.M = new MP(iGRArray[i].M);
				label.I = iGRArray[i].I;
				label.V = iGRArray[i].V;
				array[i] = label;
				nodeLabelOwners.G(array[i], v);
				originalNodeLabels.G(array[i], iGRArray[i]);
			}
			nodeLabels.D(v, array);
			return v;
		}
		/// <summary>
		/// Nodes are synced first so that edges added again in SyncEdges find their end nodes'
		/// copies.
		/// </summary>
		public virtual void LU()
		{
			SyncNodes();
			SyncEdges();
		}
		private void SyncEdges()
		{
			// Collects the current original edges and removes each copy edge whose original is not
			// among them. It then creates a copy for each original whose copy is missing or has a
			// null D.
			COL originals = new COL(LA);
			QE qE = originalGraph.UR();
			while ((qE.J))
			{
				originals.K(qE.T());
			}
			PXR edges = GA();
			while ((edges.Q))
			{
				OXR edge = edges.UR;
				if (!originals.Contains(MU(edge)))
				{
					DR(edge);
				}
				edges.P();
			}
			QE originalCursor = originals.YR();
			while ((originalCursor.J))
			{
				System.Object original = originalCursor.T();
				OXR copy = VU(original);
				if ((copy == null) || (copy.D == null))
					GR(original);
			}
		}
		private void SyncNodes()
		{
			// Same three steps as SyncEdges, for nodes: collect the originals, remove copies of
			// vanished originals with FR, then add copies for the rest.
			COL originals = new COL(RA);
			QE qE = originalGraph.SR();
			while ((qE.J))
			{
				originals.K(qE.T());
			}
			IRR nodes = CA();
			while ((nodes.Q))
			{
				VAR node = nodes.IR;
				if (!originals.Contains(WU(node)))
				{
					FR(node);
				}
				nodes.P();
			}
			QE originalCursor = originals.YR();
			while ((originalCursor.J))
			{
				System.Object original = originalCursor.T();
				VAR copy = IU(original);
				if ((copy == null) || (copy.D == null))
					KR(original);
			}
		}
		/// <summary>
		/// Creates and stores an empty TGR on first access, so a node added without KR(object)
		/// still gets a layout and later calls return the same object.
		/// </summary>
		public override JGR ZL(VAR R)
		{
			JGR jGR = (JGR) nodeLayouts.O(R);
			if (jGR == null)
			{
				jGR = new TGR();
				nodeLayouts.D(R, jGR);
			}
			return jGR;
		}
		public override SGR ZL(OXR R)
		{
			SGR sGR = (SGR) edgeLayouts.O(R);
			if (sGR == null)
			{
				sGR = new UGR();
				edgeLayouts.D(R, sGR);
			}
			return sGR;
		}
		/// <summary>
		/// The empty array is stored and not only returned, so the next call gets the same array.
		/// </summary>
		public override IGR[] QL(VAR R)
		{
			IGR[] iGRArray = (IGR[]) nodeLabels.O(R);
			if (iGRArray == null)
			{
				iGRArray = new IGR[0];
				nodeLabels.D(R, iGRArray);
			}
			return iGRArray;
		}
		public override YGR[] QL(OXR R)
		{
			YGR[] yGRArray = (YGR[]) edgeLabels.O(R);
			if (yGRArray == null)
			{
				yGRArray = new YGR[0];
				edgeLabels.D(R, yGRArray);
			}
			return yGRArray;
		}
		public override VAR YL(IGR R)
		{
			return (VAR) nodeLabelOwners.K(R);
		}
		public override OXR YL(YGR R)
		{
			return (OXR) edgeLabelOwners.K(R);
		}
		/// <summary>
		/// Each get returns a new AGR over this graph, which keeps no state of its own.
		/// </summary>
		public virtual VCR SU
		{
			get
			{
				return new AGR(this);
			}
		}
		public virtual void UU()
		{
			IRR irr = CA();
			while ((irr.Q))
			{
				VAR node = irr.IR;
				System.Object original = originalNodes.O(node);
				JGR nodeLayout = ZL(node);
				if (nodeLayout != null)
				{
					JGR tGR = originalLayout.KL(original);
					tGR.T(nodeLayout.I, nodeLayout.V);
					tGR.J(nodeLayout.W, nodeLayout.M);
				}
				IGR[] iGRArray = QL(node);
				if (iGRArray != null)
				{
					IGR[] igrArray = originalLayout.GL(original);
					for (int i = 0; i < igrArray.Length; i++)
					{
						igrArray[i].I = iGRArray[i].I;
						igrArray[i].M.UA(iGRArray[i].M);
					}
				}
				irr.P();
			}
			PXR pxr = GA();
			while ((pxr.Q))
			{
				OXR oxr = pxr.UR;
				System.Object original = originalEdges.O(oxr);
				SGR sgr = ZL(oxr);
				if (sgr != null)
				{
					SGR wgr = originalLayout.CL(original);
					wgr.J = sgr.J;
					wgr.T = sgr.T;
					// If the point counts differ, the original's points are cleared and the copy's
					// appended in order, so a copy with 3 points and an original with 2 ends with
					// 3. With equal counts each point is updated in place by index.
					if (wgr.U() != sgr.U())
					{
						wgr.V();
						for (int i = 0; i < sgr.U(); i++)
						{
							IP ip = sgr.W(i);
							wgr.I(ip.U, ip.W);
						}
					}
					else
					{
						for (int i = 0; i < sgr.U(); i++)
						{
							IP ip = sgr.W(i);
							wgr.M(i, ip.U, ip.W);
						}
					}
				}
				YGR[] yGRArray = QL(oxr);
				if (yGRArray != null)
				{
					YGR[] ygrArray = originalLayout.FL(original);
					for (int i = 0; i < ygrArray.Length; i++)
					{
						ygrArray[i].I = yGRArray[i].I;
						ygrArray[i].M.UA(yGRArray[i].M);
					}
				}
				pxr.P();
			}
		}
		public virtual System.Object WU(VAR R)
		{
			return originalNodes.O(R);
		}
		public virtual System.Object MU(OXR R)
		{
			return originalEdges.O(R);
		}
		/// <summary>
		/// IU and VU read the same copies map, so the cast fails if the original maps to the other
		/// kind of element.
		/// </summary>
		public virtual VAR IU(System.Object R)
		{
			return (VAR) copies.K(R);
		}
		public virtual OXR VU(System.Object R)
		{
			return (OXR) copies.K(R);
		}
		public virtual BN JU
		{
			get
			{
				return originalGraph;
			}
		}
		public virtual VCR TU
		{
			get
			{
				return originalLayout;
			}
		}
		/// <summary>
		/// Read-only wrapper around an original provider W: each lookup translates the key through
		/// XR and gives null, 0, 0.0 or false when no original is found.
		/// </summary>
		internal class HCR:BXR
		{
			internal BXR W;
			private readonly LGR owner;
			internal HCR(LGR R, BXR L)
			{
				owner = R;
				W = L;
			}
			public virtual System.Object O(System.Object R)
			{
				System.Object original = XR(R);
				if (original != null)
					return W.O(original);
				return null;
			}
			public virtual int F(System.Object R)
			{
				System.Object original = XR(R);
				if (original != null)
					return W.F(original);
				return 0;
			}
			public virtual double G(System.Object R)
			{
				System.Object original = XR(R);
				if (original != null)
					return W.G(original);
				return 0.0;
			}
			public virtual bool K(System.Object R)
			{
				return ((XR(R) != null) && W.K(XR(R)));
			}
			/// <summary>
			/// Copy nodes and edges map through originalNodes and originalEdges, and copied labels
			/// through their label maps; any other key passes on unchanged.
			/// </summary>
			internal virtual System.Object XR(System.Object R)
			{
				if (R is VAR)
					return owner.originalNodes.O(R);
				if (R is OXR)
					return owner.originalEdges.O(R);
				if (R is IGR)
					return owner.originalNodeLabels.K(R);
				if (R is YGR)
					return owner.originalEdgeLabels.K(R);
				return R;
			}
		}
		/// <summary>
		/// Adds writes to HCR, and a write whose key has no original is dropped without error. Its
		/// W is the same provider as HCR.W, cast to EXR.
		/// </summary>
		internal class NCR:HCR, EXR
		{
			internal EXR W;
			private readonly LGR owner;
			internal NCR(LGR R, BXR L):base(R, L)
			{
				owner = R;
				W = (EXR) L;
			}
			public virtual void D(System.Object R, System.Object L)
			{
				System.Object original = XR(R);
				if (original != null)
					W.D(original, L);
			}
			public virtual void P(System.Object R, int L)
			{
				System.Object original = XR(R);
				if (original != null)
					W.P(original, L);
			}
			public virtual void Q(System.Object R, double L)
			{
				System.Object original = XR(R);
				if (original != null)
					W.Q(original, L);
			}
			public virtual void Z(System.Object R, bool L)
			{
				System.Object original = XR(R);
				if (original != null)
					W.Z(original, L);
			}
		}
		internal class XGR:NCR
		{
			private readonly LGR owner;
			internal XGR(LGR R, KRR L):base(R, L)
			{
				owner = R;
			}
			/// <summary>
			/// Only copy nodes translate; any other key yields null, so reads give defaults and
			/// writes are dropped. RGR does the same for copy edges.
			/// </summary>
			internal override System.Object XR(System.Object R)
			{
				if (R is VAR)
					return owner.originalNodes.O(R);
				return null;
			}
		}
		internal class RGR:NCR
		{
			private readonly LGR owner;
			internal RGR(LGR R, NXR L):base(R, L)
			{
				owner = R;
			}
			internal override System.Object XR(System.Object R)
			{
				if (R is OXR)
					return owner.originalEdges.O(R);
				return null;
			}
		}
		private sealed class PCR:UB
		{
			private readonly BXR provider;
			private readonly LGR owner;
			public PCR(LGR R, BXR L)
			{
				owner = R;
				provider = L;
			}
			/// <summary>
			/// For a copy node, returns the original node itself when the original graph had no
			/// provider under ODR.R, else that provider's value for the original; anything else
			/// gives null. BCR does the same for edges under ODR.L.
			/// </summary>
			public override System.Object O(System.Object R)
			{
				if ((R is VAR))
				{
					System.Object original = owner.originalNodes.O(R);
					if (original != null)
					{
						if (provider == null)
							return original;
						return provider.O(original);
					}
				}
				return null;
			}
		}
		private sealed class BCR:UB
		{
			private readonly BXR provider;
			private readonly LGR owner;
			public BCR(LGR R, BXR L)
			{
				owner = R;
				provider = L;
			}
			public override System.Object O(System.Object R)
			{
				if ((R is OXR))
				{
					System.Object original = owner.originalEdges.O(R);
					if (original != null)
					{
						if (provider == null)
							return original;
						return provider.O(original);
					}
				}
				return null;
			}
		}
		/// <summary>
		/// Layout view keyed by originals: each method maps the original to its copy through
		/// copies, then reads the copy's layout or labels through the LGR getters.
		/// </summary>
		private sealed class AGR:VCR
		{
			private readonly LGR graph;
			public AGR(LGR R)
			{
				this.graph = R;
			}
			public JGR KL(System.Object R)
			{
				return graph.ZL((VAR) graph.copies.K(R));
			}
			public SGR CL(System.Object R)
			{
				return graph.ZL((OXR) graph.copies.K(R));
			}
			public IGR[] GL(System.Object R)
			{
				return graph.QL((VAR) graph.copies.K(R));
			}
			public YGR[] FL(System.Object R)
			{
				return graph.QL((OXR) graph.copies.K(R));
			}
			public QP DL()
			{
				return graph.DL();
			}
		}
		private sealed class ECR : IXR.XXR
		{
			private readonly LGR graph;
			public ECR(LGR R)
			{
				this.graph = R;
			}
			public VAR V(zaldaNia.jalsaTro.Algorithms.Graph R, VAR L)
			{
				return ((LGR) R).KR(graph.WU(L));
			}
			/// <summary>
			/// The end nodes L and S are not used, because GR(object) finds the end copies itself
			/// from the original edge.
			/// </summary>
			public OXR J(zaldaNia.jalsaTro.Algorithms.Graph R, VAR L, VAR S, OXR U)
			{
				return ((LGR) R).GR(graph.MU(U));
			}
			public zaldaNia.jalsaTro.Algorithms.Graph T()
			{
				return new LGR(new TCR());
			}
			/// <summary>
			/// O and K are empty, so ECR does no extra work at these steps.
			/// </summary>
			public void O(zaldaNia.jalsaTro.Algorithms.Graph R, zaldaNia.jalsaTro.Algorithms.Graph L)
			{
			}
			public void K(zaldaNia.jalsaTro.Algorithms.Graph R, zaldaNia.jalsaTro.Algorithms.Graph L, CTL S, CTL U)
			{
			}
		}
	}
}
