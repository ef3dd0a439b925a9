/*
 * Keeps sorted lists of segments for one object. Each segment pairs an edge with a coordinate and
 * a from/to span. C inserts into y in ascending coordinate order and skips an entry with the same
 * coordinate and edge. The ni, pf and b overloads remove, find, replace or move entries, and
 * a(segment) copies a segment into m, where pf(value, coord, edge) tests coverage. X holds two
 * unsorted lists of coordinate/length records, selected by a bool side. neD orders edges by a
 * value looked up in node data.
 */
using System;
using System.Collections;
using System.IO;
namespace l
{
    internal sealed class nHz : iK
    {
        /// <summary>
        /// Read by d() and written by e(bool); nothing else in this class uses it.
        /// </summary>
        private bool isMarked;
        /// <summary>
        /// Set only when a(segment) creates m itself, so E() clears m only in that case.
        /// </summary>
        private bool ownsBlockedSegments;
        /// <summary>
        /// -1 means no cached count, and ni(DD, DD) recomputes while it holds -1; only the
        /// constructor writes it here.
        /// </summary>
        private int segmentCount;

        /// <summary>
        /// Both X slots stay null until pf(coord, length, side) creates the list for that side.
        /// </summary>
        public nHz(double j, double o, double ab, double ac, bool ad) : base(j, o, ab, ac, ad)
        {
            segmentCount = - 1;
            X = new nH[2];
        }

        /// <summary>
        /// Adds a segment for edge at coord and keeps y sorted by ascending coordinate. A coord
        /// outside z()..q() is ignored. Entries with an equal coordinate from other edges are
        /// walked past, so the new one lands after them. If the same edge already has an entry at
        /// coord, nothing is added. Example: y holds coordinates 1, 3 (edge A); adding edge B at 3
        /// walks past both and inserts before the next larger coordinate, or appends if there is
        /// none.
        /// </summary>
        public void C(Dp edge, double coord, double from, double to)
        {
            if (coord < z())
            {
                return ;
            }
            
            if (coord > q())
            {
                return ;
            }
            
            // The result is kept in lower until to is computed, because that call still needs the
            // original from.
            double lower = nUj.N(from, to, 'ƫ', 'ǎ');
            to = nfM.l(from, to, '%', 19);
            from = lower;
            // The span is clipped to u()..w(), while the coordinate test above uses z()..q().
            if (from < u())
            {
                from = u();
            }
            
            if (to > w())
            {
                to = w();
            }
            
            nHz.AEw segment = null;
            if (y != null)
            {
                bool inserted = false;
                nC cell = y.E;
                // The loop stops at the first entry whose coordinate is not below coord, or at a
                // same-edge duplicate.
                while (cell != null && !inserted)
                {
                    double current = ((nHz.AEw) cell.I).I;
                    if (current < coord)
                    {
                        cell = y.c(cell);
                    }
                    else if (current != coord)
                    {
                        segment = new nHz.AEw(edge, coord, from, to);
                        cell = y.E(segment, cell);
                        inserted = true;
                    }
                    else if (((nHz.AEw) cell.I).S == edge)
                    {
                        inserted = true;
                    }
                    else
                    {
                        cell = y.c(cell);
                    }
                    
                }
                
                // Reached when every entry is below coord, or equal to it but from other edges;
                // the segment is then appended.
                if (!inserted)
                {
                    segment = new nHz.AEw(edge, coord, from, to);
                    y.Add(segment);
                }
                
            }
            else
            {
                // The list is created on the first insertion, which is why G() can return null.
                y = new nH();
                segment = new nHz.AEw(edge, coord, from, to);
                y.Add(segment);
            }
            
        }
        
        /// <summary>
        /// Writes this object and then one line per segment in y order to the writer from DH.NE.E.
        /// It writes nothing when y was never created.
        /// </summary>
        public void F()
        {
            if (y != null)
            {
                DH.NE.E('ɻ', 'ɫ').WriteLine(nMK.R<object, object>("rp = ", this, 703, 681));
                for (ng cursor = y.K(); cursor.r; )
                {
                    nCX.G<TextWriter, string>(DH.NE.E('Ź', 'ũ'), nMK.R<object, object>("  reg seg = ", (nHz.AEw) cursor.t, 654, 664), 1001, 1003);
                    cursor.e();
                }
                
            }
            
        }
        
