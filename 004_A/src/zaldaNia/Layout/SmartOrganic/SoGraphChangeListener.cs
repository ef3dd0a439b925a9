/*
 * Turns creation, reinsertion and pre-removal events of the original graph into tasks queued on
 * the layouter. The graph copy therefore changes only when the layouter runs those tasks, not
 * inside the event handler. Removal tasks also raise the heat of the neighbours of the removed
 * element, while creation tasks only add the original element to the copy.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Layout;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Mirrors structural changes of the original graph into the graph copy of the layouter
	/// and heats up the neighbors of removed elements.
	/// </summary>
	internal class SoGraphChangeListener : IGraphListener
	{
		private SoInteractiveLayouter layouter;
		private SoGraphCopy graphCopy;

		public SoGraphChangeListener(SoInteractiveLayouter layouter, SoGraphCopy graph)
		{
			if (layouter == null)
			{
				throw new ArgumentNullException("layouter must not be null");
			}
			if (graph == null)
			{
				throw new ArgumentNullException("graph must not be null");
			}
			this.layouter = layouter;
			graphCopy = graph;
		}

		public virtual void OnGraphEvent(GraphEvent e)
		{
			// These are independent if statements, but each event type matches at most one of
			// them; all other event types are ignored.
			if (e.Type == GraphEventType.NodeCreation || e.Type == GraphEventType.NodeReinsertion)
			{
				OnNodeCreated((Node)e.Data);
			}
			if (e.Type == GraphEventType.EdgeCreation || e.Type == GraphEventType.EdgeReinsertion)
			{
				OnEdgeCreated((Edge)e.Data);
			}
			if (e.Type == GraphEventType.PreNodeRemoval)
			{
				OnNodeRemoved((Node)e.Data);
			}
			if (e.Type == GraphEventType.PreEdgeRemoval)
			{
				OnEdgeRemoved((Edge)e.Data);
			}
		}

		protected virtual void OnEdgeRemoved(Edge edge)
		{
			layouter.EnqueueTask(new EdgeRemovalTask(this, edge));
		}

		protected virtual void RemoveEdge(Edge copy, Edge original)
		{
			graphCopy.RemoveEdge(copy);
			HeatNeighbors(original.Source);
			HeatNeighbors(original.Target);
		}

		protected virtual void OnNodeRemoved(Node node)
		{
			layouter.EnqueueTask(new NodeRemovalTask(this, node));
		}

		protected virtual void RemoveNode(Node copy, Node original)
		{
			graphCopy.RemoveNode(copy);
			HeatNeighbors(original);
		}

		protected virtual void OnEdgeCreated(Edge edge)
		{
			layouter.EnqueueTask(new EdgeCreationTask(this, edge));
		}

		protected virtual void OnNodeCreated(Node node)
		{
			layouter.EnqueueTask(new NodeCreationTask(this, node));
		}

		/// <summary>
		/// Adds 0.5 to each neighbour's heat, capped at 1, and writes the result to the layouter's
		/// heat map. A heat of 0.7 becomes 1.0, and a neighbour without node info starts from 0 and
		/// gets 0.5. A neighbour is heated once for each removal next to it.
		/// </summary>
		protected virtual void HeatNeighbors(Node node)
		{
			for (INodeCursor cursor = node.GetNeighbors(); cursor.Ok; cursor.Next())
			{
				Node neighbor = cursor.Node;
				double heat = 0d;
				ISoNodeInfo info = layouter.GetNodeInfo(neighbor);
				if (info != null)
				{
					heat = info.Heat;
				}
				layouter.GetHeatMap().SetDouble(neighbor, Math.Min(1d, heat + 0.5));
			}
		}

		private sealed class EdgeRemovalTask : IRunnable
		{
			private readonly Edge edge;
			private readonly SoGraphChangeListener listener;

			public EdgeRemovalTask(SoGraphChangeListener listener, Edge edge)
			{
				this.listener = listener;
				this.edge = edge;
			}

			public void Run()
			{
				Edge copy = listener.graphCopy.GetCopy(edge);
				// An edge that has no copy, or whose copy is no longer in the copy graph, is
				// skipped, so a repeated removal does nothing.
				if (copy == null)
				{
					return;
				}
				if (!listener.graphCopy.Contains(copy))
				{
					return;
				}
				listener.RemoveEdge(copy, edge);
			}
		}

		private sealed class NodeRemovalTask : IRunnable
		{
			private readonly Node node;
			private readonly SoGraphChangeListener listener;

			public NodeRemovalTask(SoGraphChangeListener listener, Node node)
			{
				this.listener = listener;
				this.node = node;
			}

			public void Run()
			{
				// Unlike an edge, a node is only checked for having a copy, not for still being
				// contained in the copy graph.
				Node copy = listener.graphCopy.GetCopy(node);
				if (copy == null)
				{
					return;
				}
				listener.RemoveNode(copy, node);
			}
		}

		private sealed class EdgeCreationTask : IRunnable
		{
			private readonly Edge edge;
			private readonly SoGraphChangeListener listener;

			public EdgeCreationTask(SoGraphChangeListener listener, Edge edge)
			{
				this.listener = listener;
				this.edge = edge;
			}

			public void Run()
			{
				listener.graphCopy.AddEdge(edge);
			}
		}

		private sealed class NodeCreationTask : IRunnable
		{
			private readonly Node node;
			private readonly SoGraphChangeListener listener;

			public NodeCreationTask(SoGraphChangeListener listener, Node node)
			{
				this.listener = listener;
				this.node = node;
			}

			public void Run()
			{
				listener.graphCopy.AddNode(node);
			}
		}
	}
}
