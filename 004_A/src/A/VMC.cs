/*
 * Bucket priority queue of graph nodes with integer keys from 0 to a bound. buckets[k] lists the
 * nodes whose key is k, elements lists every queued node, and keyMap stores each node's key. Each
 * node owns two list cells in its NodeInfo, which are linked into a bucket and into elements on
 * insert and unlinked on removal. minNode and minKey track the minimum and are repaired by
 * scanning the buckets upward.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	
	
	public class VMC : KMC
	{
		private IEE keyMap;
		private bool disposeKeyMap;
		private MBE[] buckets;
		private MBE elements;
		private NodeInfo[] infos;
		private KSE minNode;
		private int minKey;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		
		public VMC(zaldaNia.jalsaTro.Algorithms.Graph g, int bound)
		{
			keyMap = null;
			buckets = null;
			elements = null;
			infos = null;
			minNode = null;
			// Starts as an empty queue with an internal key map, which O disposes.
			IEE dataProvider = g.XS();
			Init(g, dataProvider, bound);
			disposeKeyMap = true;
		}
		
		public VMC(zaldaNia.jalsaTro.Algorithms.Graph g, OBE dataProvider)
		{
			keyMap = null;
			buckets = null;
			elements = null;
			infos = null;
			minNode = null;
			keyMap = g.XS();
			// Sizes the buckets by the largest key the provider gives, then inserts every node
			// with its key.
			int maxValue = 0;
			REE nc = g.IS();
			while (nc.O)
			{
				int i = dataProvider.J(nc.RE);
				maxValue = System.Math.Max(i, maxValue);
				nc.G();
			}
			Init(g, keyMap, maxValue);
			REE snc = graph.IS();
			while (snc.O)
			{
				Q(snc.RE, dataProvider.J(snc.RE));
				snc.G();
			}
			disposeKeyMap = true;
		}
		
		public VMC(zaldaNia.jalsaTro.Algorithms.Graph g, IEE dataProvider, int bound)
		{
			keyMap = null;
			buckets = null;
			elements = null;
			infos = null;
			minNode = null;
			Init(g, dataProvider, bound);
			disposeKeyMap = false;
		}
		
		/// <summary>
		/// infos is filled in iteration order but read by n.U, so each node's U must match its
		/// position in that order.
		/// </summary>
		private void Init(zaldaNia.jalsaTro.Algorithms.Graph g, IEE dataProvider, int bound)
		{
			graph = g;
			keyMap = dataProvider;
			// There are bound + 1 buckets so that key bound itself has a slot; keys outside 0 to
			// bound fall outside the array.
			buckets = new MBE[bound + 1];
			minNode = null;
			elements = new MBE();
			infos = new NodeInfo[graph.BS];
			int id = 0;
			MBE bucketPtrLink = new MBE();
			REE it = graph.IS();
			while (true)
			{
				if (!it.O)
				{
					break;
				}
				infos[id] = new NodeInfo(it.RE, bucketPtrLink);
				id++;
				it.G();
			}
		}
		
		/// <summary>
		/// Clears each queued node's whole bucket and flag, then empties elements and drops the
		/// minimum.
		/// </summary>
		public virtual void H()
		{
			JU it = elements.JE();
			while (true)
			{
				if (!it.O)
				{
					break;
				}
				KSE n = (KSE) it.SE;
				buckets[keyMap.J(n)].Clear();
				infos[n.U].contained = false;
				it.G();
			}
			elements.Clear();
			minNode = null;
		}
		
		public virtual bool I => elements.Count == 0;

		public virtual bool Z(KSE n)
		{
			return infos[n.U].contained;
		}
		
		public virtual void Q(KSE n, int i)
		{
			int id = n.U;
			keyMap.G(n, i);
			infos[id].contained = true;
			MBE bucket = EE(i);
			bucket.Z(infos[id].bucketCell);
			elements.Z(infos[id].listCell);
			if (minNode == null || i < minKey)
			{
				minNode = n;
				minKey = i;
			}
		}
		
		public virtual void G(KSE n)
		{
			int id = n.U;
			infos[id].contained = false;
			MBE bucket = buckets[keyMap.J(n)];
			bucket.ME(infos[id].bucketCell);
			elements.ME(infos[id].listCell);
			if (elements.Count <= 0)
			{
				minNode = null;
			}
			else
			{
				// Scans upward from the old minimum key to the first non-empty bucket. For
				// example, with keys 3 and 5 and the key-3 node removed, it checks buckets 3, 4
				// and 5 and picks the first node of bucket 5.
				while (minKey < buckets.Length && (buckets[minKey] == null || buckets[minKey].Count <= 0))
				{
					minKey++;
				}
				minNode = (KSE) buckets[minKey].W;
				if (!infos[minNode.U].contained)
				{
					object[] parts = new object[]
						{
							"Consistency check failed: Tried to make ",
							minNode,
							" with ",
							minKey,
							" to new minimal node which is not part of the actual list !"
						};
					throw new System.Exception(string.Concat(parts));
				}
			}
		}
		
		public virtual KSE M => minNode;
		
		/// <summary>
		/// Lowers the key by moving the node's bucket cell to the new bucket; a key below minKey
		/// makes the node the minimum.
		/// </summary>
		public virtual void J(KSE n, int i)
		{
			MBE oldBucket = buckets[keyMap.J(n)];
			QEE oldBucketPtr = infos[n.U].bucketCell;
			oldBucket.ME(oldBucketPtr);
			EE(i).Z(oldBucketPtr);
			keyMap.G(n, i);
			if (i < minKey)
			{
				minNode = n;
				minKey = i;
			}
		}
		
		public virtual void W(KSE n, int i)
		{
			int oldB = keyMap.J(n);
			MBE oldBucket = buckets[oldB];
			QEE oldBucketPtr = infos[n.U].bucketCell;
			oldBucket.ME(oldBucketPtr);
			EE(i).Z(oldBucketPtr);
			keyMap.G(n, i);
			// Only a raised key on the current minimum forces a rescan, which starts from the
			// node's old bucket.
			if ((object) n == (object) minNode)
			{
				while (oldBucket == null || oldBucket.G)
				{
					oldBucket = buckets[oldB = oldB + 1];
				}
				minNode = (KSE) oldBucket.W;
				minKey = oldB;
			}
		}
		
		/// <summary>
		/// Uses J for a smaller key and W for a larger one; an equal key changes nothing.
		/// </summary>
		public virtual void BE(KSE n, int i)
		{
			int oldI = U(n);
			if (i >= oldI)
			{
				if (oldI < i)
				{
					W(n, i);
				}
			}
			else
			{
				J(n, i);
			}
		}
		
		public virtual KSE D()
		{
			KSE found = minNode;
			G(found);
			return found;
		}
		
		public virtual int U(KSE n)
		{
			return keyMap.J(n);
		}
		
		public virtual void O()
		{
			if (disposeKeyMap)
			{
				graph.EC(keyMap);
			}
		}

		protected virtual MBE EE(int key)
		{
			if (buckets[key] == null)
			{
				buckets[key] = new MBE();
			}
			return buckets[key];
		}
		internal class NodeInfo
		{
			internal QEE bucketCell;
			internal QEE listCell;
			internal bool contained;
			/// <summary>
			/// Both cells are created on a scratch list holding n and then unlinked, so Q can
			/// relink them into a bucket and into elements without allocating.
			/// </summary>
			internal NodeInfo(KSE n, MBE bucketPtrLink)
			{
				this.bucketCell = null;
				this.listCell = null;
				this.listCell = bucketPtrLink.I(n);
				this.bucketCell = bucketPtrLink.I(n);
				bucketPtrLink.ME(this.listCell);
				bucketPtrLink.ME(this.bucketCell);
				bucketPtrLink.Clear();
			}
		}
		
	}
}
