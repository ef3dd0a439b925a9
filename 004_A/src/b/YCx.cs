/*
 * A node model in which every node has zero size and zero offsets and a grid step holds one cell.
 * Inclusion questions go straight to the context passed to a8, which is all this object keeps, so
 * PW() has nothing to release.
 */
using System.Runtime.CompilerServices;

namespace b
{
    internal sealed class YCx : YCs
    {
        private Yin context;
        
        [SpecialName]
        public bool a9()
        {
            return true;
        }
        
        [SpecialName]
        public void a8(Yin context)
        {
            Rf.K(this, "Point Node Model !");
            this.context = context;
        }
        
        public bool jf(RL node)
        {
            return this.context.TO(node);
        }
        
        public int jW(RL node)
        {
            return 0;
        }
        
        public int jj(RL node)
        {
            return 0;
        }
        
        /// <summary>
        /// Unlike YCh, this asks context.TO directly rather than reading a map filled in a8.
        /// </summary>
        public bool jT(RL node)
        {
            return this.context.TO(node);
        }
        
        [SpecialName]
        public double bg()
        {
            return 1.0;
        }
        
        [SpecialName]
        public int bh()
        {
            return 1;
        }
        
        public bool PT()
        {
            return true;
        }
        
        public int jE(RL node)
        {
            return 0;
        }
        
        public int jO(RL node)
        {
            return 0;
        }
        
        public void PW()
        {
        }
    }
}
