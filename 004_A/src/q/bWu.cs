/*
 * Keeps bookkeeping for a yh region: a list o of CSn entries, each an edge at a coordinate C with
 * a span p..T; a list h of estimated corners built the same way; and two CSX lists in O, one per
 * direction. E and a(CSn) insert by walking to the first larger C, and the early stop in
 * Gm(double,double,PP) relies on that ascending order. The NK, Gm and b overloads find, move,
 * replace or remove entries. Because C is public and mutable, a coordinate change goes through
 * NK(CSn,double); setting C directly would leave o out of order.
 */
namespace q {
    internal sealed class bWu : yh {
        private bool marked;
        /// <summary>
        /// Set only when a(CSn) creates h itself; T() clears h only in that case.
        /// </summary>
        private bool ownsEstimatedCorners;
        /// <summary>
        /// The constructor sets -1, which means no cached count, so NK(Pk,Pk) scans o.
        /// </summary>
        private int trackCount;
        public bWu(double first, double second, double third, double fourth, bool flag) : base(first,second,third,fourth,flag) {
            trackCount = -1;
            // Two slots for CSX lists: index 0 for the forward direction and 1 for the other, each
            // created on its first Gm(double,double,bool).
            O = new bO[2];
        }
        public void E(PP edge, double coord, double from, double to) {
            // A segment whose coordinate lies outside z()..q() is dropped; both bounds count as
            // inside.
            if (coord < z() || coord > q()) {
                return;
            }
            // lower keeps the first result before to is overwritten, because computing it
            // afterwards would read the changed to.
            double lower = Nf.j(from, to, '~', 'W');
            to = iJ.m(from, to, 'Ċ', 340);
            from = lower;
            // The span is then limited to u()..w(): a from below u() is raised to u(), and a to
            // above w() is lowered to w().
            if (from < u()) {
                from = u();
            }
            if (to > w()) {
                to = w();
            }
            bWu.CSn entry = null;
            // The first segment creates o, so an instance with no segments keeps o null, and every
            // reader below checks for that.
            if (o == null) {
                o = new bO();
                entry = new bWu.CSn(this,edge,coord,from,to);
                o.Add(entry);
                return;
            }
            bool done = false;
            bE cell = o.a;
            // The walk skips entries with a smaller C and inserts through o.A at the first cell
            // with a larger C. An equal C on the same edge means the segment is already there, so
            // nothing is added. An equal C on another edge keeps walking, so ties go after the
            // existing entries. Example: with Cs 1, 3, 3, coord 3 on a new edge runs off the end,
            // while coord 2 stops at the first 3.
            while (cell != null && !done) {
                bWu.CSn current = (bWu.CSn) cell.I;
                if (current.C < coord) {
                    cell = o.e(cell);
                } else if (current.C != coord) {
                    entry = new bWu.CSn(this,edge,coord,from,to);
                    cell = o.A(entry,cell);
                    done = true;
                } else if (current.m == edge) {
                    done = true;
                } else {
                    cell = o.e(cell);
                }
            }
            // Reached when no larger C exists, so the entry is appended.
            if (!done) {
                entry = new bWu.CSn(this,edge,coord,from,to);
                o.Add(entry);
            }
        } //end of method registerSegment
        public void F() {
            if (o == null) {
                return;
            }
            aN.K(319, 333).WriteLine(vC.v<object, object>("rp = ", this, 100, 76));
            for (kM cursor=o.B();cursor.x;cursor.X()) {
                byD.CGu.O<string, System.IO.TextWriter>(aN.K(140, 254), vC.v<object, object>("  reg seg = ", (bWu.CSn) cursor.e, 939, 899), 259, 327);
            }
        } //end of method printTree
        public kM C() {
            // Returns null, not an empty iterator, when no segment was ever registered.
            return o == null ? null : o.B();
        }
        /// <summary>
        /// Removes at most one entry: the first whose C equals coord and whose span touches the
        /// region start (p == u()) when atStart, or the region end (T == w()) otherwise.
        /// </summary>
        public void NK(double coord, bool atStart) {
            if (o != null) {
                double start = u();
                double end = w();
                bool removed = false;
                // removed ends the loop after the first match, so only one entry goes even when
                // several match.
                for (kM cursor=o.B();cursor.x && !removed;cursor.X()) {
                    bWu.CSn entry = (bWu.CSn) cursor.e;
                    bool atBound;
                    if (atStart) {
                        atBound = entry.p == start;
                    } else {
                        atBound = entry.T == end;
                    }
                    if (atBound && coord == entry.C) {
                        o.RemoveAt(cursor);
                        removed = true;
                    }
                }
            }
        } //end of method removeTreeEntries
        /// <summary>
        /// Same as NK(double,bool), but the entry must also belong to edge, so another edge's entry
        /// at the same coordinate stays.
        /// </summary>
        public void Gm(PP edge, double coord, bool atStart) {
            if (o != null) {
                double start = u();
                double end = w();
                bool removed = false;
                for (kM cursor=o.B();cursor.x && !removed;cursor.X()) {
                    bWu.CSn entry = (bWu.CSn) cursor.e;
                    bool atBound;
                    if (atStart) {
                        atBound = entry.p == start;
                    } else {
                        atBound = entry.T == end;
                    }
                    if (atBound && edge == entry.m && coord == entry.C) {
                        o.RemoveAt(cursor);
                        removed = true;
                    }
                }
            }
        } //end of method removeDownwardsEntries
        /// <summary>
        /// Matches by reference, so a different object with equal fields stays.
        /// </summary>
        public void b(bWu.CSn target) {
            if (o != null) {
                bool removed = false;
                for (kM cursor=o.B();cursor.x && !removed;cursor.X()) {
                    bWu.CSn entry = (bWu.CSn) cursor.e;
                    if (entry == target) {
                        o.RemoveAt(cursor);
                        removed = true;
                    }
                }
            }
        } //end of method removeTreeEntry
        /// <summary>
        /// Returns the first entry of edge whose span touches the start (when atStart) or the end
        /// of u()..w(), or null if none does.
        /// </summary>
        public bWu.CSn NK(PP edge, bool atStart) {
            if (o != null) {
                bWu.CSn found = null;
                double start = u();
                double end = w();
                bool hit = false;
                for (kM cursor=o.B();cursor.x && !hit;cursor.X()) {
                    bWu.CSn entry = (bWu.CSn) cursor.e;
                    bool atBound;
                    if (atStart) {
                        atBound = entry.p == start;
                    } else {
                        atBound = entry.T == end;
                    }
                    if (atBound && edge == entry.m) {
                        found = entry;
                        hit = true;
                    }
                }
                return found;
            } else {
                return null;
            }
        } //end of method getTreeEntry
        /// <summary>
        /// Unlike NK(PP,bool), this scan does not stop, so when edge has several entries, the last
        /// one in o is returned.
        /// </summary>
        public bWu.CSn a(PP edge) {
            if (o != null) {
                bWu.CSn found = null;
                for (kM cursor=o.B();cursor.x;cursor.X()) {
                    bWu.CSn entry = (bWu.CSn) cursor.e;
                    if (edge == entry.m) {
                        found = entry;
                    }
                }
                return found;
            } else {
                return null;
            }
        } //end of method getTreeEntry
        /// <summary>
        /// p and T are readonly, so a new CSn with target's edge and C, but a span taken from first
        /// and second, takes target's cell. This keeps o's order without moving the entry. K
        /// selects the C coordinates of both points; otherwise their S coordinates are used.
        /// </summary>
        public void Gm(bWu.CSn target, bG first, bG second) {
            if (o != null) {
                double from;
                double to;
                if (K) {
                    from = Nf.j(first.C, second.C, 'Ń', 'Ū');
                    to = iJ.m(first.C, second.C, 'ˌ', 658);
                } else {
                    from = Nf.j(first.S, second.S, 'ϣ', 'ϊ');
                    to = iJ.m(first.S, second.S, 'Ǭ', 434);
                }
                from = iJ.m(from, u(), 'ſ', 289);
                to = Nf.j(to, w(), 'Ϻ', 'ϓ');
                bWu.CSn replacement = new bWu.CSn(this,target.m,target.C,from,to);
                bool replaced = false;
                bE cell = o.a;
                while (cell != null && !replaced) {
                    // Matches by reference; if target is not in o, nothing changes and the
                    // replacement is dropped.
                    if (cell.I == target) {
                        cell.I = replacement;
                        replaced = true;
                    } else {
                        cell = o.e(cell);
                    }
                }
            }
        } //end of method updateEdgeInCoords
        /// <summary>
        /// Moves entry to coord and keeps o ordered by C; it expects entry to be in o. It returns
        /// without change when o is null, when coord lies outside z()..q(), or when coord equals
        /// the current C.
        /// </summary>
        public void NK(bWu.CSn entry, double coord) {
            if (o == null) {
                return;
            }
            if (coord < z() || coord > q()) {
                return;
            }
            if (coord == entry.C) {
                return;
            }
            bool done = false;
            // When moving down, the entry is inserted first and the later old cell is unlinked
            // afterwards. The second scan starts from the insertion point and looks for the entry's
            // old cell beyond it.
            if (coord < entry.C) {
                // The entry's own C is above coord, so this scan stops at the entry's own cell at
                // the latest. w sets the new C only at the insertion point, so the second scan
                // must find the old cell by reference.
                bE cell = o.a;
                while (cell != null && !done) {
                    bWu.CSn current = (bWu.CSn) cell.I;
                    if (current.C < coord) {
                        cell = o.e(cell);
                    } else if (current.C != coord) {
                        entry.w(coord);
                        o.A(entry,cell);
                        done = true;
                    } else if (current.m == entry.m) {
                        done = true;
                    } else {
                        cell = o.e(cell);
                    }
                }
                done = false;
                while (cell != null && !done) {
                    if ((bWu.CSn) cell.I != entry) {
                        cell = o.e(cell);
                    } else {
                        o.q(cell);
                        done = true;
                    }
                }
            } else {
                // Moving up, the old cell is unlinked first, and the search for the new position
                // resumes from it. Every earlier cell has a C no greater than the old value, which
                // is below coord, so none of them can be the spot.
                bE cell = o.a;
                while (cell != null && !done) {
                    if ((bWu.CSn) cell.I != entry) {
                        cell = o.e(cell);
                    } else {
                        o.q(cell);
                        done = true;
                    }
                }
                done = false;
                while (cell != null && !done) {
                    bWu.CSn current = (bWu.CSn) cell.I;
                    if (current.C < coord) {
                        cell = o.e(cell);
                    } else if (current.C != coord) {
                        entry.w(coord);
                        cell = o.A(entry,cell);
                        done = true;
                    } else if (current.m == entry.m) {
                        done = true;
                    } else {
                        cell = o.e(cell);
                    }
                }
                // The walk ran off the end without finding a larger C, so the entry is appended
                // with its new coordinate.
                if (!done) {
                    entry.w(coord);
                    o.Add(entry);
                }
            }
        } //end of method updateTree
        [System.Runtime.CompilerServices.SpecialName]
        public double c() {
            // NaN stands for no value, both when o was never created and when o.G holds. c() reads
            // C from o.Q, and f() reads it from o.I.
            return o == null ? double.NaN : (o.G ? double.NaN : ((bWu.CSn) o.Q).C);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public double f() {
            return o == null ? double.NaN : (o.G ? double.NaN : ((bWu.CSn) o.I).C);
        }
        /// <summary>
        /// Returns the number of CSX items for the direction, or 0 when that list was never
        /// created.
        /// </summary>
        public int d(bool forward) {
            int index;
            if (!forward) {
                index = 1;
            } else {
                index = 0;
            }
            return (O[index] == null) ? 0 : O[index].r;
        }
        /// <summary>
        /// Creates the direction's list on first use and appends a new CSX. The CSX is returned so
        /// the caller can fill t and y, which the constructor leaves at their defaults.
        /// </summary>
        public bWu.CSX Gm(double coord, double length, bool forward) {
            int index;
            if (!forward) {
                index = 1;
            } else {
                index = 0;
            }
            if (O[index] == null) {
                O[index] = new bO();
            }
            bWu.CSX info = new bWu.CSX(this,coord,length);
            O[index].Add(info);
            return info;
        }
        public void a(double coord) {
            // Each direction loses at most one CSX whose R equals coord exactly; break ends the
            // scan right after RemoveAt, so later matches in that list stay.
            for (int index = 0;index < 2;index++) {
                if (O[index] != null) {
                    for (kM cursor=O[index].B();cursor.x;cursor.X()) {
                        if (((bWu.CSX) cursor.e) .R == coord) {
                            O[index].RemoveAt(cursor);
                            break;
                        }
                    }
                }
            }
        } //end of method removeEstCoordsSpaceInfo
        /// <summary>
        /// Can return null when nothing has been added for that direction.
        /// </summary>
        public bO c(bool forward) {
            int index;
            if (!forward) {
                index = 1;
            } else {
                index = 0;
            }
            return O[index];
        } //end of method getListForDirection
        public void a(bool forward) {
            byD.CGu.O<string, System.IO.TextWriter>(aN.K(808, 858), "____DEBUG_printEstCoordsSpaceInfos()", 934, 994);
            int index;
            if (forward) {
                index = 0;
            } else {
                index = 1;
            }
            if (O[index] == null) {
                byD.CGu.O<string, System.IO.TextWriter>(aN.K(323, 305), JS.nP.B<object, object, object>("  no estimated coords[", index, "] available", 704, 754), 124, 56);
                return;
            }
            aN.K(490, 408).WriteLine("  estimated coords[" + index + "] = " + O[index]);
        } //end of method printEstCoordsSpaceInfos
        [System.Runtime.CompilerServices.SpecialName]
        public bool d() {
            return marked;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void e(bool value) {
            marked = value;
        }
        /// <summary>
        /// Empties the list but keeps it, so d(bool) then returns 0 and Gm(double,double,bool)
        /// reuses it.
        /// </summary>
        public void b(bool forward) {
            int index;
            if (!forward) {
                index = 1;
            } else {
                index = 0;
            }
            if (O[index] != null) {
                O[index].Clear();
            }
        } //end of method clearEstCoordsSpaceInfo
        /// <summary>
        /// Records source as an estimated corner only if its C lies within u()..w() and its span
        /// p..T overlaps z()..q() by more than a touch. For example, with z()=0 and q()=10, a span
        /// 10..12 is skipped while 9..12 is kept.
        /// </summary>
        public void a(bWu.CSn source) {
            if (source.C < u()) {
            } else if (source.C > w()) {
            } else if (source.T <= z()) {
            } else if (source.p >= q()) {
            } else {
                // The corner's span combines the source span with z()..q() through the two
                // helpers; its edge and C come from source.
                double from = iJ.m(z(),source.p,'̱',879);
                double to = Nf.j(q(), source.T, '̂', '̫');
                bWu.CSn corner = null;
                if (h == null) {
                    h = new bO();
                    corner = new bWu.CSn(this,source.m,source.C,from,to);
                    h.Add(corner);
                    // Marks h as created here, which is the only case in which T() clears it.
                    ownsEstimatedCorners = true;
                    return;
                }
                bool done = false;
                bE cell = h.a;
                // Same ordered insertion as in E: ties on C with another edge go after the
                // existing ones, and the same edge at the same C is not added twice.
                while (cell != null && !done) {
                    bWu.CSn current = (bWu.CSn) cell.I;
                    if (current.C < source.C) {
                        cell = h.e(cell);
                    } else if (current.C != source.C) {
                        corner = new bWu.CSn(this,source.m,source.C,from,to);
                        cell = h.A(corner,cell);
                        done = true;
                    } else if (current.m == source.m) {
                        done = true;
                    } else {
                        cell = h.e(cell);
                    }
                }
                if (!done) {
                    corner = new bWu.CSn(this,source.m,source.C,from,to);
                    h.Add(corner);
                }
            }
        } //end of method addEstimatedCorners
        /// <summary>
        /// Reports whether another edge's corner sits exactly at coord with value inside its span,
        /// bounds included. The scan stops at the first larger C, since h is built in ascending C.
        /// Example: a corner of edge A at C=2 spanning 0..4 gives true for value 3, coord 2 and
        /// edge B, but false for edge A or for value 5.
        /// </summary>
        public bool Gm(double value, double coord, PP edge) {
            if (h != null) {
                bool stop = false;
                bool found = false;
                for (kM cursor=h.B();cursor.x && !stop;cursor.X()) {
                    bWu.CSn corner = (bWu.CSn) cursor.e;
                    if (corner.C == coord) {
                        if (corner.m != edge && value >= corner.p && value <= corner.T) {
                            stop = true;
                            found = true;
                        }
                    } else if (corner.C > coord) {
                        stop = true;
                    }
                }
                return found;
            } else {
                return false;
            }
        } //end of method checkEstimatedCorners
        public void T() {
            // A list that a(CSn) did not create is left untouched.
            if (h != null && ownsEstimatedCorners) {
                h.Clear();
            }
        } //end of method clearEstimatedCorners
        /// <summary>
        /// Counts distinct coordinates, because equal coordinates are adjacent in the sorted list.
        /// Starting "last" at z()-1 makes the first entry count. For example, coordinates 2, 2, 5
        /// give 2.
        /// </summary>
        public int NK(Pk first, Pk second) {
            if (o == null) {
                return 0;
            }
            // Any stored count other than -1 is returned without scanning o.
            if (trackCount == -1) {
                int count = 0;
                double last = z() - 1d;
                for (kM cursor=o.B();cursor.x;cursor.X()) {
                    bWu.CSn entry = (bWu.CSn) cursor.e;
                    if (entry.C <= last) {
                        continue;
                    }
                    count ++;
                    last = entry.C;
                }
                return count;
            } else {
                return trackCount;
            }
        } //end of method getOccupiedTrackCount
        /// <summary>
        /// One estimated-coordinate record: R is the coordinate that a(double) matches for removal,
        /// and W is the length given at creation. t and y keep their defaults until a caller sets
        /// them.
        /// </summary>
        internal sealed class CSX {
            public double R;
            public double W;
            public PN t;
            public bool y;
            private readonly bWu owner;
            public CSX(bWu owner, double coord, double length) {
                this.owner=owner;
                R = coord;
                W = length;
            } //end of constructor CombinedEstimatedCoordsSpaceInfo
            public override string ToString() {
                return iJ.g(new object[] { "c=", R, "/l=", W }, 'Ɨ', 457);
            } //end of method toString
        }
        /// <summary>
        /// One entry of o or h. m and the span p..T are fixed, so a span change replaces the whole
        /// entry in Gm(CSn,bG,bG). C changes only through w, which NK(CSn,double) calls while
        /// moving the entry.
        /// </summary>
        internal sealed class CSn {
            public readonly PP m;
            public double C;
            public readonly double p;
            public readonly double T;
            public kJ s;
            private readonly bWu owner;
            public CSn(bWu owner, PP edge, double coord, double from, double to) {
                this.owner=owner;
                m = edge;
                C = coord;
                double upper = iJ.m(from,to,'ň',278);
                p = Nf.j(from,to,'*','\u0003');
                T = upper;
            } //end of constructor CombinedEdgeInCoords
            internal void w(double coord) {
                C = coord;
            } //end of method setCoord
            [System.Runtime.CompilerServices.SpecialName]
            public kJ a() {
                return s;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void a(kJ value) {
                s = value;
            }
            public override string ToString() {
                return iJ.g(new object[] { "[e=", m, "; coord=", C, "; from=", p, "; to=", T, "]" }, '_', 1);
            } //end of method toString
        }
    }
}
