namespace b
{
	
	/// <summary> Listens to structural changes of a graph and queues the matching updates
	/// of the working copy at the layouter.
	/// </summary>
	internal sealed class GraphChangeMirror : kG
	{
		private YUf _layouter;
		private WG _graph;
		
		public GraphChangeMirror(YUf layouter, WG graph)
		{
			if (layouter == null)
			{
				throw new System.ArgumentNullException("layouter must not be null");
			}
			if (graph == null)
			{
				throw new System.ArgumentNullException("graph must not be null");
			}
			this._layouter = layouter;
			this._graph = graph;
		}
		
		/// <summary>
		/// The event kind decides the action: node or edge update, or node or edge check. The
		/// default kind counts as a node update. Each branch casts evt.C, so a payload of the other
		/// kind throws InvalidCastException.
		/// </summary>
		public void Ry(kU evt)
		{
			if (evt.R == default(kO) || evt.R == kO.U)
			{
				// Nothing changes in the copy here. The change is applied only when the layouter
				// runs the queued action.
				enqueueNodeAction((RL) evt.C);
			}
			if (evt.R == kO.y || evt.R == kO.l)
			{
				enqueueEdgeAction((Yh) evt.C);
			}
			if (evt.R == kO.N)
			{
				enqueueNodeCheck((RL) evt.C);
			}
			if (evt.R == kO.c)
			{
				enqueueEdgeCheck((Yh) evt.C);
			}
		}
		
		/// <summary> Queues the check of the specified edge.</summary>
		protected void enqueueEdgeCheck(Yh edge)
		{
			this._layouter.a((YLs) new EdgeCheckAction(this, edge));
		}
		
		/// <summary> Handles the copy of an edge and updates the neighbours of both end nodes.</summary>
		protected void handleEdge(Yh mirrorEdge, Yh edge)
		{
			// Both end nodes are updated, so the neighbours on either side of the edge get raised
			// weights.
			this._graph.e(mirrorEdge);
			updateNeighborWeights(edge.R);
			updateNeighborWeights(edge.e);
		}
		
		/// <summary> Queues the check of the specified node.</summary>
		protected void enqueueNodeCheck(RL node)
		{
			this._layouter.a((YLs) new NodeCheckAction(this, node));
		}
		
		/// <summary> Handles the copy of a node and updates its neighbours.</summary>
		protected void handleNode(RL mirrorNode, RL node)
		{
			this._graph.t(mirrorNode);
			updateNeighborWeights(node);
		}
		
		/// <summary> Queues the update of the copy for the specified edge.</summary>
		protected void enqueueEdgeAction(Yh edge)
		{
			this._layouter.a((YLs) new EdgeAction(this, edge));
		}
		
		/// <summary> Queues the update of the copy for the specified node.</summary>
		protected void enqueueNodeAction(RL node)
		{
			this._layouter.a((YLs) new NodeAction(this, node));
		}
		
		/// <summary> Raises the stored weight of every neighbour of the specified node, up to at most 1.</summary>
		protected void updateNeighborWeights(RL node)
		{
			RR cursor = node.yg();
			while (cursor.h)
			{
				RL neighbor = cursor.d;
				double weight = 0d;
				Ybd layout = this._layouter.a((object) neighbor);
				if (layout != null)
				{
					weight = layout.h6();
				}
				// Adds 0.5 and caps at 1. A stored 0.2 becomes 0.7 and 0.7 becomes 1. A neighbour
				// without a layout starts from 0 and gets 0.5.
				this._layouter.h().RP(neighbor, Eq.U(1d, weight + 0.5, 713, 'ˏ'));
				cursor.G();
			}
		}
		
		private sealed class EdgeCheckAction : YLs
		{
			private readonly Yh edge;
			private readonly GraphChangeMirror owner;
			
			public EdgeCheckAction(GraphChangeMirror owner, Yh edge)
			{
				this.owner = owner;
				this.edge = edge;
			}
			
			public void Px()
			{
				Yh mirrorEdge = owner._graph.xJ(edge);
				// An edge with no counterpart in the copy is skipped. handleEdge runs only when yq
				// also holds for the copy edge.
				if (mirrorEdge == null)
				{
					return;
				}
				if (owner._graph.yq(mirrorEdge))
				{
					owner.handleEdge(mirrorEdge, edge);
				}
			}
		}
		
		private sealed class NodeCheckAction : YLs
		{
			private readonly RL node;
			private readonly GraphChangeMirror owner;
			
			public NodeCheckAction(GraphChangeMirror owner, RL node)
			{
				this.owner = owner;
				this.node = node;
			}
			
			public void Px()
			{
				RL mirrorNode = owner._graph.xT(node);
				if (mirrorNode == null)
				{
					return;
				}
				// Unlike the edge check, a found copy node is always handled.
				owner.handleNode(mirrorNode, node);
			}
		}
		
		private sealed class EdgeAction : YLs
		{
			private readonly Yh edge;
			private readonly GraphChangeMirror owner;
			
			public EdgeAction(GraphChangeMirror owner, Yh edge)
			{
				this.owner = owner;
				this.edge = edge;
			}
			
			public void Px()
			{
				owner._graph.xs(edge);
			}
		}
		
		private sealed class NodeAction : YLs
		{
			private readonly RL node;
			private readonly GraphChangeMirror owner;
			
			public NodeAction(GraphChangeMirror owner, RL node)
			{
				this.owner = owner;
				this.node = node;
			}
			
			public void Px()
			{
				owner._graph.xv(node);
			}
		}
	}
}
