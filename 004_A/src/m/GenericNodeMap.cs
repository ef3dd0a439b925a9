/*
 * Keeps a set of WC nodes in an eeK sorted list, ordered by each node's int value in node_map_
 * with ties broken by WD.I on node.s, so Front and Pop give the node that compares smallest. The
 * first two constructors take a map from graph.VP() and mark it temporary, so Dispose returns it
 * through graph.ra. The third adopts the caller's map and does not release it.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	public class GenericNodeMap : KJ
	{
		private WR node_map_;
		private bool is_temp_map_; // indicates whether the map needs to be destroyed as soon as possible.
		private Graph graph_;
		private eeK list_;

		public GenericNodeMap(Graph graph) 
		{
			this.node_map_ = null;
			this.list_ = null;
			this.graph_ = graph;
			this.node_map_ = this.graph_.VP();

			this.InitNodeMap(this.node_map_);

			this.is_temp_map_ = true;	
		}
		
		public GenericNodeMap(Graph graph, WH intMapping)  
		{
			this.node_map_ = null;
			this.list_ = null;
			this.graph_ = graph;
			this.node_map_ = this.graph_.VP();

			this.InitNodeMap(this.node_map_);

			WB nc = this.graph_.VD();
			while (nc.Q)
			{
				this.SetInt(nc.f, intMapping.L(nc.f));
				nc.L();
			}
			this.is_temp_map_ = true;	
		}

		public GenericNodeMap(WR map)  
		{
			this.node_map_ = null;
			this.list_ = null;
			
			this.InitNodeMap(map);

			this.graph_ = null;
			this.is_temp_map_ = false;	
		} 

		public virtual bool Empty
		{
			get
			{
				return this.list_.IsEmpty;
			}
		}

		public virtual bool ContainsNode(WC node) 
		{
			return this.list_.Contains(node);
		}

		/// <summary>
		/// Inserts without removing first. For a node already in the list, SetIntAndNotify is the
		/// call that makes the list re-sort it.
		/// </summary>
		public virtual void SetInt(WC node, int value) 
		{
			this.node_map_.L(node, value);
			this.list_.Insert(node);
		} //insert node in list.

		public virtual void Remove(WC node) 
		{
			this.list_.Remove(node);
		} //remove node from list.

		public virtual WC Front
		{
			get 
			{
				return (WC) this.list_.First;
			}
		}

		public virtual WC Pop() 
		{
			WC node = this.Front;
			this.Remove(node);
			return node;
		}

		public virtual void SetIntAndNotify(WC node, int value) 
		{
			// The node must leave the list before its value changes, because NodeComparer reads
			// values from the map and Remove would otherwise search by the new key.
			this.list_.Remove(node);
			this.node_map_.L(node, value);
			this.list_.Insert(node);
		} 

		public virtual void Clear() 
		{
			this.list_.Clear();
		}

		public virtual int GetInt(WC node) 
		{
			return this.node_map_.L(node);
		}

		public virtual void Dispose() 
		{
			this.list_.Clear();
			// The third constructor leaves graph_ null, and its false is_temp_map_ keeps ra from
			// being called on it.
			if (this.is_temp_map_) 
			{ 
				//we need to release manually
				this.graph_.ra(this.node_map_);
			}
		}

		private void InitNodeMap(WR map)
		{
			this.node_map_ = map;
			this.list_ = new eeK(new NodeComparer(map));
		}

		// NodeComparer defines the order between the elements of the node map's sorted tree
		private sealed class NodeComparer : System.Collections.IComparer
		{
			private readonly WR mapProvider;
			public NodeComparer(WR mapProvider)
			{
				this.mapProvider = mapProvider;
			}

			public int Compare(object first, object second)
			{
				WC firstNode = (WC)first;
				WC secondNode = (WC)second;

				// Values 2 and 5 give -1, and 5 against 2 gives 1. Only equal values reach WD.I:
				// two nodes valued 3 with s 4 and 7 compare as WD.I(4, 7).
				int firstValue = this.mapProvider.L(firstNode);
				int secondValue = this.mapProvider.L(secondNode);
				if (firstValue == secondValue)
				{
 					return WD.I(firstNode.s, secondNode.s);
				}

				if(firstValue < secondValue)
				{
					return -1;
				}

				return 1;
			}
		}
	}
}
