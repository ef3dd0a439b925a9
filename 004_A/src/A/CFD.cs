/*
 * A tree node with a parent link, a child collection and a depth; a node without a parent is a
 * root at depth zero, otherwise its depth is its parent's plus one.
 */
namespace A
{
	internal class CFD : ZJD
	{
		protected CFD parent;
		protected NK children;
		protected int depth;
		public CFD() : this((CFD) null)
		{
		}
		public CFD(CFD parent) : this(parent, (NK) null)
		{
		}
		/// <summary>
		/// Depth is copied from the parent once here, so later changes to the parent's depth do not
		/// reach this node.
		/// </summary>
		public CFD(CFD parent, NK children)
		{
			this.parent = parent;
			this.children = children;
			if (this.O())
			{
				depth = 0;
			}
			else
			{
				depth = this.parent.depth + 1;
			}
		}
		public CFD(CFD parent, NK children, int depth)
		{
			this.parent = parent;
			this.children = children;
			this.depth = depth;
		}
		/// <summary>
		/// An absent or empty child collection is replaced by a new one before XA is read from it.
		/// </summary>
		public virtual ZM V()
		{
			if (this.G())
			{
				children = new NK();
			}
			return children.XA();
		}
		public virtual void P(NK children)
		{
			this.children = children;
		}
		public virtual int Q()
		{
			return depth;
		}
		public virtual void P(int value)
		{
			depth = value;
		}
		public virtual ZJD Z()
		{
			return parent;
		}
		public virtual void D(CFD parent)
		{
			this.parent = parent;
		}
		public virtual bool G()
		{
			if (!(children == null) && !true.Equals(children.Count == 0))
			{
				return false;
			}
			return true;
		}
		public virtual bool O()
		{
			if (!(parent == null))
			{
				return false;
			}
			return true;
		}
		public virtual void P(CFD child)
		{
			if (children == null)
			{
				children = new NK();
			}
			children.L(child);
		}
		/// <summary>
		/// Only removes this node from the parent's children; the parent field itself stays set.
		/// </summary>
		public virtual void D()
		{
			if (!this.O())
			{
				CFD parentNode = (CFD) this.Z();
				parentNode.children.Remove(this);
			}
		}
	}
}
