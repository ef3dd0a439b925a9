namespace A
{
    /// <summary>
    /// Assigns the size of the nodes in the graph using their corresponding
    /// sizes in the original graph.
    /// </summary>
    internal class UGS : HGS
    {
        private KGS state;
        /// <summary>
        /// Holds the cell extent of each accepted node. M releases it, so H and U may only be used
        /// between F and M.
        /// </summary>
        private IEE sizeMap;
        private int factor;

        /// <summary>
        /// Create a new instance of this class using the specified size
        /// adjustment factor.
        /// </summary>
        /// <param name="factor">
        /// the size adjustment factor.
        /// </param>
        public UGS (int factor)
        {
            this.factor = factor;
        }

        /// <summary>
        /// Calculates the graph's node size from the sizes of aggregated
        /// original nodes.
        /// </summary>
        /// <param name="S">the state to process.</param> 
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void F(KGS S)
        {
            HDC.T(this, "Big Node Model !");
            this.state = S;
            FZE g = (FZE) (object) S.Q();
            this.sizeMap = S.Q().XS();
            REE cursor = S.Q().IS();
            
            while (cursor.O)
            {
                KSE node = cursor.RE;
                
                if (!S.R(node))
                {
                    cursor.G();
                    continue;
                }
                
                int[] a = S.EE(node);
                TAC size;

                // The larger of two opposite counts sets each dimension, less one, so a count of 3
                // gives an extent of 2. A node whose four counts are all at most 1 gets size zero.
                if (a[0] > 1 || a[1] > 1 || a[2] > 1 || a[3] > 1)
                {
                    int width = a[0] > a[2] ? a[0] : a[2];
                    int height = a[1] > a[3] ? a[1] : a[3];

                    if (height > 0)
                        height--;

                    if (width > 0)
                        width--;

                    size = new TAC(width, height);
                }
                else
                {
                    size = new TAC(0, 0);
                }
                
                sizeMap.H(node, size);
                
                // The size is scaled by factor plus half a factor. With factor 10 and extent 2 the
                // result is 25, and a zero extent still gives 5.
                g.TN(node, size.ceh * factor + factor / 2,
                    size.ceg * factor + factor / 2);
                cursor.G();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual bool V()
        {
            return false;
        }
        
        public virtual bool D(KSE S)
        {
            return this.state.R(S);
        }
        
        public virtual int H(KSE S)
        {
            TAC td = (TAC) sizeMap.Q(S);
            return td.ceh;
        }
        
        public virtual int U(KSE S)
        {
            TAC td = (TAC) sizeMap.Q(S);
            return td.ceg;
        }

        public virtual bool J(KSE S)
        {
            return D(S);
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual double I()
        {
            return 1.0;
        }
        
        /// <summary>
        /// Returns the node distance to be used by the algorithm.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int Z()
        {
            return 1;
        }
        
        public virtual bool Q()
        {
            return false;
        }
        
        public virtual int O (KSE node)
        {
            return 0;
        }
        
        public virtual int G (KSE node)
        {
            return 0;
        }
        
        /// <summary>
        /// This frees the size map, so H and U must not be called afterwards.
        /// </summary>
        public virtual void M()
        {
            state.Q().EC(sizeMap);
        }
    }
}