        /// <summary>
        /// Returns a cursor over y, or null before any segment was added, so callers must check for
        /// null.
        /// </summary>
        public ng G()
        {
            if (y != null)
            {
                return y.K();
            }
            else
            {
                return null;
            }
            
        }
        
        /// <summary>
        /// Removes at most one segment: the first in y order whose coordinate equals coord and
        /// whose span touches the chosen border. That border is o equal to u() when atLowerEnd is
        /// true, otherwise R equal to w(). The comparisons are exact, so only spans that end
        /// exactly at the border qualify.
        /// </summary>
        public void ni(double coord, bool atLowerEnd)
        {
            if (y != null)
            {
                double lower = u();
                double upper = w();
                bool removed = false;
                for (ng cursor = y.K(); cursor.r && !removed; )
                {
                    nHz.AEw segment = (nHz.AEw) cursor.t;
                    bool atBorder;
                    if (atLowerEnd)
                    {
                        atBorder = segment.o == lower;
                    }
                    else
                    {
                        atBorder = segment.R == upper;
                    }
                    
                    if (atBorder && coord == segment.I)
                    {
                        // cursor.e() still runs afterwards, but the removed flag ends the loop
                        // before the cursor is read again.
                        y.RemoveAt(cursor);
                        removed = true;
                    }
                    
                    cursor.e();
                }
                
            }
            
        }

        /// <summary>
        /// Same as ni(coord, atLowerEnd), but the segment must also belong to edge.
        /// </summary>
        public void pf(Dp edge, double coord, bool atLowerEnd)
        {
            if (y != null)
            {
                double lower = u();
                double upper = w();
                bool removed = false;
                for (ng cursor = y.K(); cursor.r && !removed; )
                {
                    nHz.AEw segment = (nHz.AEw) cursor.t;
                    bool atBorder;
                    if (atLowerEnd)
                    {
                        atBorder = segment.o == lower;
                    }
                    else
                    {
                        atBorder = segment.R == upper;
                    }
                    
                    if (atBorder && edge == segment.S && coord == segment.I)
                    {
                        y.RemoveAt(cursor);
                        removed = true;
                    }
                    
                    cursor.e();
                }
                
            }
            
        }

        /// <summary>
        /// Matches by reference, so only this exact object is unlinked; a separate AEw with equal
        /// fields stays. An absent segment leaves y unchanged.
        /// </summary>
        public void b(nHz.AEw segment)
        {
            if (y != null)
            {
                bool removed = false;
                for (ng cursor = y.K(); cursor.r && !removed; )
                {
                    nHz.AEw current = (nHz.AEw) cursor.t;
                    if (current == segment)
                    {
                        y.RemoveAt(cursor);
                        removed = true;
                    }
                    
                    cursor.e();
                }
                
            }
            
        }

        /// <summary>
        /// Returns the first segment in y order that belongs to edge and touches the chosen border.
        /// It returns null when there is none or y is absent.
        /// </summary>
        public nHz.AEw ni(Dp edge, bool atLowerEnd)
        {
            if (y != null)
            {
                double lower = u();
                double upper = w();
                nHz.AEw result = null;
                bool found = false;
                for (ng cursor = y.K(); cursor.r && !found; )
                {
                    nHz.AEw segment = (nHz.AEw) cursor.t;
                    bool atBorder;
                    if (atLowerEnd)
                    {
                        atBorder = segment.o == lower;
                    }
                    else
                    {
                        atBorder = segment.R == upper;
                    }
                    
                    if (atBorder && edge == segment.S)
                    {
                        result = segment;
                        found = true;
                    }
                    
                    cursor.e();
                }
                
                return result;
            }
            else
            {
                return null;
            }
            
        }

        /// <summary>
        /// Scans the whole list and keeps overwriting result, so it returns the last match. Because
        /// y is ascending, that is the edge's segment with the highest coordinate.
        /// </summary>
        public nHz.AEw a(Dp edge)
        {
            if (y != null)
            {
                nHz.AEw result = null;
                u();
                w();
                for (ng cursor = y.K(); cursor.r; )
                {
                    nHz.AEw segment = (nHz.AEw) cursor.t;
                    if (edge == segment.S)
                    {
                        result = segment;
                    }
                    
                    cursor.e();
                }
                
                return result;
            }
            else
            {
                return null;
            }
            
        }

