/*
 * An edge group. It keeps its edges in the list R, mirrored into the array byh, and holds three
 * integer fields, of which byi is set by both constructors.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;
using TextWriter = System.IO.TextWriter;

namespace b {
    internal sealed partial class Yfb {
        public Yh[] byh;
        public Int32 byi;
        public Int32 v;
        public Int32 byj;
        
        public Yfb(Int32 value)
        {
            R = new RU();
            byi = value;
        }
        
        /// <summary>
        /// After this constructor byh holds the single edge. The int-only constructor leaves byh
        /// null until b(Yh) adds an edge.
        /// </summary>
        public Yfb(Yh edge, Int32 value)
        {
            R = new RU();
            byi = value;
            R.Add(edge);
            byh = (Yh[]) R.R(new Yh[1]);
        }
        
        public Int32 b ()
        {
            return byi;
        }
        
        public void a (Int32 value)
        {
            byi = value;
        }
        
        public void b (Yh edge)
        {
            R.Add(edge);
            // byh is rebuilt from R after every add, so the array and the list stay in step.
            byh = (Yh[]) R.R(new Yh[R.C]);
        }
        
        public Rq d ()
        {
            return R.A();
        }
        
        public Yh[] a ()
        {
            return byh;
        }
        
        public Int32 c ()
        {
            return v;
        }
        
        public void b (Int32 value)
        {
            v = value;
        }
        
        /// <summary>
        /// Returns the other edge of a pair: byh[0] unless that is the given edge, in which case
        /// byh[1]. That second case needs at least two edges.
        /// </summary>
        public Yh a (Yh edge)
        {
            return (byh [0] != edge) ? byh [0] : byh [1];
        }
    }
}
