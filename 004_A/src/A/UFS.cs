/*
 * Wraps another layerer and stores each node's layer in a memento, keyed by the id from nodeIds.
 * The first call, and any call with ignoreMemento set, runs the core layerer and records the
 * result. Later calls restore the stored layers, renumber them so that no layer is empty, and
 * rebuild the layout graph. S(PNE, OBE, OBE, object) must be called before PZ, and the memento can
 * be exported or imported through IVC under a fixed key.
 */
using System;

namespace A
{
	/// <summary>
	/// Layerer that delegates to another layerer and remembers the layer of each node,
	/// so that the same layering can be restored in later calls.
	/// </summary>
	internal class UFS : PNE
	{
		private UFS.Memento memento;

		private PNE coreLayerer;

		private OBE nodeIds;

		private OBE edgeIds;

		private bool ignoreMemento;

		private object tag;

		public UFS()
		{
		}

		public virtual void S(PNE coreLayerer, OBE nodeIds, OBE edgeIds, object tag)
		{
			this.coreLayerer = coreLayerer;
			this.nodeIds = nodeIds;
			this.edgeIds = edgeIds;
			this.tag = tag;
		}

		public virtual int PZ(FZE graph, IEE layerIds, UBE layoutGraph)
		{
			if (memento == null || ignoreMemento)
			{
				if (memento == null)
				{
					memento = new UFS.Memento();
				}

				int layerCount = coreLayerer.PZ(graph, layerIds, layoutGraph);
				// Keeps the largest layer count seen, so that every stored layer index fits the
				// array below.
				memento.layerCount = Math.Max(memento.layerCount, layerCount);
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					object key = P(node);
					// Stores a tuple of (layer, tag) under the node's id.
					memento.entries.D(key, zaldaNia.jalsaTro.Algorithms.Util.Tuple.S((object)layerIds.J(node), tag));
				}

				return layerCount;
			}

			bool[] layerUsed = new bool[memento.layerCount];
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				object key = P(node);
				zaldaNia.jalsaTro.Algorithms.Util.Tuple entry = (zaldaNia.jalsaTro.Algorithms.Util.Tuple)memento.entries.M(key);
				// A node without an entry gives a null tuple, and reading o1 throws; that error is
				// turned into an InvalidOperationException.
				try
				{
					int? storedLayer = (int?)entry.o1;
					int layer = MAC.P((IConvertible)storedLayer);
					layerIds.G(node, layer);
					layerUsed[layer] = true;
				}
				catch (NullReferenceException)
				{
					throw new InvalidOperationException("Memento has no information about " + node);
				}
			}

			// Drops empty layers: stored layers {0, 2, 5} with layerCount 6 become 0, 1, 2, and 3
			// is returned.
			int[] newLayerIndex = new int[layerUsed.Length];
			int usedCount = 0;
			for (int i = 0; i < newLayerIndex.Length; i++)
			{
				if (layerUsed[i])
				{
					newLayerIndex[i] = usedCount;
					usedCount++;
				}
			}

			if (usedCount < newLayerIndex.Length)
			{
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					int layer = layerIds.J(node);
					if (newLayerIndex[layer] != layer)
					{
						layerIds.G(node, newLayerIndex[layer]);
					}
				}
			}

			// The layout graph is rebuilt from XNE.P over the final layer ids.
			layoutGraph.BS(XNE.P(graph, layerIds));
			return usedCount;
		}

		/// <summary>
		/// Returns the stored tuple for a node, and throws if the node has no id or no entry.
		/// </summary>
		public virtual object S(object graphNode)
		{
			object key = P(graphNode);
			if (key == null)
			{
				throw new ArgumentException("No Id stored for " + graphNode);
			}

			object entry = memento.entries.M(key);
			if (entry == null)
			{
				throw new ArgumentException("No memento information stored for id " + key);
			}

			return entry;
		}

		internal object R(object graphEdge)
		{
			object key = edgeIds.Q(graphEdge);
			if (key == null)
			{
				throw new ArgumentException("No Id stored for " + graphEdge);
			}

			return key;
		}

		internal object P(object graphNode)
		{
			object key = nodeIds.Q(graphNode);
			if (key == null)
			{
				throw new ArgumentException("No Id stored for " + graphNode);
			}

			return key;
		}

		public virtual void S(bool ignore)
		{
			ignoreMemento = ignore;
		}

		/// <summary>
		/// Replaces the current memento with the one stored under the fixed key in the given IVC.
		/// </summary>
		public virtual void L(object memento)
		{
			if (!(memento is IVC))
			{
				throw new ArgumentException("Unknown memento type!");
			}

			IVC vcMemento = (IVC)memento;
			this.memento = (UFS.Memento)vcMemento.M("y.layout.hierarchic.MementoLayerer.LayerMemento");
		}

		public virtual void T(object memento)
		{
			if (!(memento is IVC))
			{
				throw new ArgumentException("Unknown memento type!");
			}

			IVC vcMemento = (IVC)memento;
			vcMemento.D("y.layout.hierarchic.MementoLayerer.LayerMemento", this.memento);
		}

		/// <summary>
		/// Releases the core layerer, the memento and the id maps.
		/// </summary>
		public virtual void S()
		{
			coreLayerer = null;
			memento = null;
			edgeIds = null;
			nodeIds = null;
		}

		[Serializable]
		internal class Memento
		{
			/// <summary>
			/// Largest layer count recorded so far, across runs.
			/// </summary>
			internal int layerCount;

			internal IVC entries;

			public Memento()
			{
				entries = new VAC();
			}
		}
	}
}
