/*
 * Places the children of a node in a stack, spaced by chl, and builds the node's outline around
 * them. PE first moves the node's own shape. For each child it then moves the child past a fixed
 * stack border and beside a running side border, updates that side border and writes the child
 * back with KE. A second pass over the same children attaches each edge connector to one shared
 * port offset. The child shapes are then merged into the node's shape, a closing border is merged
 * into its chn side, and ConfigureConnectors applies constraints chosen by placement code and edge
 * kind, as it also does for leaves.
 */
using System;

namespace A
{
    
    public class KYC : NHC
    {
        /// <summary>
        /// Applied to the node's shape with J and chl after the children are placed; read and set
        /// through TS.
        /// </summary>
        private NHC.EHC shapeAdjustment;
        
        public KYC() : this(NHC.SHC.S)
        {
        }
        
        public KYC(NHC.SHC shape) : this(shape, NHC.EHC.T)
        {
        }
        
        /// <summary>
        /// When true, PE moves the node's shape a further chl and takes the port offset straight
        /// from the stack border instead of subtracting half the shape's ES().
        /// </summary>
        private bool alignAtEnd;
        
        public KYC(NHC.SHC shape, NHC.EHC adjustment) : base(shape)
        {
            this.shapeAdjustment = adjustment;
        }
        
        public virtual NHC.EHC TS
        {
            get
            {
                return this.shapeAdjustment;
            }
            
            set
            {
                this.shapeAdjustment = value;
            }
            
        }
        
        /// <summary>
        /// Every node gets the same placement, KUC.L, whatever its children.
        /// </summary>
        protected override KUC NE(KSE node)
        {
            return KUC.L;
        }
        
        public virtual bool EC
        {
            get
            {
                return this.alignAtEnd;
            }
            
            set
            {
                this.alignAtEnd = value;
            }
            
        }
        
        protected override FYC PE(KSE node, KUC placement)
        {
            FYC shape = this.ZE(node);
            
            // A node without children skips the stacking and only gets its connector constraints.
            if (node.VE == 0)
            {
                this.ConfigureConnectors(node, (sbyte) placement, shape);
                return shape;
            }
            
            // The node's shape moves along the second coordinate by -Q(), and by a further -chl
            // when alignAtEnd is set; e.g. Q() 15 and chl 10 give CE(-25).
            if (this.alignAtEnd)
            {
                shape.CE(- shape.Q() - this.chl);
            }
            else
            {
                shape.CE(- shape.Q());
            }
            
            // Both borders start unbounded along their length at 0; sideBorder grows as children
            // are merged into it.
            QU sideBorder = new QU(System.Double.MinValue, System.Double.MaxValue, 0.0d);
            QU stackBorder = new QU(System.Double.MinValue, System.Double.MaxValue, 0.0d);
            
            FYC firstShape = null;
            FYC lastShape = null;

            YBE cursor = node.JE();
            while (cursor.O)
            {
                ABE edge = cursor.PE;
                KSE child = edge.G;
                FYC childShape = this.QE(child);
                
                if (firstShape == null)
                {
                    firstShape = childShape;
                }
                lastShape = childShape;
                
                // The child moves beside stackBorder in the chn direction with chl spacing, then
                // its side 3 border gets the span from its Z() to its I() at 0.
                childShape.IE(stackBorder, this.chl);
                double start = childShape.Z();
                
                childShape.F(3).K(0.0d, start, childShape.I());
                
                // After the child moves beside sideBorder in the T direction, sideBorder gets the
                // span from start to end and the child's cho side is merged in, so the next child
                // is placed against every child placed before it.
                childShape.AE(sideBorder, this.chl);
                double end = childShape.I();
                sideBorder.F(0.0d, start, end);
                
                childShape.QE(sideBorder);
                // KE here carries this child's moves into its original outline before the next
                // child is placed.
                childShape.KE();
                
                cursor.G();
            }
            
            // The adjustment runs on the node's shape with J and chl, and KE then writes the
            // adjusted shape back.
            this.shapeAdjustment.Z(shape, this.J, this.chl);
            shape.KE();
            
            HFC.MFC portOffset;
            // The port offset lies at stackBorder.U, or half the shape's ES() below that when not
            // aligned at the end; e.g. U 40 and ES 20 give 30.
            if (this.alignAtEnd)
            {
                portOffset = new HFC.MFC(new RY(0.0d, stackBorder.U));
            }
            else
            {
                portOffset = new HFC.MFC(new RY(0.0d, stackBorder.U - shape.ES() / 2.0d));
            }
            
            YBE edges = node.JE();
            while (edges.O)
            {
                ABE edge = edges.PE;
                KSE child = edge.G;
                FYC childShape = this.QE(child);
                
                // Each child edge gets the same portOffset object and the same fixed sequence of
                // connector calls.
                HFC.DFC connector = this.AE(edge, childShape);
                connector.L(portOffset);
                connector.T(1);
                connector.R(0);
                connector.T();
                
                edges.G();
            }
            
            // Merges the shapes from J into the node shape; each merge also writes back both
            // shapes.
            shape.BE(this.J);
            if (firstShape != null)
            {
                // The closing border runs from the lesser of the shape's H() and the first child's
                // I() to the greater of its J() and the last child's I(), at the first child's
                // Z(); it is skipped when the cursor yielded no child.
                QU border = new QU(System.Math.Min(shape.H(), firstShape.I()),
                                   System.Math.Max(shape.J(), lastShape.I()),
                                   firstShape.Z());
                shape.OE(border);
            }
            
            this.ConfigureConnectors(node, (sbyte) placement, shape);
            
            return shape;
        }
        
