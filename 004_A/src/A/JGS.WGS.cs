/*
 * Computes angle-based edge segments around each node, hands them with per-edge marks to a THS
 * run, and then fixes an overall orientation for the state. CE must be called first, because it
 * supplies the KGS state and the graph that NE works on. NE first fills temporary maps: edge
 * angles and per-node segments, marks on edges around accepted nodes, and a uniform per-edge
 * value. THS then consumes them, ChooseDirection picks the best of four SGS directions, and the
 * maps are handed back to the graph. The filter T decides which edges are ignored throughout, and
 * by default it ignores none.
 */
namespace A
{
    using System;

    internal class WGS : NHS
    {
        private static bool defaultFlag;
        protected zaldaNia.jalsaTro.Algorithms.Graph bfn;
        protected KGS bfo;
        protected OBE T;
        
        private int crossingCount;
        
        private int defaultGap = 10;
        
        private int primaryOffset = 5;
        
        private int secondaryOffset = 2;
        
        public WGS()
        {
            // The default filter rejects nothing, so every edge takes part until P(XBE) installs
            // another filter.
            T = new WGS.AcceptNoneFilter();
        }

        private sealed class AcceptNoneFilter : PO
        {
            public AcceptNoneFilter()
            {
            }

            public override bool M(object S)
            {
                return false;
            }
        }

