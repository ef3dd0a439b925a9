using System;


namespace A
{
	/// <summary>
	/// Bucket queue of nodes keyed by an integer layer from 0 to the maximum layer, with the
	/// minimum cached in minNode and minLayer.
	/// </summary>
	public class TKM : NKM
	{
		private OCC layers = null;
		private bool ownsLayers;
		private TGC[] buckets = null;
		private TGC usedEntries = null; // entries of the nodes currently held
		private WKM[] entries = null;
		private DBC minNode = null;
		private int minLayer;
		private zaldaNia.jalsaTro.Algorithms.Graph graph = null;
		
		/// <summary>
		/// The map created here is owned by this instance and disposed by J.
		/// </summary>
		public TKM(zaldaNia.jalsaTro.Algorithms.Graph graph, int maxLayer)
		{
			OCC assignments = graph.CM();
			Init(graph, assignments, maxLayer);
			this.ownsLayers = true;
		}
		
		/// <summary>Constructor that uses the largest of the given layers as maximum layer
		/// and inserts every node of the graph with its given layer.
		/// </summary>
		/// <param name="graph"> the graph whose nodes are held
		/// </param>
		/// <param name="initialLayers">the initial layer of each node
		/// </param>
		public TKM(zaldaNia.jalsaTro.Algorithms.Graph graph, GCC initialLayers)
		{
			layers = graph.CM();
			int initlayer = 0;
			SCC decorator = graph.AB();
			while (decorator.J)
			{
				int len = initialLayers.W(decorator.LC);
				initlayer = System.Math.Max(len, initlayer);
				decorator.Q();
			}
			Init(graph, layers, initlayer);
			
			decorator = this.graph.AB();
			while (decorator.J)
			{
				F(decorator.LC, initialLayers.W(decorator.LC));
				decorator.Q();
			}
			this.ownsLayers = true;
		}
		
		/// <summary> Constructs a new instance of this class for the given graph.
		/// </summary>
		/// <param name="graph">the graph whose nodes are held
		/// </param>
		/// <param name="layers">map that stores the layer of each node
		/// </param>
		/// <param name="maxLayer">the maximum layer
		/// </param>
		public TKM(zaldaNia.jalsaTro.Algorithms.Graph graph, OCC layers, int maxLayer)
		{
			this.Init(graph, layers, maxLayer);
			this.ownsLayers = false;
		}
		
		private void Init(zaldaNia.jalsaTro.Algorithms.Graph graph, OCC layers, int maxLayer)
		{
			this.graph = graph;
			this.layers = layers;
			// One bucket for each layer from 0 to maxLayer, so every layer passed in must lie
			// within that range.
			this.buckets = new TGC[maxLayer + 1];
			minNode = null;
			usedEntries = new TGC();
			// Entries are indexed by node.Z, so node indices must range from 0 to one less than
			// the graph's node count.
			entries = new WKM[this.graph.BB];
			int index = 0;
			TGC dummyList = new TGC();
			SCC decorator = this.graph.AB();
			while (decorator.J)
			{
				entries[index] = new WKM(decorator.LC, dummyList);
				index++;
				decorator.Q();
			}
		}
		
		public virtual void T()
		{
			JT it = usedEntries.TC();
			while (it.J)
			{
				DBC nodeindex = (DBC) it.YC;
				// Only the buckets of held nodes can be non-empty, so clearing those empties the
				// whole queue.
				buckets[layers.W(nodeindex)].Clear();
				entries[nodeindex.Z].I = false;
				it.Q();
			}
			usedEntries.Clear();
			minNode = null;
		}
		
		public virtual bool S
		{
			get
			{
				return usedEntries.Count == 0;
			}
		}
		
		public virtual bool D(DBC node)
		{
			return entries[node.Z].I;
		}
		
		public virtual void F(DBC node, int layer)
		{
			int key = node.Z;
			layers.Q(node, layer);
			entries[key].I = true;
			TGC l = MC(layer);
			l.D(entries[key].G);
			usedEntries.D(entries[key].M);
			if (minNode == null || layer < minLayer)
			{
				minNode = node;
				minLayer = layer;
			}
		}
		
		public virtual void Q(DBC node)
		{
			int key = node.Z;
			entries[key].I = false;
			TGC l = buckets[layers.W(node)];
			l.NC(entries[key].G);
			usedEntries.NC(entries[key].M);
			if (usedEntries.Count > 0)
			{
				// The minimum is searched upward from the old minimum. Removing a node never
				// creates a lower layer, so the scan can start there.
				for (; minLayer < buckets.Length; minLayer++)
				{
					if (buckets[minLayer] != null && buckets[minLayer].Count > 0)
					{
						break;
					}
				}
				// Ok works, because usedEntries contains at least a node!
				minNode = (DBC) (buckets[minLayer].V);
				if (!entries[minNode.Z].I)
				{
					throw new System.Exception("Consistency check failed: Tried to make " +
							 minNode + " with " + minLayer +
							 " to new minimal node which is not part of the actual list !");
				}
			}
			else
			{
				minNode = null;
			}
		}
		
		public virtual DBC K
		{
			get
			{
				return minNode;
			}
		}
		
		public virtual void W(DBC node, int layer)
		{
			TGC l = buckets[layers.W(node)];
			WCC e = entries[node.Z].G;
			l.NC(e);
			MC(layer).D(e);
			layers.Q(node, layer);
			// The layer only decreases here, so the cached minimum changes only if the new layer
			// is below it.
			if (layer < minLayer)
			{
				minNode = node;
				minLayer = layer;
			}
		}
		
		public virtual void V(DBC node, int layer)
		{
			int i = layers.W(node);
			TGC l = buckets[i];
			WCC e = entries[node.Z].G;
			l.NC(e);
			MC(layer).D(e);
			layers.Q(node, layer);
			// The layer only increases here, so if the node was the minimum, the scan moves upward
			// from its old layer. If the node was alone on its old layer and nothing lies above,
			// the scan runs past the last bucket.
			if (node == minNode)
			{
				while (l == null || l.Q)
				{
					l = buckets[++i];
				}
				minNode = (DBC) l.V;
				minLayer = i;
			}
		}
		
		public virtual void BC(DBC node, int layer)
		{
			int oldlayer = Z(node);
			if (layer < oldlayer)
			{
				W(node, layer);
			}
			else if (oldlayer < layer)
			{
				V(node, layer);
			}
		}
		
		public virtual DBC O()
		{
			DBC result = minNode;
			Q(result);
			return result;
		}
		
		public virtual int Z(DBC node)
		{
			return layers.W(node);
		}
		
		public virtual void J()
		{
			// Only a map created by this instance is disposed. A map passed in by the caller
			// remains the caller's.
			if (ownsLayers)
			{
				graph.MM(layers);
			}
		}
		
		/// <summary> lazy instantiation for lists in buckets
		/// </summary>
		protected virtual TGC MC(int layer)
		{
			if (buckets[layer] == null)
			{
				buckets[layer] = new TGC();
			}
			return buckets[layer];
		}
		
		internal class WKM
		{
			internal WCC G = null;
			
			internal WCC M = null;
			
			internal bool I;
			
			/// <summary>
			/// The two cells are created in a scratch list and then detached, so they can later be
			/// moved into buckets and usedEntries without new allocations. G is the cell used in a
			/// bucket, and M is the cell used in usedEntries.
			/// </summary>
			internal WKM(DBC node, TGC list)
			{
				this.M = list.S(node);
				this.G = list.S(node);
				list.NC(this.M);
				list.NC(this.G);
				list.Clear();
			}
		}
	}
}