        /// <summary>
        /// Only nodes with a non-null IE get constraints. The outer switch uses the placement code
        /// 0–3 and the inner one the sbyte value of edgeInfo.J; values not listed add nothing at
        /// that level, and W() runs whenever IE is set.
        /// </summary>
        private void  ConfigureConnectors(KSE node, sbyte placement, FYC shape)
        {
            if (node.IE != null)
            {
                RHE edgeInfo = this.ME(node);
                HFC.JFC connector = this.IE(node, shape);
                
                switch (placement)
                {
                    
                    case 0: 
                        switch ((sbyte) edgeInfo.J)
                        {
                            
                            case 4: 
                                connector.R(0, true);
                                break;
                            
                            case 2: 
                                connector.P(0, true);
                                connector.T(0, true);
                                break;
                            
                            case 8: 
                                connector.T(0, true);
                                break;
                            
                            }
                        // Calls after the inner switch apply to every edge kind for this placement
                        // code.
                        connector.T(1);
                        break;
                    
                    case 1: 
                        switch ((sbyte) edgeInfo.J)
                        {
                            
                            case 2: 
                                connector.P(0, true);
                                connector.T(0, true);
                                break;
                            
                            case 4: 
                                connector.R(0, true);
                                break;
                            
                            case 8: 
                                connector.T(0, true);
                                break;
                            
                            }
                        connector.L(1, true);
                        connector.F(1);
                        break;
                    
                    case 2: 
                        switch ((sbyte) edgeInfo.J)
                        {
                            
                            case 2: 
                                connector.P(0, true);
                                break;
                            
                            case 4: 
                                connector.R(0, true);
                                connector.L(0, true);
                                break;
                            
                            case 1: 
                                connector.L(0, true);
                                break;
                            
                            }
                        connector.T(1, true);
                        connector.P(1);
                        break;
                    
                    case 3: 
                        switch ((sbyte) edgeInfo.J)
                        {
                            
                            case 4: 
                                connector.R(0, true);
                                connector.L(0, true);
                                break;
                            
                            case 1: 
                                connector.L(0, true);
                                break;
                            
                            case 2: 
                                connector.P(0, true);
                                break;
                            
                            }
                        connector.R(1);
                        break;
                    }
                
                shape.W();
            }
        }
    }
}
