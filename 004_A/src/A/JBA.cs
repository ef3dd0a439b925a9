/*
 * Finds pairs of segments, one from each decomposition, that share a path but have no relation
 * yet, and separates them where exactly one separation is possible. The constructor links each
 * segment to the segments of the other decomposition holding its first and last node; R(VEA) must
 * then supply the specification before U, which gives every segment a node in a dependency graph,
 * runs U on both decompositions and fills the graph in InitDependencyGraph. The static R sums edge
 * lengths from segment positions.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary>
	/// Computes the dependencies between the segments of the horizontal and
	/// the vertical decomposition of a layout.
	/// </summary>
    internal class JBA
	{
		//contains informations about the graphs to layout
		protected VEA spec;
        /// <summary>
        /// rightDimension is the first constructor argument and leftDimension the second; matrix
        /// rows index rightDimension segments.
        /// </summary>
        protected VBA rightDimension;
        protected VBA leftDimension;

        protected Graph dependencyGraph;
        /// <summary>
        /// Maps each dependency graph node back to its segment; InitDimension fills it and the
        /// one-argument R reads it.
        /// </summary>
        protected KRR nodeToCuttingDimension;
        
        public JBA(VBA R, VBA L)
        {
            rightDimension = R;
            leftDimension = L;            
            EliminateCycles();
        }
        
        /// <summary>
        ///  the Layoutspecifications (Graph, Direction, cycleConstraints...) are assigned here
        /// </summary>
        /// <param name="R">Layoutspecifications </param>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void R(VEA R)
        {
            spec = R;
        }
        
        /// <summary>
        /// Produces all the Dependencies in this SegmentationLayout 
        /// </summary>
        /// <returns>pairs of dependent segments</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual FXR S()
        {
            FXR result = new FXR();
            for (PXR edges = dependencyGraph.GA(); edges.Q; edges.P())
            {
                OXR edge = edges.UR;
                // One two-element array per dependency edge: source segment, then target segment.
                result.K(new[] {R(edge.Q), R(edge.P)});
            }
            return result;
        }

        
        /// <summary>
        /// here the dependency graph of the segments is built
        /// </summary>
        public virtual void U()
        {
            dependencyGraph = new Graph();
            nodeToCuttingDimension = (KRR) dependencyGraph.XL();
            InitDimension(rightDimension);
            InitDimension(leftDimension);
            ZDL.U(this, 3, "-->> All Pair longest path");
            rightDimension.U();
            leftDimension.U();
            ZDL.U(this, 3, "-->> Init Dependency Graph");            
            InitDependencyGraph();
            ZDL.U(this, 5, this.W());
        }

        protected virtual HBA R(VAR R)
        {
            return (HBA) nodeToCuttingDimension.O(R);
        }

        /// <summary>
        /// True when any of four relations, each comparing one segment with the other's start or
        /// end segment, already holds in the decompositions; such a pair needs no new separation.
        /// </summary>
        protected virtual bool R(HBA R, HBA L)
        {
            return (rightDimension.R(R, L.J()) ||
                    rightDimension.R(L.U(), R) ||
                    leftDimension.R(L, R.J()) ||
                    leftDimension.R(R.U(), L));
        }

        /// <summary>
        /// Adds one NBA candidate for each of those four relations that does not yet hold, so the
        /// result has zero to four entries, matching the KRA capacity of 4.
        /// </summary>
        public virtual DXR S(HBA R, HBA L)
        {
            var constraints = new KRA(4);            

            if (!rightDimension.R(L.J(), R))
            {
                constraints.K(new NBA(R, L.J(), rightDimension));
            }
            if (!rightDimension.R(R, L.U()))
            {
                constraints.K(new NBA(L.U(), R, rightDimension));
            }
            if (!leftDimension.R(R.J(), L))
            {
                constraints.K(new NBA(L, R.J(), leftDimension));
            }
            if (!leftDimension.R(L, R.U()))
            {
                constraints.K(new NBA(R.U(), L, leftDimension));
            }

            return constraints;
        }

        /// <summary>
        /// Applies the separation only when exactly one candidate exists and then returns true;
        /// with none it writes an error, with two or more it leaves the pair for later and returns
        /// false.
        /// </summary>
        protected virtual bool L(HBA R, HBA L)
        {
            DXR possibilities = S(R, L);
            int size = possibilities.Count;
            switch (size)
            {
                case 1:
                    NBA separation = (NBA)possibilities.UA(0);
                    separation.R();
                    return true;
                case 0:
                    System.Console.Error.WriteLine("ERROR: No Possibilities to separate Segments: "
                            + R + " " + L);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Calculates the dependencies for the segments of the subgraphs.
        /// </summary>
        private void InitDependencyGraph()
        {
            DBA matrix = new DBA(rightDimension.M(), leftDimension.M());
            ZDL.U(this, 3, "Init Dependency Matrix");
            FXR rightSegments = new FXR();
            FXR leftSegments = new FXR();
            bool[] leftMarks = new bool[leftDimension.M()];
            bool[] rightMarks = new bool[rightDimension.M()];
            // spec is read here, so R(VEA) must have been called before U.
            GAL paths = spec.F();
            while (paths.Q) //For Every Path
            {
                CAL path = paths.JR();
                rightSegments.Clear();
                leftSegments.Clear();
                for (int i = 0; i < leftMarks.Length; i++)
                    leftMarks[i] = false;
                for (int i = 0; i < rightMarks.Length; i++)
                    rightMarks[i] = false;
                //collecting the segments of the path in both dimensions
                for (PXR edges = path.R(); edges.Q; edges.P())
                {
                    VAR node = edges.UR.Q;
                    HBA segment = leftDimension.R(node);
                    if (!leftMarks[segment.S()])
                    {
                        leftSegments.K(segment);
                        leftMarks[segment.S()] = true;
                    }
                    segment = rightDimension.R(node);
                    if (!rightMarks[segment.S()])
                    {
                        rightSegments.K(segment);
                        rightMarks[segment.S()] = true;
                    }
                }
                // Every right segment of the path is marked against every left segment of it, so
                // two right and three left segments mark six cells.
                QE rightIter = rightSegments.YR();
                while (rightIter.J)
                {
                    HBA right = (HBA) rightIter.T();
                    QE leftIter = leftSegments.YR();
                    while (leftIter.J)
                    {
                        HBA left = (HBA) leftIter.T();
                        matrix.R(right.S(), left.S(), 1);
                    }
                }
                paths.P();
            }
            //segments meeting in a node are not marked
            for (IRR nodes = spec.O().CA(); nodes.Q; nodes.P())
            {
                VAR node = nodes.IR;
                matrix.R(rightDimension.R(node).S(), leftDimension.R(node).S(), 0);
            }
            // Removes dependency edges left from an earlier call before the graph is filled again.
            PXR oldEdges = dependencyGraph.GA();
            for (oldEdges.RR(); oldEdges.Q; oldEdges.H())
            {
                dependencyGraph.DR(oldEdges.UR);
            }
            //create an edge in the dependency graph for every marked pair
            QE rightNodes = rightDimension.K();
            while (rightNodes.J)
            {
                HBA right = (HBA) rightNodes.T();
                QE leftNodes = leftDimension.K();
                while (leftNodes.J)
                {
                    HBA left = (HBA) leftNodes.T();
                    // Each marked cell becomes an edge from the right segment's dependency node to
                    // the left segment's.
                    if (matrix.R(right.S(), left.S()) == 1)
                        dependencyGraph.GR(right.K(), left.K());
                }
            }
            for (PXR edges = dependencyGraph.GA(); edges.Q; edges.P())
            {
                OXR edge = edges.UR;
                // Pairs for which R already finds a relation lose their edge.
                if (R(R(edge.Q), R(edge.P)))
                    dependencyGraph.DR(edge);
            }
            ZDL.U(this, 3, "Check for simple Extensions");
            // Applying a separation changes the relations S checks, so a later pass may find a
            // pair left with one candidate; passes repeat until one applies nothing.
            bool changed = true;
            while (changed)
            {
                changed = false;
                for (PXR edges = dependencyGraph.GA(); edges.Q; edges.P())
                {
                    OXR edge = edges.UR;
                    if (L(R(edge.Q), R(edge.P)))
                    {
                        changed = true;
                        dependencyGraph.DR(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one dependency graph node per segment, stores it on the segment through
        /// HBA.R(VAR) and maps it back for the one-argument R.
        /// </summary>
        private void InitDimension(VBA R)
        {
            QE nodes = R.K();
            while (nodes.J)
            {
                HBA node = (HBA) nodes.T();
                VAR n = dependencyGraph.KR();
                node.R(n);
                nodeToCuttingDimension.D(n, node);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual string W()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(); ;
            sb.Append("Dependencies: " );
            ZY T1 = S().QR();
            while (T1.Q)
            {
                HBA[] dependency = (HBA[])T1.AR;
                sb.Append(dependency[0] + " -> " + dependency[1] + "\n");
                T1.P();
            }
            return sb.ToString();
        }

        /// <summary> Assigns to every segment of both decompositions the segments
        /// of the other decomposition that contain its first and its last node.
        /// </summary>
        private void EliminateCycles()
        {
            EliminateCycles(rightDimension,leftDimension);
            EliminateCycles(leftDimension,rightDimension);
        }

        private void EliminateCycles(VBA R, VBA L)
        {
            QE segments = R.K();
            while (segments.J)
            {
                HBA node = (HBA)segments.T();
                ZY cursor = node.F().QR();
                VAR first = (VAR)cursor.AR;
                cursor.RR();
                VAR last = (VAR) cursor.AR;
                // The other decomposition's segments holding the first and last node become this
                // segment's start and end, which J and U return for R and S above.
                node.R(L.R(first), L.R(last));
            }
        }

        /// <summary> Calculates the total Edge Length 
        /// 
        /// </summary>
        /// <returns>the edge Length
        /// </returns>
        public static int R(VEA R, VBA L, VBA S)
        {
            int Edgelength = 0;
            PXR C = R.O().GA();
            while (C.Q)
            {
                OXR E = C.UR;
                // A bdb edge adds the position difference of its target and source segments in L,
                // a bdc edge the same in S; source at 3 and target at 7 add 4. The checks are
                // separate ifs, so an edge matching both adds twice.
                if (R.AR(E).L(AEA.bdb))
                {
                    HBA M = L.R(E.Q);
                    HBA N = L.R(E.P);
                    Edgelength += N.O() - M.O();
                }
                if (R.AR(E).L(AEA.bdc))
                {
                    HBA M = S.R(E.Q);
                    HBA N = S.R(E.P);
                    Edgelength += N.O() - M.O();
                }
                C.P();
            }
            return Edgelength;
        }
    }
}
