/*
 * Tracks where the center of an item of a given size may go: an allowed area inside I, and
 * obstacle cells built from X, both in grid units of cellSize. Q(size, cellSize) fills area and G,
 * so it must run before a(point), Q() and w() give meaningful answers. a(point) rejects points in
 * any G cell and, when useArea is on, points outside area.
 */
namespace E
{
    using Hor = pNO;
    using FN = Fl;
    using System;
    
    
    internal sealed partial class Hqo
    {
        
        public Hj I;
        
        public bool s;
        
        private Hj area;
        
        private bool useArea;
        
        [System.Runtime.CompilerServices.SpecialName()]
        public bool b()
        {
            return this.useArea;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public void a(bool value)
        {
            this.useArea = value;
        }
        
        internal void Q(Hj size, double cellSize)
        {
            double halfWidth = ((He)size).B / 2;
            double halfHeight = size.H / 2;
            if (this.I != null)
            {
                if ((((He)size).B <= ((He)this.I).B) 
                            && (size.H <= this.I.H))
                {
                    Hj inner = new Hj(this.I.M + halfWidth, this.I.b_ + halfHeight, ((He)this.I).B - ((He)size).B, this.I.H - size.H);
                    this.area = L(inner, cellSize, false);
                }
                else if (((He)size).B <= ((He)this.I).B)
                {
                    Hj bottom = new Hj(this.I.M + halfWidth, this.I.b_ + this.I.H / 2, ((He)this.I).B - ((He)size).B, 0);
                    this.area = L(bottom, cellSize, false);
                }
                else if (size.H <= this.I.H)
                {
                    Hj center = new Hj(this.I.M + ((He)this.I).B / 2, this.I.b_ + halfHeight, 0, this.I.H - size.H);
                    this.area = L(center, cellSize, false);
                }
                else
                {
                    this.area = null;
                }
            }
            if (this.X != null)
            {
                for (HI cursor = this.X.f(); cursor.m; cursor.J())
                {
                    Hj obstacle = ((Hj)(cursor.G));
                    // Each obstacle grows by half the size on every side, so a center outside the
                    // enlarged cell keeps the item clear of that obstacle.
                    Hj enlarged = new Hj(obstacle.M - halfWidth, obstacle.b_ - halfHeight, ((He)obstacle).B + ((He)size).B, obstacle.H + size.H);
                    this.G.Add(L(enlarged, cellSize, true));
                }
            }
        }
        
        /// <summary>
        /// Converts a rectangle into grid cells by dividing by cellSize. Enlarged rectangles gain
        /// one cell in width and height; the others lose one, but keep at least one. A null
        /// rectangle stays null.
        /// </summary>
        internal static Hj L(Hj rect, double cellSize, bool enlarge)
        {
            if (rect == null)
            {
                return null;
            }
            else if (enlarge)
            {
                return new Hj(((double)(SC.Eb(Hor.pOp.B((rect.U / cellSize), '̵', 859)))), ((double)(SC.Eb(Hor.pOp.B((rect.cn / cellSize), 'ɫ', 517)))), ((double)((SC.Eb(FN.K((rect.s / cellSize), 180, 244)) + 1))), ((double)((SC.Eb(FN.K((rect.x / cellSize), 740, 676)) + 1))));
            }
            else
            {
                return new Hj(((double)(SC.Eb(FN.K((rect.U / cellSize), 303, 367)))), ((double)(SC.Eb(FN.K((rect.cn / cellSize), 726, 662)))), ((double)(System.Math.Max(1, (SC.Eb(Hor.pOp.B((rect.s / cellSize), 'ª', 196)) - 1)))), ((double)(System.Math.Max(1, (SC.Eb(System.Math.Floor((rect.x / cellSize))) - 1)))));
            }
        }
        
        internal bool Q()
        {
            return ((this.I != null) 
                        && (this.area == null));
        }
        
        internal int w()
        {
            // Value built from the area's squared width plus squared height; int.MaxValue when
            // there is no area.
            if ((this.area != null))
            {
                return SC.Eb(FN.K(HHM.n(((((He)this.area).B * ((He)this.area).B) 
                                + (this.area.H * this.area.H)), 332, 317), 20, 84));
            }
            else
            {
                return int.MaxValue;
            }
        }
        
        internal bool a(Ha point)
        {
            if (this.G != null)
            {
                for (HI cursor = this.G.f(); cursor.m; cursor.J())
                {
                    Hj cell = ((Hj)(cursor.G));
                    if (Contains(cell, point))
                    {
                        return false;
                    }
                }
            }
            if ((this.b() 
                        && (this.area != null)))
            {
                return Contains(this.area, point);
            }
            return true;
        }
        
        private static bool Contains(Hj rect, Ha point)
        {
            // Both edges of the rectangle count as inside.
            if ((point.O >= rect.U) 
                        && ((point.O - rect.U) <= rect.s))
            {
                return ((point.l >= rect.cn) 
                            && ((point.l - rect.cn) <= rect.x));
            }
            return false;
        }
        
        public Hqo()
        {
            this.useArea = true;
            this.I = null;
            this.X = new ai();
            this.G = new ai();
            this.area = null;
        }
    }
}
