/*
 * Tree node that keeps a parent link, a depth and its children in the inherited field m. Depth is
 * computed only in the constructor from the parent's depth, and SetParent does not change it, so
 * re-parenting needs a matching SetDepth call.
 */
namespace DualGraphs {
    internal class TreeNode : NodeBase {
        protected TreeNode Parent;
        protected int Depth;
        public TreeNode() : this(null) {
        }
        public TreeNode(TreeNode parent) : this(parent, null) {
        }
        public TreeNode(TreeNode parent, GraphBase children) {
            Parent = parent;
            m = children;
            if (IsRoot()) {
                Depth = 0;
                return;
            }
            // A child sits one level below its parent, so a parent at depth 2 gives depth 3.
            Depth = Parent.Depth + 1;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual GraphStorage Nodes() {
            if (this.IsEmpty()) {
                // A null or empty collection is swapped for a new GraphBase, so K is never called
                // on null.
                m = new GraphBase();
            }
            return m.K();
        }
        public virtual void SetCollection(GraphBase collection) {
            m = collection;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int GetDepth() {
            return Depth;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void SetDepth(int depth) {
            Depth = depth;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual NodeBase GetParent() {
            return Parent;
        }
        public virtual void SetParent(TreeNode parent) {
            Parent = parent;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsEmpty() {
            // Both no collection and a collection whose field i is zero count as empty.
            return m == null || m.i == 0;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsRoot() {
            if (Parent == null) {
                return true;
            }
            return false;
        }
        public virtual void AddChild(TreeNode child) {
            if (m == null) {
                // The collection is created on the first add, and the child's Parent and Depth are
                // not touched here.
                m = new GraphBase();
            }
            m.Add(child);
        }
        /// <summary>
        /// Parent is cleared and Depth stays as it was after removal.
        /// </summary>
        public virtual void Detach() {
            if (!IsRoot()) {
                TreeNode parent = (TreeNode)GetParent();
                // This node is removed from the parent's collection only if that collection
                // exists, but the parent link is cleared either way.
                if (parent.m != null) {
                    parent.m.Remove((object)this);
                }
                Parent = null;
            }
        }
    }
}
