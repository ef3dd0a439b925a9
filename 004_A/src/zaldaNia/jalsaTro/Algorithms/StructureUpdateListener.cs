/*
 * Turns node and edge creation, reinsertion and removal events into deferred updates. It queues
 * them with the interactive layouter instead of applying them at once. Each queued update later
 * changes the copied layout graph. Removals also push the stress of nodes next to the change
 * toward 1, so they get moved again. Other event types are ignored.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Graph listener that forwards structural changes to the layout graph of an interactive layouter
	/// and raises the stress of the nodes next to a change.
	/// </summary>
	internal sealed class StructureUpdateListener : IGraphListener
	{
		private InteractiveOrganicLayouter layouter;
		private CopiedLayoutGraph graph;

		public StructureUpdateListener(InteractiveOrganicLayouter layouter, CopiedLayoutGraph graph)
		{
			if(layouter == null)
			{
				throw new ArgumentNullException("layouter must not be null");
			}
			if(graph == null)
			{
				throw new ArgumentNullException("graph must not be null");
			}
			this.layouter = layouter;
			this.graph = graph;
		}

		public void OnGraphEvent(GraphEvent graphEvent)
		{
			// The checks are separate ifs, but each event matches at most one of them.
			if(graphEvent.Type == GraphEventType.NodeCreation || graphEvent.Type == GraphEventType.NodeReinsertion)
			{
				ScheduleNodeCreation((Node) graphEvent.Data);
			}
			if(graphEvent.Type == GraphEventType.EdgeCreation || graphEvent.Type == GraphEventType.EdgeReinsertion)
			{
				ScheduleEdgeCreation((Edge) graphEvent.Data);
			}
			if(graphEvent.Type == GraphEventType.NodeRemoval)
			{
				ScheduleNodeRemoval((Node) graphEvent.Data);
			}
			if(graphEvent.Type == GraphEventType.EdgeRemoval)
			{
				ScheduleEdgeRemoval((Edge) graphEvent.Data);
			}
		}

		private void ScheduleEdgeRemoval(Edge edge)
		{
			layouter.AddStructureUpdate(new EdgeRemovalUpdate(this, edge));
		}

		private void RemoveEdge(Edge copiedEdge, Edge originalEdge)
		{
			graph.RemoveEdge(copiedEdge);
			// Neighbors are taken from the original edge's end nodes, not from the copy.
			IncreaseNeighborStress(originalEdge.Source);
			IncreaseNeighborStress(originalEdge.Target);
		}

		private void ScheduleNodeRemoval(Node node)
		{
			layouter.AddStructureUpdate(new NodeRemovalUpdate(this, node));
		}

		private void RemoveNode(Node copiedNode, Node originalNode)
		{
			graph.RemoveNode(copiedNode);
			IncreaseNeighborStress(originalNode);
		}

		private void ScheduleEdgeCreation(Edge edge)
		{
			layouter.AddStructureUpdate(new EdgeCreationUpdate(this, edge));
		}

		private void ScheduleNodeCreation(Node node)
		{
			layouter.AddStructureUpdate(new NodeCreationUpdate(this, node));
		}

		/// <summary>
		/// Raises the stress of all neighbors of the given node by 0.5, at most to 1.
		/// </summary>
		private void IncreaseNeighborStress(Node node)
		{
			for(INodeCursor nc = node.GetNeighborCursor(); nc.Ok; nc.Next())
			{
				Node neighbor = nc.Node;
				// A neighbor with no organic data counts as stress 0, so it ends at 0.5.
				double stress = 0d;
				OrganicNodeData data = layouter.GetNodeData(neighbor);
				if(data != null)
				{
					stress = data.GetStress();
				}
				// Example: a stress of 0.2 becomes 0.7, and 0.7 becomes min(1, 1.2) = 1.
				layouter.GetStressMap().SetStress(neighbor, Math.Min(1d, stress + 0.5));
			}
		}

		private sealed class EdgeRemovalUpdate : IRunnable
		{
			private readonly Edge edge;
			private readonly StructureUpdateListener owner;

			public EdgeRemovalUpdate(StructureUpdateListener owner, Edge edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			/// <summary>
			/// The edge may already be gone from the copy, for example after its end node was
			/// removed, so this step is skipped then.
			/// </summary>
			public void Run()
			{
				Edge copiedEdge = owner.graph.GetCopiedEdge(edge);
				if(copiedEdge == null)
				{
					return;
				}
				if(!owner.graph.Contains(copiedEdge))
				{
					return;
				}
				owner.RemoveEdge(copiedEdge, edge);
			}
		}

		private sealed class NodeRemovalUpdate : IRunnable
		{
			private readonly Node node;
			private readonly StructureUpdateListener owner;

			public NodeRemovalUpdate(StructureUpdateListener owner, Node node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void Run()
			{
				// A node with no copy is skipped, so removing it twice does nothing.
				Node copiedNode = owner.graph.GetCopiedNode(node);
				if(copiedNode == null)
				{
					return;
				}
				owner.RemoveNode(copiedNode, node);
			}
		}

		private sealed class EdgeCreationUpdate : IRunnable
		{
			private readonly Edge edge;
			private readonly StructureUpdateListener owner;

			public EdgeCreationUpdate(StructureUpdateListener owner, Edge edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			public void Run()
			{
				owner.graph.CopyEdge(edge);
			}
		}

		private sealed class NodeCreationUpdate : IRunnable
		{
			private readonly Node node;
			private readonly StructureUpdateListener owner;

			public NodeCreationUpdate(StructureUpdateListener owner, Node node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void Run()
			{
				owner.graph.CopyNode(node);
			}
		}
	}
}
