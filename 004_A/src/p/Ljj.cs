/*
 * Keeps graph nodes in an LLj priority queue and remembers each node's queue handle in a node map.
 * This lets a queued node be reprioritised, read or removed by node alone. The map holds a
 * non-null handle exactly for nodes added by mZ and not yet taken by Dr, i or Dc, and Pw tests
 * that.
 */
namespace p
{
    public class Ljj : LjA
    {
        private LLj queue;
        private ny handles;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;

        /// <summary>
        /// The default handle map comes from gU.T over an array of graph.e slots, the same count
        /// that sizes the queue.
        /// </summary>
        public Ljj(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer comparer) : this(graph, comparer, gU.T(new LLj.TFU[graph.e]))
        {
        }

        public Ljj(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer comparer, ny handleMap)
        {
            this.graph = graph;
            queue = new LLj(graph.e, comparer);
            handles = handleMap;
        }

        public virtual void mZ(nD node, object priority)
        {
            LLj.TFU handle = queue.cu((object)node, priority);
            handles.n((object)node, (object)handle);
        }

        public virtual void DK(nD node, object priority)
        {
            queue.R((LLj.TFU)handles.n((object)node), priority);
        }

        public virtual void b(nD node, object priority)
        {
            queue.ca((LLj.TFU)handles.n((object)node), priority);
        }

        public virtual void A(nD node, object priority)
        {
            queue.cu((LLj.TFU)handles.n((object)node), priority);
        }

        /// <summary>
        /// Takes the front handle, removes it, and clears the node's map entry so Pw becomes false.
        /// </summary>
        public virtual nD Dr()
        {
            LLj.TFU handle = queue.i();
            queue.p(handle);
            nD node = (nD)handle.P;
            handles.n((object)node, (object)null);
            return node;
        }

        public virtual nD s
        {
            get
            {
                return (nD)queue.i().P;
            }
        }

        public virtual object n
        {
            get
            {
                return queue.i().D;
            }
        }

        public virtual void i(nD node)
        {
            queue.p((LLj.TFU)handles.n((object)node));
            handles.n((object)node, (object)null);
        }

        /// <summary>
        /// Nulls each stored handle before queue.T clears the queue, keeping Pw false for every
        /// node.
        /// </summary>
        public virtual void Dc()
        {
            for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s())
            {
                if (Pw(nodes.u))
                {
                    handles.n((object)nodes.u, (object)null);
                }
            }

            queue.T();
        }

        public virtual bool Pw(nD node)
        {
            return !(handles.n((object)node) == null);
        }

        public virtual bool T
        {
            get
            {
                return queue.a();
            }
        }

        public virtual int Dm()
        {
            return queue.U();
        }

        /// <summary>
        /// For a node with no handle the cast yields null, and reading D throws
        /// NullReferenceException.
        /// </summary>
        public virtual object Pf(nD node)
        {
            return ((LLj.TFU)handles.n((object)node)).D;
        }
    }
}
