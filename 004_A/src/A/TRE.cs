/*
 * Merges the layers of one layer list into another, lining them up according to a stored mode. P
 * turns the mode into a layer offset and a node-order choice. MergeLayers then creates any target
 * layers that are missing and moves each source layer's nodes into the target layer at the shifted
 * index.
 */
namespace A
{
    public class TRE : LRE
    {
        private sbyte mode;
        /// <summary>
        /// The default mode is 18, which means offset 0 with nodes taken in forward order.
        /// </summary>
        public TRE() : this((HRE)18)
        {
        }
        public TRE(HRE S)
            : base()
        {
            mode = (sbyte)S;
        }

        public virtual HRE L
        {
            get
            {
                return (HRE)mode;
            }
            set
            {
                mode = (sbyte)value;
            }
        }

        /// <summary>
        /// The offset is computed from the layer counts V of both lists. For example, with 5 target
        /// and 3 source layers, mode 34 gives 2 and mode 66 gives 1 through integer division. Mode
        /// 1 gives -3, and any other mode gives 5, which places the source layers after all
        /// existing target layers.
        /// </summary>
        public virtual void P(FZE S, GVE P, WVE L, WVE T)
        {
            sbyte a = (sbyte)this.L;
            switch (a)
            {
                case 18:
                    this.MergeLayers(L, T, 0, true);
                    break;
                case 19:
                    this.MergeLayers(L, T, 0, false);
                    break;
                case 1:
                    this.MergeLayers(L, T, -L.V(), true);
                    break;
                case 34:
                    this.MergeLayers(L, T, T.V() - L.V(), true);
                    break;
                case 35:
                    this.MergeLayers(L, T, T.V() - L.V(), false);
                    break;
                case 66:
                    this.MergeLayers(L, T, (T.V() - L.V()) / 2, true);
                    break;
                case 67:
                    this.MergeLayers(L, T, (T.V() - L.V()) / 2, false);
                    break;
                default:
                    this.MergeLayers(L, T, T.V(), true);
                    break;
            }
        }

        private void MergeLayers(WVE source, WVE target, int offset, bool appendOnly)
        {
            int leadingIndex = 0;
            // A negative offset inserts one new target layer at each front position, so offset -3
            // adds layers at indices 0, 1 and 2, and the offset then becomes 0.
            while ((offset < 0))
            {
                target.K(source.R(leadingIndex).M, leadingIndex);
                ++leadingIndex;
                ++offset;
            }
            for (int index = 0; (index < source.V()); index++)
            {
                XVE sourceLayer = source.R(index);
                int targetIndex = index + offset;
                // Appends layers until the target index exists. The M of the current source layer
                // is used for each new layer.
                while ((target.V() <= targetIndex))
                {
                    target.K(sourceLayer.M, target.V());
                }
                XVE targetLayer = target.R(targetIndex);
                // When appendOnly is true, nodes are added by walking from LE forward with T.
                if (appendOnly)
                {
                    QEE cell = sourceLayer.Q.LE;
                    while ((cell != null))
                    {
                        KSE node = (KSE)cell.K;
                        targetLayer.I(node);
                        cell = cell.T();
                    }
                }
                else
                {
                    // Otherwise the walk starts at TE and steps with R. Each node added is the
                    // last cell of the target list, which is then passed to ME and then Q.
                    MBE targetNodes = targetLayer.Q;
                    QEE current = sourceLayer.Q.TE;
                    while ((current != null))
                    {
                        KSE node = (KSE)current.K;
                        targetLayer.I(node);
                        QEE last = targetNodes.TE;
                        targetNodes.ME(last);
                        targetNodes.Q(last);
                        current = current.R();
                    }
                }
            }
        }
    }
}
