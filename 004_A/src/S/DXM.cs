/*
 * Tracks where a box's center may be placed, on a grid of cells of size minPageSize. L turns the
 * container O into freeArea, the set of allowed centers, and turns each rectangle in E into a
 * blocked area in v. The methods a, L() and D then read what L last stored.
 */
namespace S
{
    internal sealed partial class DXM
    {
        public Da O;
        public bool r;
        /// <summary>
        /// Allowed-center area in grid cells; null means there is none.
        /// </summary>
        private Da freeArea;
        private bool useFreeArea = true;

        [System.Runtime.CompilerServices.SpecialName]
        public bool b()
        {
            return useFreeArea;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool value)
        {
            useFreeArea = value;
        }

        internal void L(Da boundingBox, double minPageSize)
        {
            double halfWidth = ((Dy) boundingBox).L / 2;
            double halfHeight = ((Dy) boundingBox).D / 2;
            if (O != null)
            {
                bool fitsWidth = ((Dy) boundingBox).L <= ((Dy) O).L;
                bool fitsHeight = ((Dy) boundingBox).D <= ((Dy) O).D;
                if (fitsWidth && fitsHeight)
                {
                    // Shrinking O by the box size and offsetting by half of it gives the centers
                    // that keep the box inside O. Example: O at (0,0) sized 100x80 with a 40x20
                    // box gives (20,10) sized 60x60.
                    Da d = new Da(O.c_ + halfWidth, O.D + halfHeight, ((Dy) O).L - ((Dy) boundingBox).L, ((Dy) O).D - ((Dy) boundingBox).D);
                    freeArea = H(d, minPageSize, false);
                }
                else if (fitsWidth)
                {
                    // The box fits only across, so its center can move along a zero-height strip
                    // at O's vertical middle.
                    Da o = new Da(O.c_ + halfWidth, O.D + ((Dy) O).D / 2, ((Dy) O).L - ((Dy) boundingBox).L, 0);
                    freeArea = H(o, minPageSize, false);
                }
                else if (fitsHeight)
                {
                    // Mirror case: only the height fits, so centers lie on a zero-width strip at
                    // O's horizontal middle.
                    Da o = new Da(O.c_ + ((Dy) O).L / 2, O.D + halfHeight, 0, ((Dy) O).D - ((Dy) boundingBox).D);
                    freeArea = H(o, minPageSize, false);
                }
                else
                {
                    freeArea = null;
                }
            }

            // If O is null, freeArea keeps its previous value. Each E rectangle is grown by half
            // the box on every side, so any center inside the grown area would overlap the
            // rectangle. Its grid cells are then added to v.
            if (E != null)
            {
                Df H = E.H();
                while (H.L)
                {
                    Da r = (Da) H.N;
                    Da i = new Da(r.c_ - halfWidth, r.D - halfHeight, ((Dy) r).L + ((Dy) boundingBox).L, ((Dy) r).D + ((Dy) boundingBox).D);
                    v.Add(this.H(i, minPageSize, true));
                    H.h();
                }
            }
        }

        /// <summary>
        /// Converts box to grid cells by dividing by minPageSize. The expand path adds one cell to
        /// each extent, while the other path subtracts one and keeps at least 1, so blocked areas
        /// grow and free areas shrink. A null box gives null.
        /// </summary>
        internal static Da H(Da box, double minPageSize, bool expand)
        {
            if (box == null)
            {
                return null;
            }

            if (expand)
            {
                return new Da(eC.De(Pn.I(box.cy / minPageSize, 454, 'Ʀ')), eC.De(Pn.I(box.N / minPageSize, 979, 'γ')), eC.De(DKX.NFt.H(box.dn / minPageSize, 467, 'Ǟ')) + 1, eC.De(DKX.NFt.H(box.dr / minPageSize, 47, '"')) + 1);
            }

            return new Da(eC.De(DKX.NFt.H(box.cy / minPageSize, 494, 'ǣ')), eC.De(DKX.NFt.H(box.N / minPageSize, 852, '͙')), System.Math.Max(1, eC.De(Pn.I(box.dn / minPageSize, 28, '|')) - 1), System.Math.Max(1, eC.De(System.Math.Floor(box.dr / minPageSize)) - 1));
        }

        /// <summary>
        /// True when O is set but freeArea is null, which L produces when the box fits O in neither
        /// direction.
        /// </summary>
        internal bool L()
        {
            return O != null && freeArea == null;
        }

        internal int D()
        {
            // Returns int.MaxValue when there is no free area; otherwise the value is derived from
            // the sum of freeArea's squared width and height.
            if (freeArea == null)
            {
                return int.MaxValue;
            }

            return eC.De(DKX.NFt.H(aL.S(((Dy) freeArea).L * ((Dy) freeArea).L + ((Dy) freeArea).D * ((Dy) freeArea).D, 798, 890), 670, 'ʓ'));
        }

        internal bool a(DR p)
        {
            // A point inside any blocked box of v is rejected first. Only after that, and only if
            // useFreeArea is on, must the point also lie in freeArea.
            if (v != null)
            {
                Df e = v.H();
                while (e.L)
                {
                    Da box = (Da) e.N;
                    if (Contains(box, p))
                    {
                        return false;
                    }

                    e.h();
                }
            }

            if (b() && freeArea != null)
            {
                return Contains(freeArea, p);
            }

            return true;
        }

        private static bool Contains(Da box, DR p)
        {
            // Bounds are inclusive: a box with cy 10 and dn 5 accepts S from 10 to 15.
            if (p.S >= box.cy && p.S - box.cy <= box.dn)
            {
                return p.J >= box.N && p.J - box.N <= box.dr;
            }
            return false;
        }

        public DXM()
        {
            O = null;
            E = new DX();
            v = new DX();
            freeArea = null;
        }
    }
}
