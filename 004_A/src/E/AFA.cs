/*
 * Wraps a graph node as a tree entry: the constructors pass parent and info to AFo and keep the
 * node in b, which the a accessors read and replace.
 */
namespace E {

    internal sealed class AFA : AFo {

        protected YG b;

        public AFA() : this((AFA)null, (AI)null, (YG)null) { }

        public AFA(AFA parent, AI info, YG node) : base((AFo)parent, info) { b = node; }

        [System.Runtime.CompilerServices.SpecialName]
        public YG a() { return b; }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(YG node) { b = node; }

        public override string ToString() {
            object[] parts = new object[4];
            parts[0] = "\n\nNode: ";
            parts[1] = b;
            parts[2] = "\nDepth: ";
            parts[3] = F;
            // Hands the labeled node and depth parts to AnA.g to form the text.
            return AnA.g(parts, 996, 914);
        }
    }
}