        /// <summary>
        /// Swaps segment for a new AEw with the same edge and coordinate and a span built from
        /// first and second. It reads their bc values when tp is false and bd when true, then
        /// combines them with u() and w(). The coordinate is unchanged, so the cell keeps its place
        /// in y. Because o and R are readonly, anyone still holding the old object keeps seeing its
        /// old span. Nothing happens if segment is not in y.
        /// </summary>
        public void pf(nHz.AEw segment, ni first, ni second)
        {
            if (y != null)
            {
                double from;
                double to;
                if (!tp)
                {
                    from = nUj.N(first.bc, second.bc, 'ϟ', 'κ');
                    to = nfM.l(first.bc, second.bc, 'Ŭ', 346);
                }
                else
                {
                    from = nUj.N(first.bd, second.bd, '@', '%');
                    to = nfM.l(first.bd, second.bd, 'Ǹ', 462);
                }
                
                from = nfM.l(from, u(), 'ʤ', 658);
                to = nUj.N(to, w(), '˨', 'ʍ');
                nHz.AEw replacement = new nHz.AEw(segment.S, segment.I, from, to);
                bool replaced = false;
                for (nC cell = y.E; cell != null && !replaced; )
                {
                    if (cell.I == segment)
                    {
                        cell.I = replacement;
                        replaced = true;
                    }
                    else
                    {
                        cell = y.c(cell);
                    }
                    
                }
                
            }
            
        }

        /// <summary>
        /// Moves segment to coord in place through E and keeps y sorted. It does nothing when y is
        /// absent, coord lies outside z()..q(), or coord equals the current coordinate.
        /// </summary>
        public void ni(nHz.AEw segment, double coord)
        {
            if (y == null)
            {
                return ;
            }
            
            if (coord < z())
            {
                return ;
            }
            
            if (coord > q())
            {
                return ;
            }
            
            if (coord == segment.I)
            {
                return ;
            }
            
            bool done = false;
            // When moving down, the new place comes before the old one, so the copy is inserted
            // first and the segment's later, old entry is then removed.
            if (coord < segment.I)
            {
                // The segment's own entry has a coordinate above coord, so this loop always stops
                // at or before it.
                nC cell = y.E;
                while (cell != null && !done)
                {
                    double current = ((nHz.AEw) cell.I).I;
                    if (current < coord)
                    {
                        cell = y.c(cell);
                    }
                    else if (current != coord)
                    {
                        segment.E(coord);
                        y.E(segment, cell);
                        done = true;
                    }
                    else if (((nHz.AEw) cell.I).S == segment.S)
                    {
                        done = true;
                    }
                    else
                    {
                        cell = y.c(cell);
                    }
                    
                }
                
                done = false;
                // The search continues from the insertion point to the segment's old entry, found
                // by reference.
                while (cell != null && !done)
                {
                    nHz.AEw other = (nHz.AEw) cell.I;
                    if (other != segment)
                    {
                        cell = y.c(cell);
                    }
                    else
                    {
                        y.m(cell);
                        done = true;
                    }
                    
                }
                
            }
            else
            {
                // Every entry before the old one has a coordinate no greater than the old
                // coordinate, which is below coord. So the search for the new place can continue
                // from the old entry's cell.
                nC cell = y.E;
                while (cell != null && !done)
                {
                    nHz.AEw other = (nHz.AEw) cell.I;
                    if (other != segment)
                    {
                        cell = y.c(cell);
                    }
                    else
                    {
                        y.m(cell);
                        done = true;
                    }
                    
                }
                
                done = false;
                while (cell != null && !done)
                {
                    double current = ((nHz.AEw) cell.I).I;
                    if (current < coord)
                    {
                        cell = y.c(cell);
                    }
                    else if (current != coord)
                    {
                        segment.E(coord);
                        cell = y.E(segment, cell);
                        done = true;
                    }
                    else if (((nHz.AEw) cell.I).S == segment.S)
                    {
                        done = true;
                    }
                    else
                    {
                        cell = y.c(cell);
                    }
                    
                }
                
                // Reached when no remaining entry is at or above coord; a same-edge duplicate sets
                // done and leaves segment out of y.
                if (!done)
                {
                    segment.E(coord);
                    y.Add(segment);
                }
                
            }
            
        }
        
