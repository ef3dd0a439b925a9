/*
 * Assigns every node of a graph to a numbered layer by handing the work to a wrapped layerer, then
 * records each node's layer index and handles edges whose source lies on a later layer than their
 * target. IZ seeds per-node data objects, and a provider hands them out to the nested Layers and
 * Layer types, which update each node's layer and position as nodes are added, removed or
 * reordered. Layer indices are renumbered lazily: structural changes only set a dirty flag, and
 * the next index read rebuilds them. NodeData also keeps optional same-layer edge lists and lazily
 * built border objects per side.
 */
using System;

namespace A
{
	internal class BAP : YQI
	{
		/// <summary>
		/// The layerer that IZ delegates to; the constructor and the setter both reject null, so IZ
		/// can call it without a check.
		/// </summary>
		private XQI innerLayerer;

		public BAP(XQI layerer)
		{
			if (layerer == null)
			{
				throw new ArgumentNullException();
			}
			innerLayerer = layerer;
		}

		/// <summary>
		/// Returns the number of layers produced, and writes each node's layer index into layerMap
		/// as a side effect.
		/// </summary>
		public virtual int IZ(HZI graph, JII layerMap, KRI reversedEdges)
		{
			JII nodeDataMap = YTV.P();
			PII edgeDataMap = YTV.Q();
			REI provider = new BAP.DataProvider(nodeDataMap, edgeDataMap);
			for (XII nodes = graph.HP(); nodes.U; nodes.K())
			{
				EPI node = nodes.YI;
				// Every node must have a data object before the inner layerer runs, because
				// Layer.L and Layer.J cast the provider's entry for a node to IMutableNodeData.
				UXI data = new BAP.NodeData(null, null, null);
				nodeDataMap.M(node, data);
			}
			IEI layers = new BAP.Layers(provider);
			innerLayerer.YZ(graph, layers, provider);
			// Index i in layers becomes the value stored for each of its nodes, so the first layer
			// maps to 0.
			for (int index = 0; index < layers.O(); index++)
			{
				PEI layer = layers.Q(index);
				for (XII layerNodes = layer.Z.UP(); layerNodes.U; layerNodes.K())
				{
					EPI node = layerNodes.YI;
					layerMap.K(node, index);
				}
			}
			// reversedEdges is emptied first, so it holds only the edges found in this call.
			reversedEdges.Clear();
			for (CRI edges = graph.ZP(); edges.U; edges.K())
			{
				WRI edge = edges.SI;
				// An edge from a node on layer 3 to a node on layer 1 is passed to graph.BI and
				// added to reversedEdges; edges within one layer or running forward are left
				// alone.
				if (layerMap.T(edge.U) > layerMap.T(edge.K))
				{
					graph.BI(edge);
					reversedEdges.W(edge);
				}
			}
			return layers.O();
		}

		public virtual XQI R()
		{
			return innerLayerer;
		}

		public virtual void R(XQI layerer)
		{
			if (layerer == null)
			{
				throw new ArgumentException("null");
			}
			innerLayerer = layerer;
		}

		internal sealed class Layers : IEI
		{
			internal readonly BRI layerList;

			internal readonly REI provider;

			/// <summary>
			/// Set when an insert or removal shifts later layers, so the stored Layer.index values
			/// may no longer match list positions until Renumber runs.
			/// </summary>
			internal bool indicesDirty;

			internal Layers(REI provider)
			{
				layerList = new JIP();
				this.provider = provider;
			}

			public IEI V()
			{
				return new BAP.Layers(provider);
			}

			public PEI Q(int index)
			{
				return (PEI)layerList.QP(index);
			}

			/// <summary>
			/// An index below Count inserts and shifts later layers, so indices become dirty; an
			/// index equal to Count appends, so no existing index changes; anything larger throws.
			/// </summary>
			public PEI S(GYI type, int index)
			{
				if (layerList.Count > index)
				{
					PEI inserted = new BAP.Layers.Layer(this, (sbyte)type, index);
					layerList.W(index, inserted);
					indicesDirty = true;
					return inserted;
				}
				if (layerList.Count == index)
				{
					PEI appended = new BAP.Layers.Layer(this, (sbyte)type, index);
					layerList.W(appended);
					return appended;
				}
				throw new IndexOutOfRangeException();
			}

			public void D(int index)
			{
				// Removing the last layer shifts nothing, so the dirty flag is set only when a
				// later layer exists.
				if (index < layerList.Count - 1)
				{
					indicesDirty = true;
				}
				BAP.Layers.Layer removed = (BAP.Layers.Layer)layerList.VP(index);
				// A removed layer gets index -1, which makes a second Layer.D call on it throw.
				removed.index = -1;
			}

