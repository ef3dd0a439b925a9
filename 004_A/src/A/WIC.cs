using System;
using zaldaNia.jalsaTro.Algorithms;
using A;
namespace A
{
    /// <summary>
    /// This layout stage provides grouping support to the layout algorithm.
    /// <para>
    /// Before the core layouter runs, group nodes are hidden and the grouping
    /// data providers are removed from the graph. Afterwards the data providers
    /// are restored, the hidden group nodes are shown again and laid out by the
    /// group node layouter.
    /// </para>
    /// </summary>
    public class WIC : JG
    {
        private KDC hider;
        private OBE groupProvider;
        private OBE nodeIdProvider;
        private OBE parentIdProvider;
        
        public WIC()
        {
            groupNodeLayouter = new KZC();
            ((KZC) groupNodeLayouter).MTE = true;
        }
        
        public WIC(YCE S) : this()
        {
            AV = S;
        }
        
        private KZC groupNodeLayouter;
        
        /// <summary> Specifies whether every group node is hidden during layout
        /// or only group nodes that have children. The value is passed on to the
        /// group node layouter.
        /// </summary>
        public virtual bool PTE
        {
            get
            {
                return ((KZC) groupNodeLayouter).MTE;
            }
            
            set
            {
                groupNodeLayouter.MTE = value;
            }
            
        }
        
        public virtual void  EF(FZE graph)
        {
            this.TTE(graph);
            KTE(graph);
        }
        
        public virtual void  LTE(FZE graph)
        {
            FTE(graph);
            this.RTE();
        }
        
        /// <summary>
        /// Hides group nodes before layout. If hideAll is false, only groups whose id is used as
        /// some node's parent id are hidden.
        /// </summary>
        internal virtual void  TTE(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            // only graphs with group nodes
            OBE fg = graph.RE(GIC.L);
            if (fg != null)
            {
                bool hideAll = PTE;
                IAC set = new IAC();
                if (!hideAll)
                {
                    // A parent id provider is needed here whenever a group provider exists, since
                    // it is read without a null check.
                    OBE parentIdMap = graph.RE(GIC.P);
                    REE nc = graph.IS();
                    while (nc.O)
                    {
                        set.M(parentIdMap.Q(nc.RE));
                        nc.G();
                    }
                }

                // The hider must be created before any node is hidden, and RTE shows the nodes
                // again through it.
                hider = new KDC(graph);
                OBE idMap = graph.RE(GIC.S);
                REE cursor = graph.IS();
                while (cursor.O)
                {
                    KSE node = cursor.RE;
                    if (fg.M(node) && (hideAll || set.Contains(idMap.Q(node))))
                    {
                        hider.J(node);
                    }
                    cursor.G();
                }
            }
        }
        
        /// <summary>
        /// Shows the hidden groups and lets the group node layouter place them. FTE must run first,
        /// so the grouping providers are back in place.
        /// </summary>
        internal virtual void  RTE()
        {
            if (hider != null)
            {
                hider.Q();
                groupNodeLayouter.PF((FZE) hider.H);
                hider = null;
            }
        }
        
        /// <summary> Specifies the group bounds calculation used by the group node layouter.
        /// </summary>
        virtual public XIC NM
        {
            get
            {
                return groupNodeLayouter.NM;
            }
            
            set
            {
                groupNodeLayouter.NM = value;
            }
            
        }
        
        /// <summary>
        /// Saves the grouping providers and removes them, so the core layouter sees a graph without
        /// groups. FTE puts them back.
        /// </summary>
        internal virtual void  KTE(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            groupProvider = graph.RE(GIC.L);
            nodeIdProvider = graph.RE(GIC.S);
            parentIdProvider = graph.RE(GIC.P);
            if (groupProvider != null)
            {
                graph.TC(GIC.L);
            }
            if (nodeIdProvider != null)
            {
                graph.TC(GIC.S);
            }
            if (parentIdProvider != null)
            {
                graph.TC(GIC.P);
            }
        }
        
        internal virtual void  FTE(zaldaNia.jalsaTro.Algorithms.Graph graph)
        {
            if (groupProvider != null)
            {
                graph.LC(GIC.L, groupProvider);
            }
            if (nodeIdProvider != null)
            {
                graph.LC(GIC.S, nodeIdProvider);
            }
            if (parentIdProvider != null)
            {
                graph.LC(GIC.P, parentIdProvider);
            }
            groupProvider = null;
            nodeIdProvider = null;
            parentIdProvider = null;
        }
        
        /// <summary>
        /// Same order as PF: hide, remove providers, run, restore providers, then unhide.
        /// </summary>
        public override bool RF(FZE grh)
        {
            bool fixed_Renamed = true;
            if (AV != null)
            {
                this.TTE(grh);
                KTE(grh);
                fixed_Renamed = AV.RF(grh);
                FTE(grh);
                this.RTE();
            }
            return fixed_Renamed;
        }
        
