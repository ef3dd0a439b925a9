namespace A
{
	/// <summary>
	/// Assigns the nodes of a graph to layers using a layerer.
	/// </summary>
	internal class MKS:PNE
	{
		private RNE layerer;

		public MKS(RNE layerer)
		{
			if (layerer == null)
			{
				throw new System.ArgumentNullException();
			}
			this.layerer = layerer;
		}

		public virtual int PZ(FZE graph, IEE layering, UBE reversedEdges)
		{
			// Fresh node and edge data maps used only while the layerer runs; they are not handed
			// back to the caller.
			IEE nodeData = TJC.L();
			XBE edgeData = TJC.R();
			GVE mapper = new IKS(nodeData, edgeData);
			REE nodes = graph.IS();
			// Every node gets data with no group, no priority and default sides before layering,
			// because the layers cast this data to the mutable node data type when nodes are
			// added.
			while (nodes.O)
			{
				KSE node = nodes.RE;
				nodeData.H(node, new AKS(null, null, null));
				nodes.G();
			}
			WVE layers = new QKS(mapper);
			layerer.AZ(graph, layers, mapper);
			// The layer index becomes the layering value of each node, so layer 0 is the first
			// layer and the value counts upward.
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				for (REE layerNodes = layer.Q.OS(); layerNodes.O; layerNodes.G())
				{
					layering.G(layerNodes.RE, i);
				}
			}
			// The list only ever holds edges reversed by this call; nothing from an earlier run is
			// kept.
			reversedEdges.Clear();
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				// An edge whose source lies in a later layer than its target is reversed in place,
				// so every edge afterwards points from a lower to a higher or equal layer. Edges
				// within one layer are left as they are.
				if (layering.J(edge.O) > layering.J(edge.G))
				{
					graph.UE(edge);
					reversedEdges.M(edge);
				}
			}
			// The number of layers the layerer created, which is one more than the highest index
			// written into the layering.
			return layers.V();
		}

		public virtual RNE S()
		{
			return layerer;
		}

		/// <summary>
		/// Unlike the constructor, this setter throws ArgumentException rather than
		/// ArgumentNullException for null.
		/// </summary>
		public virtual void S(RNE layerer)
		{
			if (layerer == null)
			{
				throw new System.ArgumentException("null");
			}
			this.layerer = layerer;
		}

		/// <summary>
		/// The base type for the implementations of the FKS interface.
		/// </summary>
		internal abstract class VKS:FKS
		{
			/// <summary>
			/// The layer this node belongs to. </summary>
			internal XVE aiq;
			/// <summary>
			/// The position of this node within its layer.
			/// </summary>
			internal int P;
			internal readonly RAE L;
			internal KIE T;
			internal KSE R;

			public abstract GRE SE { get; }

			internal VKS(RAE group, KIE priority)
			{
				L = group;
				T = priority;
			}

			public virtual DVE.UKE F => DVE.UKE.S;

			public KIE V => T;

			public RAE I => L;

			public virtual ABE Z => throw new System.NotSupportedException();

			public virtual void S(ABE edge)
			{
				throw new System.NotSupportedException();
			}

			public virtual KSE Q => throw new System.NotSupportedException();

			public virtual void S(KSE node)
			{
				throw new System.NotSupportedException();
			}

			/// <summary>
			/// Asks the layer for its index, so it throws if the node has not been assigned a layer
			/// yet.
			/// </summary>
			public virtual int M => aiq.Z;

			public virtual KSE D => null;

			public virtual int J => P;

			public virtual void CE(XVE layer)
			{
				aiq = layer;
			}

			public virtual void NE(int position)
			{
				P = position;
			}

			public virtual WVE H => null;

			public virtual object U => null;

			public virtual KSE O => R;

			public virtual void PE(KSE node)
			{
				R = node;
			}

			public virtual QEE G => null;

			public virtual QEE TE(ABE edge)
			{
				throw new System.NotSupportedException();
			}

			public virtual void RE(QEE cell)
			{
				throw new System.NotSupportedException();
			}

			public virtual int W()
			{
				return 0;
			}

			public virtual QU BE(int side)
			{
				return null;
			}

			public virtual QU EE(int side, FQE box)
			{
				throw new System.NotSupportedException();
			}

			public virtual void LE(KIE priority)
			{
				T = priority;
			}
		}

		/// <summary>
		/// A container for the intermediate layout data of a node.
		/// </summary>
		internal class AKS:VKS, FKS
		{
			/// <summary>
			/// The edges of the node. </summary>
			internal MBE S;
			/// <summary>
			/// The ranges for the four sides.
			/// </summary>
			internal QU[] P;
			internal readonly DVE.UKE L;

			/// <summary>
			/// Null sides fall back to the same default as the base type.
			/// </summary>
			internal AKS(RAE group, KIE priority, DVE.UKE sides):base(group, priority)
			{
				if (sides == null)
				{
					sides = DVE.UKE.S;
				}
				L = sides;
			}

			public override DVE.UKE F => L;

			public override GRE SE => GRE.S;

			public override QEE G
			{
				get
				{
					if (S == null)
					{
						return null;
					}
					return S.LE;
				}
			}

			/// <summary>
			/// The edge list is created lazily, so nodes without edges never allocate one.
			/// </summary>
			public override QEE TE(ABE edge)
			{
				if (S == null)
				{
					S = new MBE();
				}
				return S.I(edge);
			}

			/// <summary>
			/// Throws if no edge was ever added, because the list is created only when the first
			/// edge is added.
			/// </summary>
			public override void RE(QEE cell)
			{
				S.ME(cell);
			}

			public override int W()
			{
				if (S == null)
				{
					return 0;
				}
				return S.Count;
			}

			/// <summary>
			/// Side is 0 to 3; any other value throws. Each range is created once from the box and
			/// then reused; the box values at that moment become its bounds.
			/// </summary>
			public override QU EE(int side, FQE box)
			{
				if (P == null)
				{
					P = new QU[4];
				}
				if (P[side] == null)
				{
					switch (side)
					{
						case 0:
							P[side] = new QU(0.0, box.F, 0.0);
							break;
						case 1:
							P[side] = new QU(0.0, box.V, box.F);
							break;
						case 2:
							P[side] = new QU(0.0, box.F, box.V);
							break;
						case 3:
							P[side] = new QU(0.0, box.V, 0.0);
							break;
					}
				}
				return P[side];
			}

			/// <summary>
			/// Unlike EE, this never creates a range, so it returns null until the side has been
			/// requested through EE.
			/// </summary>
			public override QU BE(int side)
			{
				if (P == null)
				{
					return null;
				}
				return P[side];
			}
		}

		/// <summary>
		/// Maps nodes and edges to their layout data.
		/// </summary>
		internal sealed class IKS:GVE
		{
			/// <summary>
			/// The node data map. </summary>
			internal IEE S;
			/// <summary>
			/// The edge data map. </summary>
			internal XBE P;

			public IKS(IEE S, XBE P)
			{
				this.S = S;
				this.P = P;
			}

			public UVE L(ABE edge)
			{
				return (UVE)P.Q(edge);
			}

			/// <summary>
			/// Returns the layout data of the given node.
			/// </summary>
			public HVE T(KSE node)
			{
				return (HVE)S.Q(node);
			}
		}

		/// <summary>
		/// The container of the layers.
		/// </summary>
		internal sealed class QKS:WVE
		{
			internal readonly DBE air;

			/// <summary>
			/// Maps the graph elements to their layout data.
			/// </summary>
			internal readonly GVE P;

			/// <summary>
			/// True, iff the indices of the layers in <code>air</code> are outdated.
			/// </summary>
			internal bool L;

			internal QKS(GVE mapper)
			{
				air = new IES();
				P = mapper;
			}

			public WVE T()
			{
				return new QKS(P);
			}

			public XVE R(int index)
			{
				return (XVE)air.NS(index);
			}

			/// <summary>
			/// An index below the count inserts a layer and shifts the later ones up, which makes
			/// their stored indices stale; appending at the end leaves them valid.
			/// </summary>
			public XVE K(ORE type, int index)
			{
				if (air.Count > index)
				{
					XVE layer = new ZKS(this, (sbyte) type, index);
					air.M(index, layer);
					L = true;
					return layer;
				}
				if (air.Count == index)
				{
					XVE layer = new ZKS(this, (sbyte) type, index);
					air.M(layer);
					return layer;
				}
				throw new System.IndexOutOfRangeException();
			}

			/// <summary>
			/// Only removing a layer that is not the last one shifts the others. The removed layer
			/// is marked with -1, so removing it again throws.
			/// </summary>
			public void F(int index)
			{
				if (index < air.Count - 1)
				{
					L = true;
				}
				ZKS layer = (ZKS)air.CS(index);
				layer.S = - 1;
			}

			public int V()
			{
				return air.Count;
			}

			/// <summary>
			/// Updates the indices of the layers in <code>air</code>.
			/// </summary>
			internal void S()
			{
				if (L)
				{
					int i = 0;
					while (i < air.Count)
					{
						ZKS layer = (ZKS)air.NS(i);
						layer.S = i;
						i++;
					}
					L = false;
				}
			}

			/// <summary>
			/// A single layer.
			/// </summary>
			internal sealed class ZKS:XVE
			{
				/// <summary>
				/// The layer index. Updated only via S().
				/// </summary>
				internal int S;
				/// <summary>
				/// The nodes of this layer.
				/// </summary>
				internal VSE P;
				/// <summary>
				/// The layer type.
				/// </summary>
				internal sbyte L;
				internal UBE T;
				private readonly QKS owner;

				public ZKS(QKS owner, sbyte type, int index) : base()
				{
					this.owner = owner;
					P = new VSE();
					T = new UBE();
					S = index;
					L = type;
				}

				/// <summary>
				/// Z is read before removal so that the index is current.
				/// </summary>
				public void F()
				{
					if (S < 0)
					{
						throw new System.InvalidOperationException();
					}
					owner.F(Z);
				}

				/// <summary>
				/// The position equals the count before adding, so positions run 0, 1, 2 in
				/// insertion order.
				/// </summary>
				public void I(KSE node)
				{
					FKS data = (FKS)owner.P.T(node);
					data.CE(this);
					data.NE(P.Count);
					P.M(node);
				}

				/// <summary>
				/// Returns the index of this layer.
				/// </summary>
				public int Z
				{
					// Layer indices are renumbered lazily on the first read after an insert or
					// removal.
					get
					{
						if (owner.L)
						{
							owner.S();
						}
						return S;
					}
				}

				public ACE V
				{
					set
					{
					}
					get
					{
						return null;
					}
				}


				public VSE Q => P;

				public ORE M => (ORE)L;

				/// <summary>
				/// The new order must hold exactly as many nodes as the layer, for example a
				/// permutation of them; the nodes are written into the existing cells and positions
				/// are renumbered from 0.
				/// </summary>
				public void D(MBE order)
				{
					if (order.Count != P.Count)
					{
						throw new System.ArgumentException();
					}
					QEE source = order.LE;
					QEE target = P.LE;
					int index = 0;
					while (source != null)
					{
						KSE node = (KSE)source.K;
						target.K = node;
						FKS data = (FKS)owner.P.T(node);
						data.NE(index++);
						source = source.T();
						target = target.T();
					}
				}

				/// <summary>
				/// Nodes after the removed one move down by one position; the remaining nodes keep
				/// their relative order. Every cell holding the node is removed.
				/// </summary>
				public void F(KSE node)
				{
					int index = 0;
					QEE cell = P.LE;
					while (cell != null)
					{
						KSE current = (KSE)cell.K;
						if (current == node)
						{
							P.ME(cell);
						}
						else
						{
							FKS data = (FKS)owner.P.T(current);
							data.NE(index);
							index++;
						}
						cell = cell.T();
					}
				}

				public MBE J
				{
					get
					{
						return T;
					}
				}

				public void H(ABE edge)
				{
					T.M(edge);
				}
			}
		}

		/// <summary>
		/// Interface for the mutable layout data of a node.
		/// </summary>
		internal interface FKS:HVE
		{
			/// <summary>
			/// Set the associated layer. </summary>
			void CE(XVE layer);

			/// <summary>
			/// Set the position within the layer. </summary>
			void NE(int position);

			void PE(KSE node);

			void LE(KIE priority);

			/// <summary>
			/// Adds the edge to the edge list and returns its cell.
			/// </summary>
			QEE TE(ABE edge);

			/// <summary>
			/// Removes the cell from the edge list.
			/// </summary>
			void RE(QEE cell);
		}
	}
}
