/*
 * Holds a rectangle of allowed positions inside Bounds and a list of enlarged obstacles, both
 * converted to grid cells, and tests points against them. ComputeTargetArea sets these for a given
 * item size, so it runs before Accepts, IsBlocked or GetTargetDiagonal give answers for that size.
 * Accepts refuses points in any rectangle of t and, while restrictToTarget is set, points outside
 * target.
 */
using System;

namespace i
{
    internal sealed partial class PlacementArea
    {
        /// <summary>
        /// True by default, so Accepts limits points to target whenever one exists.
        /// </summary>
        private bool restrictToTarget = true;
        public Lk Bounds = null;
        private Lk target;

        public PlacementArea()
        {
            C = new LF();
            t = new LF();
            target = null;
        }

        public bool Marked;

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetRestrictToTarget()
        {
            return restrictToTarget;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetRestrictToTarget(bool value)
        {
            restrictToTarget = value;
        }

        /// <summary>
        /// The target shrinks Bounds by half the size on every side: Bounds at x 0 with width 100
        /// and a size width of 20 give x 10 with width 80. A size too tall leaves a zero-height
        /// line through Bounds' vertical middle. A size too wide leaves a zero-width line through
        /// its horizontal middle. A size too big both ways leaves no target. With Bounds null, the
        /// earlier target stays.
        /// </summary>
        internal void ComputeTargetArea(Lk size, double gridSize)
        {
            double halfWidth = ((LP)size).r / 2;
            double halfHeight = size.d / 2;
            if (Bounds != null)
            {
                if (((LP)size).r <= ((LP)Bounds).r)
                {
                    if (size.d <= Bounds.d)
                    {
                        Lk inner = new Lk(Bounds.m + halfWidth, Bounds.R + halfHeight, ((LP)Bounds).r - ((LP)size).r, Bounds.d - size.d);

                        target = ToGrid(inner, gridSize, false);
                    }
                    else
                    {
                        Lk bottomLine = new Lk(Bounds.m + halfWidth, Bounds.R + Bounds.d / 2, ((LP)Bounds).r - ((LP)size).r, 0);

                        target = ToGrid(bottomLine, gridSize, false);
                    }
                }
                else if (size.d <= Bounds.d)
                {
                    Lk centerLine = new Lk(Bounds.m + ((LP)Bounds).r / 2, Bounds.R + halfHeight, 0, Bounds.d - size.d);

                    target = ToGrid(centerLine, gridSize, false);
                }
                else
                {
                    target = null;
                }
            }

            // Each obstacle grows by half the size on every side and is appended to t. t is not
            // cleared first, so rectangles from earlier calls remain.
            if (C != null)
            {
                LY cursor = C.p();
                while (cursor.D)
                {
                    Lk obstacle = ((Lk) (cursor.X));
                    Lk enlarged = new Lk(obstacle.m - halfWidth, obstacle.R - halfHeight, ((LP)obstacle).r + ((LP)size).r, obstacle.d + size.d);
                    t.Add(ToGrid(enlarged, gridSize, true));
                    cursor.Ph();
                }
            }
        }

        /// <summary>
        /// Divides by gridSize. The enlarged form adds one cell to width and height. The other form
        /// removes one cell but keeps at least 1. A null area gives null.
        /// </summary>
        internal static Lk ToGrid(Lk area, double gridSize, bool enlarge)
        {
            if (area != null)
            {
                if (enlarge)
                {
                    return new Lk(NP.Fk(eL.u(area.u / gridSize, 413, 'Ƿ')), NP.Fk(eL.u(area.G / gridSize, 66, '(')), NP.Fk(Lwc.Y(((LP)area).S / gridSize, 292, 375)) + 1, NP.Fk(Lwc.Y(area.t / gridSize, 85, 6)) + 1);
                }
                else
                {
                    return new Lk(NP.Fk(Lwc.Y(area.u / gridSize, 618, 569)), NP.Fk(Lwc.Y(area.G / gridSize, 419, 496)), Math.Max(1, NP.Fk(eL.u(((LP)area).S / gridSize, 723, 'ʹ')) - 1), Math.Max(1, NP.Fk(Math.Floor(area.t / gridSize)) - 1));
                }
            }

            return null;
        }

        /// <summary>
        /// True only when Bounds is set but no target could be formed for the last size.
        /// </summary>
        internal bool IsBlocked()
        {
            return Bounds != null && target == null;
        }

        /// <summary>
        /// Passes r*r + d*d of target on: 9 + 16 = 25 for r 3 and d 4. Without a target it returns
        /// int.MaxValue, so any real value compares lower.
        /// </summary>
        internal int GetTargetDiagonal()
        {
            if (target != null)
            {
                return NP.Fk(Lwc.Y(eT.i(((LP)target).r * ((LP)target).r + target.d * target.d, 'Ƒ', 460), 201, 154));
            }

            return int.MaxValue;
        }

        /// <summary>
        /// t is checked first, so a point inside an enlarged obstacle is refused even when it lies
        /// inside target.
        /// </summary>
        internal bool Accepts(LO point)
        {
            if (t != null)
            {
                LY cursor = t.p();
                while (cursor.D)
                {
                    Lk blocked = ((Lk) (cursor.X));
                    if (Contains(blocked, point))
                    {
                        return false;
                    }

                    cursor.Ph();
                }
            }

            if (GetRestrictToTarget() && target != null)
            {
                return Contains(target, point);
            }

            return true;
        }

        /// <summary>
        /// Both edges are inclusive: with u 2 and S 3, bc values from 2 to 5 pass.
        /// </summary>
        private static bool Contains(Lk area, LO point)
        {
            if (point.bc >= area.u)
            {
                if (point.bc - area.u <= ((LP)area).S)
                {
                    if (point.bi >= area.G)
                    {
                        return point.bi - area.G <= area.t;
                    }
                }
            }

            return false;
        }
    }
}
