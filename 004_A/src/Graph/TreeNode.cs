/*
 * Models a tree node that keeps a parent link, a depth, and a GraphListBase of children stored in
 * the inherited S. Depth is set once at construction from the parent's depth, so SetParent and
 * Detach leave it unchanged and SetDepth must be used to keep it consistent. GetView and AddChild
 * create an empty list when none exists.
 */
namespace Graph
{
    internal class TreeNode : TreeNodeBase
    {
        // Fields
        protected TreeNode Parent;
        protected int Depth;

        // Constructors
        public TreeNode() : this((TreeNode)null)
        {
        }

        public TreeNode(TreeNode parent) : this(parent, (GraphListBase)null)
        {
        }

        public TreeNode(TreeNode parent, GraphListBase children)
        {
            this.Parent = parent;
            this.S = children;
            // Depth is derived only here: a root gets 0, its child 1, and that child's child 2.
            if (this.IsRoot())
            {
                this.Depth = 0;
                return;
            }
            this.Depth = this.Parent.Depth + 1;
        }

        public virtual CursorBase GetView()
        {
            if (this.IsEmpty())
            {
                this.S = new GraphListBase();
            }
            // Creating the list first means H is never called on null.
            return this.S.H();
        }

        public virtual void SetChildren(GraphListBase children)
        {
            this.S = children;
        }
        
        public virtual int GetDepth()
        {
            return this.Depth;
        }
        
        public virtual void SetDepth(int depth)
        {
            this.Depth = depth;
        }
        
        public virtual TreeNodeBase GetParent()
        {
            return this.Parent;
        }

        public virtual void SetParent(TreeNode parent)
        {
            this.Parent = parent;
        }
        
        public virtual bool IsEmpty()
        {
            if (this.S != null)
            {
                // A list whose c is zero counts as empty, the same as a missing one.
                if (this.S.c == 0)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }
        
        public virtual bool IsRoot()
        {
            if (this.Parent == null)
            {
                return true;
            }
            return false;
        }

        // Methods
        public virtual void AddChild(TreeNode child)
        {
            if (this.S == null)
            {
                this.S = new GraphListBase();
            }
            this.S.Add(child);
        }

        public virtual void Detach()
        {
            if (!this.IsRoot())
            {
                // The cast always succeeds because GetParent returns the TreeNode-typed Parent
                // field.
                TreeNode parentNode = (TreeNode)this.GetParent();
                // The Parent field is cleared, so the node reports itself as root; it keeps its
                // depth.
                if (parentNode.S != null)
                {
                    // Only the parent's list changes; this node's own children stay attached below
                    // it.
                    parentNode.S.Remove(this);
                }
                this.Parent = null;
            }
        }
    }
}