			public int O()
			{
				return layerList.Count;
			}

			/// <summary>
			/// Rewrites each layer's index from its list position and clears the flag, so a run of
			/// inserts and removals costs only one pass.
			/// </summary>
			internal void Renumber()
			{
				if (indicesDirty)
				{
					for (int index = 0; index < layerList.Count; index++)
					{
						BAP.Layers.Layer layer = (BAP.Layers.Layer)layerList.QP(index);
						layer.index = index;
					}
					indicesDirty = false;
				}
			}

			internal sealed class Layer : PEI
			{
				internal int index;

				internal ZPI nodes;

				internal sbyte type;

				internal KRI edges;

				private readonly BAP.Layers owner;

				public Layer(BAP.Layers owner, sbyte type, int index)
				{
					this.owner = owner;
					nodes = new ZPI();
					edges = new KRI();
					this.index = index;
					this.type = type;
				}

				public void D()
				{
					if (index < 0)
					{
						throw new InvalidOperationException();
					}
					owner.D(H);
				}

				/// <summary>
				/// The node's data records this layer and the count before the append as its
				/// position, so nodes added in turn get positions 0, 1, 2.
				/// </summary>
				public void L(EPI node)
				{
					BAP.IMutableNodeData data = (BAP.IMutableNodeData)owner.provider.V(node);
					data.VI(this);
					data.QI(nodes.Count);
					nodes.W(node);
				}

				public int H
				{
					get
					{
						// Reading the index may trigger a full renumber of all layers if the list
						// has changed since the last read.
						if (owner.indicesDirty)
						{
							owner.Renumber();
						}
						return index;
					}
				}

				public WVI O
				{
					get
					{
						return null;
					}
					set
					{
					}
				}

				public ZPI Z
				{
					get
					{
						return nodes;
					}
				}

				public GYI W
				{
					get
					{
						return (GYI)type;
					}
				}

				/// <summary>
				/// order must list exactly as many nodes as the layer holds; nodes are copied into
				/// the existing cells in that sequence, and each node's position is reset to its
				/// new slot.
				/// </summary>
				public void J(MRI order)
				{
					if (order.Count != nodes.Count)
					{
						throw new ArgumentException();
					}
					TII source = order.DI;
					TII target = nodes.DI;
					int position = 0;
					while (source != null)
					{
						EPI node = (EPI)source.S;
						target.S = node;
						BAP.IMutableNodeData data = (BAP.IMutableNodeData)owner.provider.V(node);
						data.QI(position);
						position++;
						source = source.V();
						target = target.V();
					}
				}

				public void D(EPI node)
				{
					// Positions of the remaining nodes are reassigned as the walk goes, so with
					// nodes a, b, c and b removed, c's position becomes 1.
					int position = 0;
					for (TII cell = nodes.DI; cell != null; cell = cell.V())
					{
						EPI current = (EPI)cell.S;
						if (current != node)
						{
							BAP.IMutableNodeData data = (BAP.IMutableNodeData)owner.provider.V(current);
							data.QI(position);
							position++;
						}
						else
						{
							nodes.JI(cell);
						}
					}
				}

				public MRI T
				{
					get
					{
						return edges;
					}
				}

				public void M(WRI edge)
				{
					edges.W(edge);
				}
			}
		}

		internal interface IMutableNodeData : UXI
		{
			void VI(PEI R);

			void QI(int R);

			void SI(EPI R);

			void DI(EHI R);

			TII OI(WRI R);

			void YI(TII R);
		}

		/// <summary>
		/// Holds a node's layer, position, lane descriptor and group node; several members throw
		/// NotSupportedException here and are meant to be overridden where they apply.
		/// </summary>
		internal abstract class NodeDataBase : BAP.IMutableNodeData
		{
			internal PEI layer;

			internal int position;

			internal readonly XEI layoutDescriptor;

			internal EHI laneDescriptor;

			internal EPI groupNode;

			public abstract RAI PI
			{
				get;
			}

			internal NodeDataBase(XEI layoutDescriptor, EHI laneDescriptor)
			{
				this.layoutDescriptor = layoutDescriptor;
				this.laneDescriptor = laneDescriptor;
			}

			public virtual BXI.KAI D
			{
				get
				{
					return BXI.KAI.R;
				}
			}

			public EHI O
			{
				get
				{
					return laneDescriptor;
				}
			}

			public XEI L
			{
				get
				{
					return layoutDescriptor;
				}
			}

			public virtual WRI H
			{
				get
				{
					throw new NotSupportedException();
				}
			}

			public virtual void R(WRI edge)
			{
				throw new NotSupportedException();
			}

