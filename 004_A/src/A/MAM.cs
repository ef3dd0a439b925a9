/*
 * Turns graph change events into tasks handed to the layouter's S method, so graph updates run
 * when the layouter executes them rather than during the event. Node and edge sync tasks look up
 * the graph's copy of the changed element, pass it to the graph and raise the heat of neighbouring
 * nodes. Notify tasks only pass the element to the graph's OG or BG.
 */
namespace A
{
	using System;

	internal class MAM : QGG
	{
		private WPM layouter;
		private IPG graph;
		public MAM(WPM layouter, IPG graph)
		{
			if (layouter == null)
			{
				throw new System.ArgumentNullException("layouter must not be null");
			}
			if (graph == null)
			{
				throw new System.ArgumentNullException("graph must not be null");
			}
			this.layouter = layouter;
			this.graph = graph;
		}

		public virtual void M(HGG graphEvent)
		{
			if (graphEvent.T == 0)
			{
				this.T((VMG) graphEvent.I);
			}
			else
			{
				if (graphEvent.T == TGG.T)
				{
					this.S((VMG) graphEvent.I);
				}
				else
				{
					if (graphEvent.T == TGG.U)
					{
						this.T((VMG) graphEvent.I);
					}
					else
					{
						if (graphEvent.T == TGG.W)
						{
							this.G((OSG) graphEvent.I);
						}
						else
						{
							if (graphEvent.T == TGG.G)
							{
								this.S((OSG) graphEvent.I);
							}
							else
							{
								if (graphEvent.T == TGG.H)
								{
									this.S((OSG) graphEvent.I);
								}
							}
						}
					}
				}
			}
		}

		protected virtual void G(OSG edge)
		{
            this.layouter.S(new EdgeSyncTask(this, edge));
		}

		/// <summary>
		/// After DG on the copy, the neighbours of both endpoints of the original edge get heated.
		/// </summary>
		protected virtual void S(OSG copy, OSG edge)
		{
			this.graph.DG(copy);
			this.G(edge.Z);
			this.G(edge.R);
		}

		protected virtual void S(VMG node)
		{
            this.layouter.S(new NodeSyncTask(this, node));
		}

		protected virtual void S(VMG copy, VMG node)
		{
			this.graph.PG(copy);
			this.G(node);
		}

		protected virtual void S(OSG edge)
		{
            this.layouter.S(new EdgeNotifyTask(this, edge));
		}

		protected virtual void T(VMG node)
		{
            this.layouter.S(new NodeNotifyTask(this, node));
		}

		/// <summary>
		/// Raises each neighbour's heat to its current heat plus 0.5, capped at 1; a neighbour
		/// without layout data counts as heat 0 and gets 0.5. Example: heat 0.7 becomes 1, and heat
		/// 0.2 becomes 0.7.
		/// </summary>
		protected virtual void G(VMG node)
		{
			FGG cursor = node.CG();
			while (cursor.Z)
			{
				VMG neighbour = cursor.HG;
				double heat = 0;
				NOM layout = this.layouter.S(neighbour);
				if (layout != null)
				{
					heat = layout.JG();
				}
				this.layouter.F().L(neighbour, System.Math.Min(1, heat + 0.5));
				cursor.R();
			}
		}

		private sealed class EdgeSyncTask : JPM
		{
			private readonly OSG edge;
			private readonly MAM owner;

			public EdgeSyncTask(MAM owner, OSG edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			/// <summary>
			/// Stops when the graph has no copy of the edge or WM rejects the copy.
			/// </summary>
			public void I()
			{
				OSG copy = this.owner.graph.HW(this.edge);
				if (copy == null)
				{
					return ;
				}
				if (!this.owner.graph.WM(copy))
				{
					return ;
				}
				this.owner.S(copy, this.edge);
			}
		}

		private sealed class NodeSyncTask : JPM
		{
			private readonly VMG node;
			private readonly MAM owner;

			public NodeSyncTask(MAM owner, VMG node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void I()
			{
				// Stops when the graph has no copy of the node.
				VMG copy = this.owner.graph.UW(this.node);
				if (copy == null)
				{
					return ;
				}
				this.owner.S(copy, this.node);
			}
		}
		private sealed class EdgeNotifyTask : JPM
		{
			private readonly OSG edge;
			private readonly MAM owner;

			public EdgeNotifyTask(MAM owner, OSG edge)
			{
				this.owner = owner;
				this.edge = edge;
			}

			public void I()
			{
				this.owner.graph.BG(this.edge);
			}
		}

		private sealed class NodeNotifyTask : JPM
		{
			private readonly VMG node;

			private readonly MAM owner;

			public NodeNotifyTask(MAM owner, VMG node)
			{
				this.owner = owner;
				this.node = node;
			}

			public void I()
			{
				this.owner.graph.OG(this.node);
			}
		}
	}
}