        /// <summary>
        /// Returns the coordinate of the segment in y.o, or NaN when y is absent or y.S is true.
        /// NaN compares unequal to every value, so callers must test it with double.IsNaN.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public double c()
        {
            if (y != null)
            {
                if (y.S)
                {
                    return double.NaN;
                }
                else
                {
                    nHz.AEw segment = (nHz.AEw) y.o;
                    return segment.I;
                }
                
            }
            
            return double.NaN;
        }

        /// <summary>
        /// Same as c(), but reads the segment in y.I.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public double f()
        {
            if (y != null)
            {
                if (y.S)
                {
                    return double.NaN;
                }
                else
                {
                    nHz.AEw segment = (nHz.AEw) y.I;
                    return segment.I;
                }
                
            }
            
            return double.NaN;
        }

        /// <summary>
        /// Side true maps to slot 0 and false to slot 1; d, pf, c, b and the debug a(bool) all use
        /// this mapping. An uncreated list counts as 0.
        /// </summary>
        public int d(bool lowerSide)
        {
            int index;
            if (! lowerSide)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            
            if (X[index] != null)
            {
                return X[index].i;
            }
            
            return 0;
        }

        /// <summary>
        /// Creates the side's list on first use and appends without sorting or duplicate checks.
        /// The record is returned so the caller can fill t and g.
        /// </summary>
        public nHz.AEb pf(double coord, double length, bool lowerSide)
        {
            int index;
            if (! lowerSide)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            
            if (X[index] == null)
            {
                X[index] = new nH();
            }
            
            nHz.AEb estimate = new nHz.AEb(coord, length);
            X[index].Add(estimate);
            return estimate;
        }

        /// <summary>
        /// Removes from each side the first record whose w equals coord exactly, so at most one per
        /// side and two in all.
        /// </summary>
        public void a(double coord)
        {
            for (int index = 0; index < 2; index++)
            {
                if (X[index] != null)
                {
                    for (ng cursor = X[index].K(); cursor.r; )
                    {
                        nHz.AEb estimate = (nHz.AEb) cursor.t;
                        if (coord == estimate.w)
                        {
                            X[index].RemoveAt(cursor);
                            break;
                        }
                        else
                        {
                            cursor.e();
                        }
                        
                    }
                    
                }
                
            }
            
        }

        /// <summary>
        /// Returns the live list, or null if that side was never used; changes made through it
        /// affect this object.
        /// </summary>
        public nH c(bool lowerSide)
        {
            int index;
            if (! lowerSide)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            
            return X[index];
        }