        public override void  PF(FZE grh)
        {
            if (AV == null)
            {
                return ;
            }
            
            this.TTE(grh);
            KTE(grh);
            
            AV.PF(grh);
            
            FTE(grh);
            this.RTE();
        }
    }
	
    /// <summary> Default group bounds calculation.
    /// The bounds of a group are the bounding box of the graph enlarged by the
    /// group's insets. Insets are read per group from a data provider; groups
    /// without own insets get the default insets (15 on every side unless set otherwise).
    /// </summary>
    public class BZC : XIC
    {
        /// <summary> Uses the default group insets key.
        /// </summary>
        public BZC() : this(GIC.T)
        {
        }
        
        public BZC(MY insets) : this(GIC.T, insets)
        {
        }
        private object insetsKey;

        private double top, bottom, left, right;

        /// <summary>
        /// Only thirdFlag starts as true; the other two start as false.
        /// </summary>
        private bool firstFlag, secondFlag, thirdFlag = true;

        /// <summary> Determines the data provider to use for this instance.
        /// </summary>
        /// <param name="nodeInsetsDpKey">
        /// the key of the data provider for the insets of a group node.
        /// The default insets are 15 on every side.
        /// </param>
        public BZC(object nodeInsetsDpKey)
        {
            insetsKey = nodeInsetsDpKey;
            top = bottom = left = right = 15;
        }
        
        /// <summary> Determines the data provider and the default insets to use.
        /// </summary>
        public BZC(object nodeInsetsDpKey, MY insets)
        {
            insetsKey = nodeInsetsDpKey;
            this.top = insets.S;
            bottom = insets.L;
            left = insets.P;
            right = insets.T;
        }
        
        public virtual bool Z
        {
            get
            {
                return firstFlag;
            }
            
            set
            {
                firstFlag = value;
            }
            
        }
        public virtual bool Q
        {
            get
            {
                return secondFlag;
            }
            
            set
            {
                secondFlag = value;
            }
            
        }
        public virtual bool M
        {
            get
            {
                return thirdFlag;
            }
            
            set
            {
                thirdFlag = value;
            }
            
        }
        /// <summary>
        /// The bounding box is taken over the whole graph, with the three flags passed on, and then
        /// enlarged by the insets.
        /// </summary>
        public virtual JY I(FZE graph, KSE group, VSE nodes)
        {
            JY bounds = EJE.PE(graph, graph.IS(), graph.ZS(), Z, Q, M);
            return this.D(graph, group, nodes, bounds);
        }
        
        /// <summary>
        /// Insets a group has in the provider replace the default ones. Example: bounds
        /// (0,0,100,50) with insets 15 give (-15,-15,130,80).
        /// </summary>
        protected internal virtual JY D(FZE graph, KSE group, VSE S_ss, JY bounds)
        {
            double insetsTop = this.top;
            double insetsBottom = this.bottom;
            double insetsRight = right;
            double insetsLeft = this.left;
            
            OBE k = this.insetsKey != null?graph.RE(this.insetsKey):null;
            if (k != null)
            {
                MY ins = MAC.S(k.Q(group));
                if (ins != null)
                {
                    insetsTop = ins.S;
                    insetsBottom = ins.L;
                    insetsLeft = ins.P;
                    insetsRight = ins.T;
                }
            }
            
            JY.DY groupRect = new JY.DY();
            groupRect.V(bounds.O - insetsLeft, bounds.G - insetsTop, bounds.W + insetsLeft + insetsRight, bounds.BE + insetsTop + insetsBottom);
            
            return groupRect;
        }
        
        /// <summary>
        /// Union of the node boxes. res is reused for each node and res2 collects the union; no
        /// nodes give a zero box.
        /// </summary>
        protected virtual JY J(FZE graph, VSE nodes)
        {
            if (!nodes.G)
            {
                REE it = nodes.OS();
                KSE node = nodes.GS();
                JY.DY res = new JY.DY(graph.XC(node), graph.BN(node), graph.SN(node), graph.CN(node));
                JY.DY res2 = new JY.DY(res.S, res.P, res.L, res.T);
                it.G();
                while (it.O)
                {
                    KSE next = it.RE;
                    res.S = graph.XC(next);
                    res.P = graph.BN(next);
                    res.L = graph.SN(next);
                    res.T = graph.CN(next);
                    res2.U((JY) res);
                    it.G();
                }
                return res2;
            }
            return new JY.DY(0, 0, 0, 0);
        }
        
        public virtual MY H
        {
            get
            {
                // MY takes top, left, bottom, right in that order, while S, L, P, T hold top,
                // bottom, left, right.
                return new MY(top, left, bottom, right);
            }
            
            set
            {
                top = value.S;
                left = value.P;
                bottom = value.L;
                right = value.T;
            }
            
        }
        
        public virtual System.Object U
        {
            get
            {
                return insetsKey;
            }
            
            set
            {
                insetsKey = value;
            }
            
        }
    }
}
