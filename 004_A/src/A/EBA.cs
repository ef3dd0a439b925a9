/*
 * Builds, for every path of the layout specification, a cyclic list of events from the path's
 * edges, and each reduction of that list inserts a separation between two segments of the
 * horizontal or vertical decomposition. W stores the specification and both decompositions in
 * fields that R, CreateEvents and L read, so W must run before R. CreateEvents turns each edge
 * into zero, one or two events, ReducePath rotates the list until a full pass finds nothing to
 * reduce, and L performs one reduction on the first four events.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
    /// <summary> LinearTime LayoutAlgorithm for DecompositionLayout  
    /// 
    /// </summary>
    internal class EBA : FBA
    {
        private VEA spec;
        private VBA horiz;
        private VBA vert;

        public EBA()
        {
        }

        /// <summary> Stores the specification and the decompositions and starts the computation
        /// 
        /// </summary>
        /// <param name="R">Layout specification
        /// </param>
        /// <param name="L">Horizontal Decomposition
        /// </param>
        /// <param name="S">Vertical Decomposition
        /// </param>
        public virtual void W(VEA R, VBA L, VBA S)
        {
            spec = R;
            horiz = L;
            vert = S;
            this.R();
        }
        
        public virtual void R()
        {
            GAL paths = spec.F();
            while (paths.Q)
            {
                ReducePath(CreateEvents(paths.JR()));
                paths.P();
            }
        }
        
        private void ReducePath(FXR R)
        {
            // count is the list length and newCount counts consecutive rotations without a
            // reduction, so the loop ends once every event has been at the front since the last
            // success. A success shrinks the list by two (four out, two in) and restarts the pass,
            // which keeps the loop finite; six events with no reducible window stop after six
            // rotations.
            int count = R.Count;
            int newCount = 0;
            while (newCount < count)
            {
                if (L(R))
                {
                    newCount = 0;
                    count = R.Count;
                }
                else
                {
                    R.K(R.XR()); //move first element to the end
                    newCount++;
                }
            }
        }
        
        private FXR CreateEvents(CAL R)
        {
            FXR vector = new FXR();
            PXR C = R.R();
            while (C.Q)
            {
                OXR edge = C.UR;
                // Edges for which spec.V returns 2 produce no event.
                if (spec.V(edge) != 2)
                {
                    VBA nodeDimension;
                    VBA edgeDimension;
                    // For bda and bdc edges the edge's segment comes from the horizontal
                    // decomposition and the source node's segment from the vertical one; every
                    // other direction swaps them.
                    if (spec.AR(edge) == AEA.bda || spec.AR(edge) == AEA.bdc)
                    {
                        nodeDimension = vert;
                        edgeDimension = horiz;
                    }
                    else
                    {
                        nodeDimension = horiz;
                        edgeDimension = vert;
                    }
                    HBA source = edgeDimension.R(edge);
                    VAR vertSource = edge.Q;
                    FHA sleft = new FHA(source);
                    HBA sRight = nodeDimension.R(vertSource);
                    FHA sRight2 = new FHA(sRight);
                    AHA ev1;
                    // Value 4 adds two events in opposite order, the first carrying the direction
                    // transformed by V(); 3 and 1 add one event each, differing in the third
                    // argument; any other value only writes the error message.
                    switch (spec.V(edge))
                    {
                        case 4:
                            ev1 = new AHA(sleft, sRight2, 1, spec.AR(edge).V(), 2);
                            vector.K(ev1);
                            ev1 = new AHA(sRight2, sleft, 1, spec.AR(edge), 2);
                            vector.K(ev1);
                            break;

                        case 3:
                            ev1 = new AHA(sRight2, sleft, 1, spec.AR(edge), 2);
                            vector.K(ev1);
                            break;

                        case 1:
                            ev1 = new AHA(sRight2, sleft, 0, spec.AR(edge), 2);
                            vector.K(ev1);
                            break;

                        default:
                            Console.Error.WriteLine("Impossible Angle !");
                            break;
                    }
                }
                C.P();
            }
            
            return vector;
        }

        /// <summary> Replaces the first four events of the list by two events if
        /// they can be reduced and inserts the resulting separation.
        /// 
        /// </summary>
        /// <param name="R">the events of a path
        /// </param>
        /// <returns> true if the events have been reduced
        /// </returns>
        public virtual bool L(FXR R)
        {
            if (R.Count < 4)
                return false;
            
            GRR now = R.MR;
            AHA curnode = (AHA) now.M;
            now = now.W();
            AHA before = (AHA) now.M;
            now = now.W();
            AHA behind = (AHA) now.M;
            now = now.W();
            AHA last = (AHA) now.M;
            // The window reduces only when the second and third events report W() 0 and the fourth
            // reports 1; the first event is unrestricted.
            if (last.W() != 1)
                return false;
            if (behind.W() != 0)
                return false;
            if (before.W() != 0)
                return false;
            // The four window events are removed before the merged event and the original first
            // event are appended, so the list shrinks by two.
            R.SR();
            R.SR();
            R.SR();
            R.SR();
            AHA middle = new AHA(last.I(), before.L(), 0, before.U(), 2);
            R.K(middle);
            R.K(curnode);
            FHA lastPoint = last.I();
            FHA firstPoint = curnode.L();
            // The fourth event's direction picks the decomposition and the argument order of the
            // separation: bdd and bdb use horiz with opposite orders, bdc and bda use vert. An
            // unmatched direction only logs a message, yet the method still returns true.
            if (last.U().L(AEA.bdd))
            {
                FHA.R(horiz, lastPoint, firstPoint, 1);
            }
            else if (last.U().L(AEA.bdb))
            {
                FHA.R(horiz, firstPoint, lastPoint, 1);
            }
            else if (last.U().L(AEA.bdc))
            {
                FHA.R(vert, firstPoint, lastPoint, 1);
            }
            else if (last.U().L(AEA.bda))
            {
                FHA.R(vert, lastPoint, firstPoint, 1);
            }
            else
            {
                ZDL.U("Consistency Error in rect decomp.");
            }
            return true;
        }
    }
}
