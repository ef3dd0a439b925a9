/*
 * Maps arbitrary node and edge objects to elements of the graph that the layouter's ac() returns,
 * and from there to the layout graph's per-element records. a fetches that graph, while Qf(object)
 * and n translate objects through fG and ff. The typed Qf overloads go on to jr and jb, and bK/bD
 * choose between using a YM or YE directly and translating it. When ac() returns null the
 * translating lookups return null, and a null argument throws ArgumentNullException.
 */
using System;

namespace K
{
    internal sealed class oEp : oEi
    {
        public oEp(oki layouter)
        {
            cgv = layouter;
        }

        public tx a()
        {
            // ac() is queried on each call, so the result follows whatever graph the layouter
            // currently holds.
            oEx layoutGraph = cgv.ac();
            if (layoutGraph == null)
            {
                return null;
            }
            else
            {
                return (tx) (object) layoutGraph.@do();
            }
        }

        public YM Qf(object node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("Node must not be null");
            }

            tx graph = a();
            if (graph != null)
            {
                return graph.fG(node);
            }
            else
            {
                return null;
            }
        }

        public YE n(object edge)
        {
            if (edge == null)
            {
                throw new ArgumentNullException("Edge must not be null");
            }

            tx graph = a();
            if (graph != null)
            {
                return graph.ff(edge);
            }
            else
            {
                return null;
            }
        }

        public okB Qf(YM node)
        {
            // The cast to object selects the Qf(object) overload. Without it, the call would bind
            // to this method again and recurse.
            YM original = Qf((object) node);
            // The translated element must have a non-null R before jr is asked for its record. A
            // NullReferenceException raised by jr is reported as null.
            if (original != null && original.R != null)
            {
                oEx layoutGraph = cgv.ac();
                try
                {
                    return layoutGraph.jr(original);
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public oES Qf(YE edge)
        {
            YE original = n(edge);
            if (original != null && original.j != null)
            {
                oEx layoutGraph = cgv.ac();
                try
                {
                    return layoutGraph.jb(original);
                }
                catch (NullReferenceException)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public override okf.alx bD(okf layoutGraph, object edge)
        {
            YE original;
            // An edge whose j is the current graph is used as is, and any other object is
            // translated through n.
            if (edge is YE && (object) ((YE) edge).j == (object) a())
            {
                original = (YE) edge;
            }
            else
            {
                original = n(edge);
            }
            if (original == null)
            {
                return null;
            }
            return layoutGraph.jw(original);
        }

        public override okf.alp bK(okf layoutGraph, object node)
        {
            YM original;
            // Nodes follow the same rule as edges in bD: only a YM whose R is the current graph
            // skips translation.
            if (!(node is YM))
            {
                original = Qf(node);
            }
            else if ((object) ((YM) node).R == (object) a())
            {
                original = (YM) node;
            }
            else
            {
                original = Qf(node);
            }

            if (original != null)
            {
                return layoutGraph.jw(original);
            }
            else
            {
                return null;
            }
        }
    }
}