        static WGS()
        {
            defaultFlag = false;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void CE(KGS S)
        {
            this.bfo = S;
            this.bfn = S.Q();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int PE()
        {
            return crossingCount;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void P(XBE S)
        {
            T = S;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int P()
        {
            return defaultGap;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void P(int S)
        {
            defaultGap = S;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int S()
        {
            return primaryOffset;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(int S)
        {
            primaryOffset = S;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int L()
        {
            return secondaryOffset;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void L(int S)
        {
            secondaryOffset = S;
        }
        
        public virtual void NE()
        {
            FZE g = (FZE) (object)bfn;
            IEE nodeMap = bfn.XS();
            XBE aktivEdgeMap = bfn.BC();
            AssignSegments(g, aktivEdgeMap, T, nodeMap);
            XBE dirMap = bfn.BC();
            MarkEdges(dirMap);
            // With the default offsets 5 and 2 this is 2 * (5 + 2) = 14, and that value is written
            // to every edge in lrMap.
            int alpha = 2 * (primaryOffset + secondaryOffset);
            XBE lrMap = g.BC();
            {
                YBE it = g.ZS();
          
                while (it.O)
                {
                    lrMap.G(it.PE, alpha);
                    it.G();
                }
            }

            {
                // THS receives the state and all maps before its NE runs. Its crossing count is
                // read only after that run and is kept for PE.
                THS cat = new THS();
                cat.CE(bfo);
                cat.S(nodeMap);
                cat.P(dirMap);
                cat.S((OBE) lrMap);
                cat.S(defaultFlag);
                XBE peakMap = bfn.BC();
                cat.S(peakMap);
                cat.NE();
          
                // Runs before peakMap and aktivEdgeMap are passed to SC, because it reads peakMap
                // as the target and aktivEdgeMap as the stored edge angles.
                ChooseDirection(peakMap, aktivEdgeMap);
          
                bfo.T();
                bfn.SC(peakMap);
                bfn.SC(aktivEdgeMap);
                bfn.EC(nodeMap);
                bfn.SC(dirMap);
          
                crossingCount = cat.PE();
          
                g.SC(lrMap);
            }
        }
        
        /// <summary>
        /// Marks the edges of the nodes accepted by the state whose
        /// other end is not marked.
        /// </summary>
        private void MarkEdges(XBE marks)
        {
            REE nodeIt = bfn.IS();

            while (nodeIt.O)
            {
                KSE targetNode = nodeIt.RE;
                    
                // Only nodes for which the state's F holds have their edges considered.
                if (!bfo.F(targetNode))
                {
                    nodeIt.G();
                    continue;
                }

                YBE edgeIt = targetNode.JE();
                    
                while (edgeIt.O)
                {
                    ABE edge = edgeIt.PE;
                        
                    // An edge is skipped when its G end is already accepted by Z or F of the
                    // state. For every other edge the mark is set on the edge that bfo.D returns,
                    // not on the edge itself.
                    if (this.IsMarkedNode(edge.G))
                    {
                        edgeIt.G();
                        continue;
                    }
                    
                    marks.U(bfo.D(edge), true);
                    edgeIt.G();
                }

                nodeIt.G();
            }
        }
        
        /// <summary>
        /// Assigns the direction combination that deviates least from the
        /// given edge angles.
        /// </summary>
        private void ChooseDirection(XBE target, XBE angles)
        {
            SGS bestDir = null;
            double minAngle = double.MaxValue;
            // The first edge of the graph is the reference passed to every bfo.S call.
            ABE startN = bfn.ZS().PE;
            
            // Each of the four directions is applied to the state and scored by how far the edges'
            // expected angles deviate, in total, from their stored angles.
            for (int yDimension = 0; yDimension < 4; yDimension++)
            {
                SGS direction = 
                    SGS.S(yDimension);
                    
                bfo.S(target, startN, direction);
                double angleMap = 0;
                    
                YBE angleIt = bfn.ZS();

                while (angleIt.O)
                {
                    ABE edge = angleIt.PE;
                        
                    // An edge counts only when the filter matches neither it nor its counterpart
                    // from bfo.D.
                    if (T.M(edge) || T.M(bfo.D(edge)))
                    {
                        angleIt.G();
                        continue;
                    }
                    
                    int a 
                        = bfo.SE(edge).P(2).K();
                    // The multiple a becomes an angle in quarter turns; for example, a = 3 gives
                    // 3π/2.
                    double fIt 
                        = a * System.Math.PI / 2.0;
                    double gIt = angles.D(edge);
                        
                    if (double.IsNaN(gIt))
                    {
                        angleIt.G();
                        continue;
                    }

                    double ib = YBS.S(fIt, -gIt);
                        
                    // Folding values above π keeps each contribution at most π, so 3π/2 counts as
                    // π/2.
                    if (ib > System.Math.PI)
                        ib = 2.0 * System.Math.PI - ib;
                        
                    angleMap += ib;
                    angleIt.G();
                }
                    
                // Direction 0 replaces the initial double.MaxValue for any finite sum. A later
                // direction wins only with a strictly smaller sum, so ties keep the lower index.
                if (angleMap >= minAngle)
                    continue;

                minAngle = angleMap;
                bestDir = direction;
            }
                
            // Re-applies the winning direction, since the loop leaves the state set to the last
            // direction tried.
            bfo.S(target, startN, bestDir);
            bfo.D();
        }	
        
        private bool IsMarkedNode(KSE node)
        {
            return bfo.Z(node) || bfo.F(node);
        }	
        
        /// <summary>
        /// Stores the angle of each edge and groups the edges around each
        /// node into segments.
        /// </summary>
        private void AssignSegments(FZE graph, XBE angles, OBE filter, IEE segments)
        {
            double[] edgeAngles 
                = new double[graph.SS];

            // Edge angles are measured against the vector (0, 1), using each edge's ON and YN
            // values.
            IY origin 
                = new IY(0.0, 1.0);
            YBE it = graph.ZS();
            
            while (it.O)
            {
                ABE e = it.PE;
                
                if (!filter.M(e))
                {
                    IY vector = new IY(graph.ON(e), graph.YN(e));
                    double angle = IY.J(origin, vector);
                    // The segment loop below reads this array copy, which is indexed by edge U.
                    // Filtered edges keep 0 here and get no entry in angles.
                    edgeAngles[e.U] = angle;
                    angles.O(e, angle);
                }

                it.G();
            }

            REE nodeIt = graph.IS();

            while (nodeIt.O)
            {
                KSE node = nodeIt.RE;
                MBE nodeSegments = new MBE();
                int count = 0;

                {
                    YBE cursor = node.JE();

                    while (cursor.O)
                    {
                        if (!filter.M(cursor.PE))
                            count++;

                        cursor.G();
                    }
                }

                // Nodes with fewer than two unfiltered edges keep an empty segment list. The count
                // also ensures that the skip loop below stops at an unfiltered edge.
                if (count >= 2)
                {
                    YBE edgeCursor = node.JE();

                    while (filter.M(edgeCursor.PE))
                        edgeCursor.G();

                    XGS segment = new XGS();
                    segment.S(edgeCursor.PE);
                    ABE[] pair = new ABE[2];
                    pair[0] = edgeCursor.PE;
                    edgeCursor.G();

                    // Each pass takes the next edge around the node. A filtered edge is added to
                    // the open segment without closing it, so a segment runs from one unfiltered
                    // edge to the next with any filtered edges in between.
                    for (int i = 0; i < node.VE; i++, edgeCursor.LE())
                    {
                        pair[1] = edgeCursor.PE;
                        segment.S(pair[1]);

                        if (filter.M(pair[1]))
                            continue;

                        double delta = YBS.S(edgeAngles[pair[1].U], -edgeAngles[pair[0].U]);
                        int kind;

                        // Rounds the angle step to quarter turns and subtracts one: a delta of π/2
                        // gives floor(1.5) - 1 = 0, π gives 1 and 3π/2 gives 2.
                        if (delta != 0.0)
                        {
                            kind = MAC.S(Math.Floor(2.0 * delta / Math.PI + 0.5)) - 1;
                        }
                        else
                        {
                            // Equal angles are told apart by IY.Z on the DN points of the two
                            // edges, giving -1 or 3.
                            IY first = new IY(graph.DN(pair[0]));
                            IY second = new IY(graph.DN(pair[1]));
                            kind = IY.Z(first, second) ? -1 : 3;
                        }

                        segment.S(kind);

                        // Gap per segment: nodes not accepted by F get defaultGap. With the
                        // default offsets, accepted nodes give kind 0 a gap of 2 * (5 - 2) = 6 and
                        // kind 2 a gap of max(0, 2 * (2 - 5)) = 0; any other kind gets defaultGap.
                        if (!bfo.F(node))
                            segment.S(new int?(defaultGap));
                        else if (kind == 0)
                            segment.S(new int?(Math.Max(0, 2 * (primaryOffset - secondaryOffset))));
                        else if (kind == 2)
                            segment.S(new int?(Math.Max(0, 2 * (secondaryOffset - primaryOffset))));
                        else
                            segment.S(new int?(defaultGap));

                        nodeSegments.M((object) segment);
                        // The closing edge also opens the next segment, so neighbouring segments
                        // share one edge.
                        segment = new XGS();
                        segment.S(pair[1]);
                        pair[0] = pair[1];
                    }
                }

                segments.H(node, nodeSegments);
                nodeIt.G();
            }
        }
    }
}
