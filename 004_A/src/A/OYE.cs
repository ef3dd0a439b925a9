/*
 * Takes interior points out of the paths of the processed edges when MU.T accepts them, calls
 * AV.PF on the reduced paths, and then puts the points back by linear interpolation between the
 * ends of their segment in the new path. The first pass fills a list of HiddenSegment records,
 * each holding an edge, an Index counted along its path and the offsets of its removed points as
 * fractions. The second pass replays that list in order, finding each segment by stepping Index
 * cells from the start of the path.
 */
using System;

using MAC = yCLk.ZAC;

namespace A {
    /// <summary>
    ///  An edge router plugin to hide collinear bends.
    /// </summary>
    public class OYE : JG {
        /// <summary>
        /// Points removed between two kept points of one edge: Offsets first holds start.K values
        /// for each removed point and, after Normalize, the fractions used to rebuild them.
        /// </summary>
        private class HiddenSegment {
            internal ABE Edge;

            internal int Index;

            internal DBE Offsets;

            public HiddenSegment(ABE edge, int index) {
                Offsets = new IES();
                Edge = edge;
                this.Index = index;
            }

            public virtual bool IsEmpty() {
                return Offsets.G;
            }

            /// <summary>
            /// Divides every offset by start.K(end), so values 2 and 8 store 0.25, a point a
            /// quarter of the way from start to end; when that length is zero or less, the raw
            /// offsets stay.
            /// </summary>
            public virtual void Normalize(RY start, RY end) {
                double length = start.K(end);
                if (length > 0D) {
                    DBE normalized = new IES();
                    HG cursor = Offsets.HE();
                    while (cursor.I) {
                        double offset = MAC.V((IConvertible) cursor.Z());
                        normalized.M(offset / length);
                    }

                    Offsets = normalized;
                }
            }
        }

        /// <summary>
        ///  A (generic) data provider for the edges that be processed by this
        ///  plugin.
        /// </summary>
        ///
        /// <remarks>
        ///  This data provider must contain the edges that will be processed by
        ///  this plugin as data mappings to a non-<tt>  null  </tt>  value.
        ///
        ///  <para>
        ///  This data provider is optional. When it is absent, all edges, will
        ///  be processed by this plugin.
        ///  </para>
        /// </remarks>
        public static readonly Object FT = "CollinearBendHider#SELECTED_EDGES";

        /// <summary>
        ///  Constructs a new instance of <tt>  CollinearBendHider </tt> .
        /// </summary>
        /// <param name="router">
        ///  The invoking edge router.
        /// </param>
        public OYE(YCE router) : base(router) {
        }

        public override bool RF(FZE context) {
            return true;
        }

        public override void PF(FZE context) {
            DBE segments = new IES();
            OBE selection = context.RE(FT);
            YBE edges = context.ZS();
            while (edges.O) {
                ABE edge = edges.PE;
                // A non-null selection limits work to the edges it accepts; without the FT data
                // provider every edge is processed.
                if (selection != null && !selection.M(edge)) {
                    edges.G();
                    continue;
                }

                MBE path = context.IN(edge);
                QEE cell = path.LE;
                RY start = (RY) cell.K;
                cell = cell.T();
                RY bend = (RY) cell.K;
                int index = 1;
                int originalCount = path.Count;
                HiddenSegment segment = new HiddenSegment(edge, index);
                cell = cell.T();
                // start is the last kept point and bend the candidate; when MU.T accepts start,
                // next and bend, the bend's cell goes to path.ME and next becomes the candidate,
                // otherwise the segment is closed and a new one starts at bend.
                for (; cell != null; cell = cell.T()) {
                    RY next = (RY) cell.K;
                    if (MU.T(start, next, bend)) {
                        segment.Offsets.M(start.K(bend));
                        path.ME(cell.R());
                        bend = next;
                    } else {
                        AddSegment(start, bend, segment, segments);
                        segment = new HiddenSegment(edge, index + 1);
                        start = bend;
                        bend = next;
                    }

                    index++;
                }

                // Closes the last open segment; AddSegment would skip it anyway if it had no
                // offsets.
                if (!segment.Offsets.G) {
                    AddSegment(start, bend, segment, segments);
                }

                // The path is written back only when points were removed.
                if (path.Count < originalCount) {
                    context.ZN(edge, path);
                }

                edges.G();
            }

            // Runs after all selected paths are reduced, so the offsets are replayed against
            // whatever paths it leaves.
            AV.PF(context);
            HG cursor = segments.HE();
            while (cursor.I) {
                HiddenSegment segment = (HiddenSegment) cursor.Z();
                MBE path = context.IN(segment.Edge);
                RY start = (RY) path.W;
                QEE cell = path.LE;
                int remaining = segment.Index;
                // Steps Index cells from the first one, so start lands on point Index-1 and cell
                // on point Index; for Index 1 these are the first two points.
                while (cell != null && remaining > 0) {
                    if (remaining == 1) {
                        start = (RY) cell.K;
                    }

                    cell = cell.T();
                    remaining--;
                }

                // A path now shorter than the index has no such segment, and its offsets are
                // dropped.
                if (cell == null) {
                    continue;
                }

                RY end = (RY) cell.K;
                HG offsets = segment.Offsets.HE();
                while (offsets.I) {
                    double offset = MAC.V((IConvertible) offsets.Z());
                    // Each fraction t gives start + t·(end − start) in both coordinates; t 0.25
                    // from (0,0) to (8,4) yields (2,1).
                    RY point = new RY(start.S + offset * (end.S - start.S), start.P + offset * (end.P - start.P));
                    path.J(point, cell);
                }

                context.ZN(segment.Edge, path);
            }
        }

        private void AddSegment(RY start, RY end, HiddenSegment segment, DBE segments) {
            if (segment.IsEmpty()) {
                return;
            }

            segment.Normalize(start, end);
            segments.M(segment);
        }
    }
}
