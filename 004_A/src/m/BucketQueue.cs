/*
 * Priority queue of WC nodes kept in buckets indexed by level 0 to maxLevel, with top_level_
 * marking the highest level that may hold nodes. Pop takes from the highest bucket whose k flag is
 * clear and lowers top_level_ past buckets whose flag is set.
 */
namespace m
{
	internal sealed class BucketQueue : eLO
	{
		private int max_level_;
		private int top_level_;
		private Wp[] buckets_;

		public BucketQueue(int maxLevel) 
		{
			this.max_level_ = maxLevel;
			this.top_level_ = -1;
			this.buckets_ = new Wp[maxLevel + 1];
			int i = 0;
			while (i < maxLevel + 1)
			{
				this.buckets_[i] = new Wp();
				i++;
			}
		}

		public WC Pop() 
		{
			while (this.top_level_ >= 0)
			{
				if (!this.buckets_[this.top_level_].k)
				{
					return this.buckets_[this.top_level_].o();
				}
				this.top_level_--;
			}
			return null;
		}

		public void Push(WC node, int level) 
		{
			this.buckets_[level].K(node);
			if (level > this.top_level_)
			{
				this.top_level_ = level;
			}
		}

		/// <summary>
		/// Unlike Push, this leaves top_level_ unchanged, so Pop and IsEmpty reach the node only if
		/// top_level_ is already at or above level.
		/// </summary>
		public void Append(WC node, int level) 
		{
			this.buckets_[level].Add(node);
		}

		public bool IsEmpty() 
		{
			while (this.top_level_ >= 0 && this.buckets_[this.top_level_].k)
			{
				this.top_level_--;
			}
			return this.top_level_ < 0;
		}

		public void Clear() 
		{
			int i = 0;
			while (i <= this.max_level_)
			{
				this.buckets_[i].Clear();
				i++;
			}
			this.top_level_ = -1;
		}
	}
}
