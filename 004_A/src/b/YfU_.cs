/*
 * A list of edges W together with two numbers: a count and an optional limit that starts at 10.
 * Edges are added one at a time and read back through Y's cursor. ToString writes the edges
 * separated by spaces and then the count and limit.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;
using TextWriter = System.IO.TextWriter;

namespace b {
    internal sealed partial class YfU {
        public System.Int32? b ()
        {
            return limit;
        }
        
        public void a (System.Int32? value)
        {
            limit = value;
        }
        public Int32 a ()
        {
            return count;
        }
        
        public void a (Int32 value)
        {
            count = value;
        }
        
        public void a (Yh edge)
        {
            W.Add(edge);
        }
        
        private Int32 count;
        private System.Int32? limit;
        
        public Rq Y ()
        {
            return W.A();
        }
        
        public Int32 p ()
        {
            // Two less than the number of stored edges. For example, 5 edges give 3, and fewer
            // than 2 edges give a negative number.
            return W.C - 2;
        }
        
        public YfU ()
        {
            limit = new System.Int32?(10);
            W = new RU();
        }
        
        public override System.String ToString ()
        {
            System.String text = System.String.Empty;
            Rq edges = Y();
            while (edges.h) {
                text = Gx.H<object, object, object>(text, edges.S, " ", 71, 8);
                edges.G();
            }
            text = EY.t(new object[] { text, "=", count, "[", limit, "]" }, 915, 940);
            return text;
        }
    }
}
