using System.Runtime.CompilerServices;
using Y.Lang;

namespace Collections
{
	internal class TreeNode : NodeBase
	{
		protected TreeNode parent;

		protected int depth;

		public TreeNode() : this((TreeNode)null)
		{
		}

		public TreeNode(TreeNode b) : this(b, null)
		{
		}

		/// <summary>
		/// Depth is fixed here from the parent: a root gets 0, and a child of a depth-2 node gets
		/// 3; SetParent and Detach leave it as set.
		/// </summary>
		public TreeNode(TreeNode b, ListBase d)
		{
			this.parent = b;
			this.cgg = d;
			if (this.IsRoot())
			{
				this.depth = 0;
				return;
			}
			this.depth = this.parent.depth + 1;
		}

		[SpecialName]
		public virtual ICursorBase ResolveValue()
		{
			// A null or empty child list is swapped for a new empty one before h() is called, so
			// the cursor is never taken from null.
			if (this.HasNoChildren())
			{
				this.cgg = new ListBase();
			}
			return this.cgg.h();
		}

		public virtual void SetChildren(ListBase b)
		{
			this.cgg = b;
		}

		[SpecialName]
		public virtual int GetDepth()
		{
			return this.depth;
		}

		[SpecialName]
		public virtual void SetDepth(int b)
		{
			this.depth = b;
		}

		[SpecialName]
		public virtual NodeBase GetParent()
		{
			return this.parent;
		}

		public virtual void SetParent(TreeNode b)
		{
			this.parent = b;
		}

		[SpecialName]
		public virtual bool HasNoChildren()
		{
			// Both a missing list and one whose W is zero count as no children.
			return this.cgg == null || this.cgg.W == 0;
		}

		[SpecialName]
		public virtual bool IsRoot()
		{
			return this.parent == null;
		}

		public virtual void AddChild(TreeNode b)
		{
			// The child list is created only when the first child is added.
			bool flag = this.cgg == null;
			if (flag)
			{
				this.cgg = new ListBase();
			}
			this.cgg.Add(b);
		}

		public virtual void Detach()
		{
			// A root has nothing to unlink from; otherwise this node leaves the parent's list
			// before the parent link is cleared.
			bool flag = !this.IsRoot();
			if (flag)
			{
				TreeNode node = (TreeNode)this.GetParent();
				if (node.cgg != null)
				{
					node.cgg.Remove(this);
				}
				this.parent = null;
			}
		}
	}
}
