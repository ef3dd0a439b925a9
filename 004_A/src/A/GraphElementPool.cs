/*
 * Reuses graph edges and nodes through two array-backed stacks, each starting at 200 slots. The
 * Recycle methods call the graph on the element and push it onto its stack. The Create methods pop
 * the most recently recycled element and register it with the graph again. When a stack is empty,
 * they fall back to the graph's own factory.
 */
using System;

namespace A
{

	internal class GraphElementPool
	{
		internal ABE[] edgePool;

		internal KSE[] nodePool;

		internal int edgePoolSize;

		internal int nodePoolSize;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public GraphElementPool(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			this.graph = graph;
			edgePool = new ABE[200];
			edgePoolSize = 0;
			nodePool = new KSE[200];
			nodePoolSize = 0;
		}

		/// <summary>
		/// With an empty pool the graph's ZE builds a new edge. Otherwise the last recycled edge is
		/// popped, given its new ends by HE and passed to JE.
		/// </summary>
		public virtual ABE CreateEdge(KSE source, KSE target)
		{
			if (edgePoolSize == 0)
			{
				return graph.ZE(source, target);
			}
			ABE edge = edgePool[--edgePoolSize];
			graph.HE(edge, source, target);
			graph.JE(edge);
			return edge;
		}

		/// <summary>
		/// A full array doubles in size, e.g. from 200 to 400 slots when the 201st edge arrives.
		/// </summary>
		public virtual void RecycleEdge(ABE edge)
		{
			graph.ME(edge);
			if (edgePoolSize >= edgePool.Length)
			{
				ABE[] array = new ABE[2 * edgePoolSize];
				Array.Copy(edgePool, 0, array, 0, edgePool.Length);
				edgePool = array;
			}
			edgePool[edgePoolSize++] = edge;
		}

		public virtual KSE CreateNode()
		{
			if (nodePoolSize == 0)
			{
				return graph.IE();
			}
			KSE node = nodePool[--nodePoolSize];
			graph.DE(node);
			return node;
		}

		/// <summary>
		/// Edges at the node are recycled before the node itself. Each loop stops only once
		/// RecycleEdge has brought FE or VE down to zero.
		/// </summary>
		public virtual void RecycleNode(KSE node)
		{
			while (node.FE > 0)
			{
				RecycleEdge(node.IE);
			}
			while (node.VE > 0)
			{
				RecycleEdge(node.AE);
			}
			graph.QE(node);
			if (nodePoolSize >= nodePool.Length)
			{
				KSE[] array = new KSE[2 * nodePoolSize];
				Array.Copy(nodePool, 0, array, 0, nodePool.Length);
				nodePool = array;
			}
			nodePool[nodePoolSize++] = node;
		}
	}

}