        /// <summary>
        /// Debug dump: writes a header, then either a missing-list message or the list's own text.
        /// </summary>
        public void a(bool lowerSide)
        {
            nCX.G<TextWriter, string>(DH.NE.E('v', 'f'), "____DEBUG_printEstCoordsSpaceInfos()", 805, 807);
            int index;
            if (! lowerSide)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            
            if (X[index] == null)
            {
                nCX.G<TextWriter, string>(DH.NE.E('̥', '̵'), nUj.A<object, object, object>("  no estimated coords[", (object) index, "] available", 'ɜ', 'ȹ'), 531, 529);
            }
            else
            {
                DH.NE.E('ɱ', 'ɡ').WriteLine("  estimated coords[" + index + "] = " + X[index]);
            }
            
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public bool d()
        {
            return this.isMarked;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        public void e(bool value)
        {
            this.isMarked = value;
        }

        /// <summary>
        /// Empties the list but keeps the object, so c(side) afterwards returns an empty list
        /// rather than null.
        /// </summary>
        public void b(bool lowerSide)
        {
            int index;
            if (! lowerSide)
            {
                index = 1;
            }
            else
            {
                index = 0;
            }
            
            if (X[index] != null)
            {
                X[index].Clear();
            }
            
        }

        /// <summary>
        /// Copies segment into m when its coordinate lies in u()..w() and its span overlaps
        /// z()..q(). The coordinate and span are checked against the opposite ranges from C. The
        /// overlap test is strict: with z()=0 and q()=10, a span 10..15 is rejected because o &gt;=
        /// q(). The copy's span comes from z(), q() and the segment's ends. Sorted insertion and
        /// the same-edge duplicate rule follow C.
        /// </summary>
        public void a(nHz.AEw segment)
        {
            if (segment.I < u())
            {
                return ;
            }
            
            if (segment.I > w())
            {
                return ;
            }
            
            if (segment.R <= z())
            {
                return ;
            }
            
            if (segment.o >= q())
            {
                return ;
            }
            
            double from = nfM.l(z(), segment.o, 'E', 115);
            double to = nUj.N(q(), segment.R, 'X', '=');
            nHz.AEw blocked = null;
            if (m != null)
            {
                bool inserted = false;
                nC cell = m.E;
                while (cell != null && !inserted)
                {
                    double current = ((nHz.AEw) cell.I).I;
                    if (current < segment.I)
                    {
                        cell = m.c(cell);
                    }
                    else if (current != segment.I)
                    {
                        // The copy gets a fresh AEw, so the segment's l reference is not carried
                        // over.
                        blocked = new nHz.AEw(segment.S, segment.I, from, to);
                        cell = m.E(blocked, cell);
                        inserted = true;
                    }
                    else if (((nHz.AEw) cell.I).S == segment.S)
                    {
                        inserted = true;
                    }
                    else
                    {
                        cell = m.c(cell);
                    }
                    
                }
                
                if (!inserted)
                {
                    blocked = new nHz.AEw(segment.S, segment.I, from, to);
                    m.Add(blocked);
                }
                
            }
            else
            {
                // When m already existed before the first call, the flag stays false and E()
                // leaves m alone.
                m = new nH();
                blocked = new nHz.AEw(segment.S, segment.I, from, to);
                m.Add(blocked);
                ownsBlockedSegments = true;
            }
            
        }

        /// <summary>
        /// Returns true when m holds a segment at exactly coord, from a different edge, whose span
        /// contains value inclusive at both ends. The scan stops at the first larger coordinate,
        /// which relies on a(segment) keeping m ascending. Example: with m holding (edge A, coord
        /// 5, span 2..4), pf(4, 5, B) is true, pf(4, 5, A) is false, and pf(4.1, 5, B) is false.
        /// </summary>
        public bool pf(double value, double coord, Dp edge)
        {
            if (m != null)
            {
                bool finished = false;
                bool covered = false;
                for (ng cursor = m.K(); cursor.r && !finished; )
                {
                    nHz.AEw segment = (nHz.AEw) cursor.t;
                    if (segment.I == coord && segment.S != edge)
                    {
                        if (value >= segment.o && value <= segment.R)
                        {
                            finished = true;
                            covered = true;
                        }
                        
                    }
                    else if (segment.I > coord)
                    {
                        finished = true;
                    }
                    
                    cursor.e();
                }
                
                return covered;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Clears only the contents of a list this object created; the list object stays in m.
        /// </summary>
        public void E()
        {
            if (m != null)
            {
                if (ownsBlockedSegments)
                {
                    m.Clear();
                }
                
            }
            
        }

        /// <summary>
        /// Counts the distinct coordinates in y, which works because equal coordinates are adjacent
        /// in the sorted list. last starts at z() - 1, below any coordinate C accepts, so the first
        /// entry always counts. Example: coordinates 2, 2, 5 with z()=0 give -1 → 2 counted, 2
        /// skipped, 5 counted, so the result is 2.
        /// </summary>
        public int ni(DD first, DD second)
        {
            if (segmentCount != - 1)
            {
                return segmentCount;
            }
            
            int count = 0;
            if (y == null)
            {
                return count;
            }
            double last = z() - 1d;
            for (ng cursor = y.K(); cursor.r; )
            {
                nHz.AEw segment = (nHz.AEw) cursor.t;
                if (segment.I > last)
                {
                    count++;
                    last = segment.I;
                }
                
                cursor.e();
            }
            
            return count;
        }

        /// <summary>
        /// A coordinate w and length x stored in the X lists; t and g are never set by this class.
        /// </summary>
        internal sealed class AEb
        {
            public double w;
            public double x;
            public DH t;
            public bool g;

            internal AEb(double coord, double length)
            {
                w = coord;
                x = length;
            }

            public override string ToString()
            {
                string text = nfM.b(new object[] { "c=", w, "/l=", x }, 'ȥ', 531);
                return text;
            }
        }

        internal sealed class AEw
        {
            public readonly Dp S;
            public double I;
            public readonly double o;
            public readonly double R;
            /// <summary>
            /// Read and written through a() and a(value); new AEw objects built from a segment do
            /// not copy it.
            /// </summary>
            public nw l;

            internal AEw(Dp edge, double coord, double from, double to)
            {
                S = edge;
                I = coord;
                double upper = nfM.l(from, to, '\u0003', 53);
                o = nUj.N(from, to, '\u0093', 'ö');
                R = upper;
            }

            /// <summary>
            /// Changes only the coordinate. The ni(segment, coord) method in this class calls it
            /// right where the segment is relinked, so y stays sorted.
            /// </summary>
            internal void E(double coord)
            {
                I = coord;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public nw a()
            {
                return this.l;
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            public void a(nw value)
            {
                this.l = value;
            }

            public override string ToString()
            {
                object[] parts = new object[] { "[e=", S, "; coord=", I, "; from=", o, "; to=", R, "]" };
                return nfM.b(parts, '\u00AD', 155);
            }
        }
    }

    /// <summary>
    /// Orders Dp edges ascending by the vn value stored in nodeData for the node that L returns for
    /// each edge, given referenceNode.
    /// </summary>
    internal sealed class neD : IComparer
    {
        private DH referenceNode;
        private DD nodeData;

        public neD(DH node, DD data)
        {
            referenceNode = node;
            nodeData = data;
        }

        /// <summary>
        /// Non-Dp arguments fail the cast with InvalidCastException. Equal values give 0, and so
        /// does a NaN on either side, since both comparisons are then false.
        /// </summary>
        public int Compare(object first, object second)
        {
            Dp firstEdge = (Dp) first;
            Dp secondEdge = (Dp) second;
            DH firstNode = firstEdge.L(referenceNode);
            DH secondNode = secondEdge.L(referenceNode);
            iX.Tj firstInfo = (iX.Tj) nodeData.l(firstNode);
            iX.Tj secondInfo = (iX.Tj) nodeData.l(secondNode);
            double firstValue = ((iX.Tf) firstInfo.e()).vn;
            double secondValue = ((iX.Tf) secondInfo.e()).vn;
            if (firstValue < secondValue)
            {
                return - 1;
            }
            else if (firstValue > secondValue)
            {
                return 1;
            }
            else
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Loops over numbered states, starting at 4, until a state sets 0 and result is returned.
        /// Several transitions read entries of the four static arrays, so the path cannot be traced
        /// from this method alone.
        /// </summary>
        internal static double Y(double value, int seed, short salt)
        {
            double result = default(double);
            int round = 0;
            int state = 4;
            byte[] firstBytes = yO.B;
            byte[] secondBytes = pw.qg.rQ;
            char[] firstChars = Ma.nd;
            char[] secondChars = iz.X;
            while (true)
            {
                switch (state)
                {
                    case 0:
                        return result;
                    case 1:
                    case 7:
                        result = 0.048956002054730975;
                        state = secondBytes[254] - 97;
                        break;
                    case 2:
                    case 5:
                        state = secondChars[150] - 50975;
                        break;
                    case 3:
                        result = Math.Atan(value);
                        state = 6;
                        break;
                    case 4:
                        if (((seed ^ salt) - 107 ^ round) == 0)
                        {
                            state = firstBytes[48] - firstBytes[49];
                        }
                        else
                        {
                            state = 7;
                        }
                        
                        break;
                    case 6:
                    case 8:
                        round++;
                        // salt * salt + salt equals salt * (salt + 1), a product of consecutive
                        // integers that fits in an int for any short. It is always even, so states
                        // 6 and 8 always move to state 0.
                        if ((salt * salt + salt) % 2 == 0)
                        {
                            state = 0;
                        }
                        else
                        {
                            state = firstChars[172] - 6437;
                        }
                        
                        break;
                    case 10:
                        state = firstBytes[110] + 1;
                        break;
                    default:
                        round = 0;
                        state = 4;
                        break;
                }
                
            }
            
        }
    }
}
