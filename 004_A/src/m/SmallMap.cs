/*
 * Priority structure over graph nodes with int keys from 0 to maxValue. Each key has a lazily
 * created eB bucket, members_ lists every contained node, and cells_, indexed by node.s, holds two
 * prebuilt list cells per node plus a Contained flag. Adding or moving a node relinks its cells
 * with r and cS instead of allocating. min_node_ and min_value_ cache the smallest key, so Front
 * is a field read. Decreases update that cache directly, while Remove and IncreaseInt rescan
 * buckets upward from the old minimum.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	public class SmallMap : KJ
	{
		private WR node_map_;
		private bool is_temp_map_;
		private eB[] buckets_;
		private eB members_;
		private Cell[] cells_;
		private WC min_node_;
		private int min_value_;
		private Graph graph_;

		public SmallMap(Graph graph, int maxValue) 
		{
			this.node_map_ = null;
			this.buckets_ = null;
			this.members_ = null;
			this.cells_ = null;
			this.min_node_ = null;
			WR map = graph.VP();
			this.Init(graph, map, maxValue);
			this.is_temp_map_ = true;	
		}

		public SmallMap(Graph graph, WH intMapping) 
		{
			this.node_map_ = null;
			this.buckets_ = null;
			this.members_ = null;
			this.cells_ = null;
			this.min_node_ = null;
			this.node_map_ = graph.VP();
			int maxValue = 0;
			WB nc = graph.VD();
			while (nc.Q) 
			{
				int value = intMapping.L(nc.f);
				// Each value is folded into maxValue through Ji.Sj.J, which sizes the bucket
				// array.
				maxValue = Ji.Sj.J(value, maxValue, 'ü', 139);
				nc.L();
			}
			this.Init(graph, this.node_map_, maxValue);
			nc = this.graph_.VD();
			while (nc.Q) 
			{
				this.SetInt(nc.f, intMapping.L(nc.f));
				nc.L();
			}
			this.is_temp_map_ = true;	
		}
		
		public SmallMap(Graph graph, WR map, int maxValue) 
		{
			this.node_map_ = null;
			this.buckets_ = null;
			this.members_ = null;
			this.cells_ = null;
			this.min_node_ = null;
			this.Init(graph, map, maxValue);
			this.is_temp_map_ = false;	
		} 

		private void Init(Graph graph, WR map, int maxValue)
		{
			this.graph_ = graph;
			this.node_map_ = map;
			this.buckets_ = new eB[maxValue + 1];
			this.min_node_ = null;
			this.members_ = new eB();
			// cells_ is filled in VD order but read by node.s, so each node's s must equal its
			// position in that iteration.
			this.cells_ = new Cell[this.graph_.d];
			int i = 0;
			eB scratch = new eB();
			WB nc = this.graph_.VD();
			while (nc.Q)
			{
				this.cells_[i] = new Cell(nc.f, scratch);
				i++;
				nc.L();
			}
		}

		public virtual void Clear()
		{
			eU cursor = this.members_.L();
			while (cursor.Q)
			{
				WC node = (WC)cursor.F;
				// The bucket is found from the node's current map value, so the map must still
				// hold the value the node was bucketed under.
				this.buckets_[this.node_map_.L(node)].Clear();
				this.cells_[node.s].Contained = false;
				cursor.L();
			}
			this.members_.Clear();
			// min_value_ is left stale; SetInt ignores it while min_node_ is null.
			this.min_node_ = null;
		}

		public virtual bool Empty
		{
			get
			{
				return this.members_.u == 0;
			}
		}

		public virtual bool ContainsNode(WC node) 
		{
			return this.cells_[node.s].Contained;
		}

		public virtual void SetInt(WC node, int value) 
		{
			int index = node.s;
			this.node_map_.L(node, value);
			this.cells_[index].Contained = true;
			eB bucket = this.GetBucket(value);
			bucket.r(this.cells_[index].BucketCell);
			this.members_.r(this.cells_[index].ListCell);
			if (this.min_node_ == null || value < this.min_value_)
			{
				this.min_node_ = node;
				this.min_value_ = value;
			}
		} //insert node in list.

		public virtual void Remove(WC node) 
		{ 		
			int index = node.s;
			this.cells_[index].Contained = false;
			eB bucket = this.buckets_[this.node_map_.L(node)];
			bucket.cS(this.cells_[index].BucketCell);
			this.members_.cS(this.cells_[index].ListCell);
			if (this.members_.u > 0) 
			{
				// Removing never lowers the minimum, so the scan starts at min_value_. If bucket 2
				// just emptied, bucket 3 is null and bucket 4 has nodes, min_value_ becomes 4 and
				// that bucket's S node becomes the new front.
				while (this.min_value_ < this.buckets_.Length && (this.buckets_[this.min_value_] == null || this.buckets_[this.min_value_].u <= 0))
				{
					this.min_value_++;
				}
				this.min_node_ = (WC)this.buckets_[this.min_value_].S;
				if (!this.cells_[this.min_node_.s].Contained)
				{
					object[] message = new object[5];
					message[0] = "Consistency check failed: Tried to make ";
					message[1] = this.min_node_;
					message[2] = " with ";
					message[3] = this.min_value_;
					message[4] = " to new minimal node which is not part of the actual list !";
					throw new Exception(Jy.E(message, 'ľ', 'Ŕ'));
				}
			} 
			else 
			{
				this.min_node_ = null;
			}
		} //remove node from list.

		public virtual WC Front
		{
			get 
			{
				return this.min_node_;
			}
		}

		public virtual void SetIntAndNotify(WC node, int value) 
		{
			// Only the bucket cell moves; members_ and Contained are unchanged, so the node must
			// already be present. The old value is read from the map before it is overwritten.
			eB bucket = this.buckets_[this.node_map_.L(node)];
			eO cell = this.cells_[node.s].BucketCell;
			bucket.cS(cell);
			this.GetBucket(value).r(cell);
			this.node_map_.L(node, value);
			if (value < this.min_value_)
			{
				this.min_node_ = node;
				this.min_value_ = value;
			}
		} 

		public virtual void IncreaseInt(WC node, int value)
		{
			int current = this.node_map_.L(node);
			eB bucket = this.buckets_[current];
			eO cell = this.cells_[node.s].BucketCell;
			bucket.cS(cell);
			this.GetBucket(value).r(cell);
			this.node_map_.L(node, value);
			if (node == this.min_node_)
			{
				// The scan starts at the old bucket, which may still hold other nodes, and stops
				// at bucket value at the latest because the node was just added there. Raising the
				// minimum from 3 to 6, with bucket 3 now empty and bucket 5 filled, makes 5 the
				// new minimum.
				while (bucket == null || bucket.k)
				{
					current++;
					bucket = this.buckets_[current];
				}
				this.min_node_ = (WC)bucket.S;
				this.min_value_ = current;
			}
		}

		public virtual void ChangeInt(WC node, int value)
		{
			int current = this.GetInt(node);
			// Equal values change nothing.
			if (value < current)
			{
				this.SetIntAndNotify(node, value);
			}
			else if (value > current)
			{
				this.IncreaseInt(node, value);
			}
		}

		public virtual WC Pop() 
		{
			WC node = this.min_node_;
			this.Remove(node);
			return node;
		}

		public virtual int GetInt(WC node) 
		{
			return this.node_map_.L(node);
		}

		public virtual void Dispose() 
		{
			if (this.is_temp_map_) 
			{ 
				//we need to release manually
				this.graph_.ra(this.node_map_);
			}
		}

		protected virtual eB GetBucket(int value) 
		{
			if (this.buckets_[value] == null)
			{
				this.buckets_[value] = new eB();
			}
			return this.buckets_[value];
		}

		internal sealed class Cell
		{
			internal eO BucketCell;
			internal eO ListCell;
			internal bool Contained;

			/// <summary>
			/// Builds both cells for node through scratch.Y, then unlinks them with cS and clears
			/// scratch. One scratch list therefore serves every node, and each cell starts outside
			/// any list.
			/// </summary>
			internal Cell(WC node, eB scratch)
			{
				this.BucketCell = null;
				this.ListCell = null;
				this.ListCell = scratch.Y(node);
				this.BucketCell = scratch.Y(node);
				scratch.cS(this.ListCell);
				scratch.cS(this.BucketCell);
				scratch.Clear();
			}
		}
	}
}
