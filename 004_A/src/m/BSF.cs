/*
 * A decomposition-tree node that attaches one graph node (rF) to the parent and children structure
 * of BSd; BSn.x creates these and registers the node mapping.
 */
using M;
namespace M
{
    internal sealed class BSF : BSd
    {
        protected rF node;

        /// <summary>
        /// Gives the same empty state that BSn.AX builds for a null root.
        /// </summary>
        public BSF() : this(null, null, null)
        {
        }

        public BSF(BSF parent, BM children, rF node) : base(parent, children)
        {
            this.node = node;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public rF a()
        {
            return node;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(rF value)
        {
            node = value;
        }

        public override string ToString()
        {
            object[] parts = new object[4];
            parts[0] = "\n\nNode: ";
            parts[1] = node;
            parts[2] = "\nDepth: ";
            parts[3] = j;

            return pI.W(parts, 'ø', 138);
        }
    }
}