			public virtual EPI Z
			{
				get
				{
					throw new NotSupportedException();
				}
			}

			public virtual void R(EPI node)
			{
				throw new NotSupportedException();
			}

			public virtual int W
			{
				get
				{
					// Reads through the layer's H, so it can trigger a renumber, and it fails if
					// VI has not yet been called.
					return layer.H;
				}
			}

			public virtual EPI J
			{
				get
				{
					return null;
				}
			}

			public virtual int T
			{
				get
				{
					return position;
				}
			}

			public virtual void VI(PEI layer)
			{
				this.layer = layer;
			}

			public virtual void QI(int position)
			{
				this.position = position;
			}

			public virtual IEI M
			{
				get
				{
					return null;
				}
			}

			public virtual object F
			{
				get
				{
					return null;
				}
			}

			public virtual EPI U
			{
				get
				{
					return groupNode;
				}
			}

			public virtual void SI(EPI node)
			{
				groupNode = node;
			}

			public virtual TII K
			{
				get
				{
					return null;
				}
			}

			public virtual TII OI(WRI edge)
			{
				throw new NotSupportedException();
			}

			public virtual void YI(TII cell)
			{
				throw new NotSupportedException();
			}

			public virtual int G()
			{
				return 0;
			}

			public virtual ZB RI(int side)
			{
				return null;
			}

			public virtual ZB II(int side, HWI size)
			{
				throw new NotSupportedException();
			}

			public virtual void DI(EHI descriptor)
			{
				laneDescriptor = descriptor;
			}
		}

		internal class NodeData : BAP.NodeDataBase, BAP.IMutableNodeData
		{
			internal MRI sameLayerEdges;

			internal ZB[] borders;

			internal readonly BXI.KAI kind;

			internal NodeData(XEI layoutDescriptor, EHI laneDescriptor, BXI.KAI kind)
				: base(layoutDescriptor, laneDescriptor)
			{
				// A null kind is replaced by BXI.KAI.R, which is what IZ relies on when it passes
				// null for all three arguments.
				if (kind == null)
				{
					kind = BXI.KAI.R;
				}
				this.kind = kind;
			}

			public override BXI.KAI D
			{
				get
				{
					return kind;
				}
			}

			public override RAI PI
			{
				get
				{
					return RAI.R;
				}
			}

			/// <summary>
			/// The same-layer edge list is created only on the first OI call, so K returns null and
			/// G returns 0 until then.
			/// </summary>
			public override TII K
			{
				get
				{
					if (sameLayerEdges == null)
					{
						return null;
					}
					return sameLayerEdges.DI;
				}
			}

			public override TII OI(WRI edge)
			{
				if (sameLayerEdges == null)
				{
					sameLayerEdges = new MRI();
				}
				return sameLayerEdges.L(edge);
			}

			public override void YI(TII cell)
			{
				sameLayerEdges.JI(cell);
			}

			public override int G()
			{
				if (sameLayerEdges == null)
				{
					return 0;
				}
				return sameLayerEdges.Count;
			}

			/// <summary>
			/// Lazily builds one border per side 0 to 3 from the given size, and keeps it once
			/// made, so later calls ignore the size argument.
			/// </summary>
			public override ZB II(int side, HWI size)
			{
				if (borders == null)
				{
					borders = new ZB[4];
				}
				if (borders[side] == null)
				{
					switch (side)
					{
					case 0:
						borders[side] = new ZB(0.0, size.D, 0.0);
						break;
					case 1:
						borders[side] = new ZB(0.0, size.O, size.D);
						break;
					case 2:
						borders[side] = new ZB(0.0, size.D, size.O);
						break;
					case 3:
						borders[side] = new ZB(0.0, size.O, 0.0);
						break;
					}
				}
				return borders[side];
			}

			/// <summary>
			/// Unlike II, this never creates a border and returns null for a side not yet built.
			/// </summary>
			public override ZB RI(int side)
			{
				if (borders == null)
				{
					return null;
				}
				return borders[side];
			}
		}

		/// <summary>
		/// Gives node and edge data lookups over the maps made in IZ; the edge map is never filled
		/// there.
		/// </summary>
		internal sealed class DataProvider : REI
		{
			internal JII nodeData;

			internal PII edgeData;

			public DataProvider(JII nodeData, PII edgeData)
			{
				this.nodeData = nodeData;
				this.edgeData = edgeData;
			}

			public KXI P(WRI edge)
			{
				return (KXI)edgeData.Z(edge);
			}

			public UXI V(EPI node)
			{
				return (UXI)nodeData.Z(node);
			}
		}
	}
}
