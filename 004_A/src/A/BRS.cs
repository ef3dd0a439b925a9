using System;
namespace A
{
    using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
    internal class BRS
    {
        internal BRS()
        {
        }
        /// <summary>
        /// S is the key under which the constructor gives the sequence graph the id-to-node lookup,
        /// and P is the key for the head/tail flags.
        /// </summary>
        internal static readonly object S = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.ID_2_NODE_DPKEY";

        internal static readonly object P = "y.layout.hierarchic.incremental.GraphBasedSequenceConstraintKeys.HEAD_TAIL_DPKEY";
    }
    internal class ERS : BRS, SKE
    {
        /// <summary>
        /// Not readonly, because K sets it to null, so a second call to K skips the ORS.S step.
        /// </summary>
        private Graph graph;

        private readonly Graph sequenceGraph;

        /// <summary>
        /// GetNode fills this lazily, and the same id object maps to the same node on every later
        /// call.
        /// </summary>
        private readonly VAC idToNode;

        private readonly IEE headTailMap;

        internal ERS(Graph graph)
        {
            this.graph = graph;

            sequenceGraph = new Graph();

            idToNode = new VAC();

            headTailMap = sequenceGraph.XS();

            sequenceGraph.LC(BRS.S, TDC.L(idToNode));

            sequenceGraph.LC(BRS.P, headTailMap);

            // A null graph is allowed; in that case only the sequence graph is set up.
            if (graph != null)
            {
                graph.LC(ORS.S, TDC.L(sequenceGraph));
            }
        }

        public virtual object R
        {
            get
            {
                return sequenceGraph;
            }
        }

        public virtual void K()
        {
            if (graph != null)
            {
                graph.TC(ORS.S);

                graph = null;
            }

            sequenceGraph.TC(BRS.P);

            sequenceGraph.NS();

            sequenceGraph.EC(headTailMap);
        }

        public virtual void F(object reference, object before)
        {
            if (reference == null)
            {
                throw new System.ArgumentException("reference == null");
            }

            if (before == null)
            {
                throw new System.ArgumentException("before == null");
            }

            // The earlier item's node goes first: F passes before then reference, and V passes
            // reference then after, so ZE gets both pairs in earlier-then-later order.
            sequenceGraph.ZE(GetNode(before), GetNode(reference));
        }

        public virtual void V(object reference, object after)
        {
            if (reference == null)
            {
                throw new System.ArgumentException("reference == null");
            }

            if (after == null)
            {
                throw new System.ArgumentException("after == null");
            }

            sequenceGraph.ZE(GetNode(reference), GetNode(after));
        }

        public virtual void I(object item)
        {
            if (item == null)
            {
                throw new System.ArgumentException("null");
            }

            SetHeadTail(GetNode(item), true);
        }

        public virtual void Z(object item)
        {
            if (item == null)
            {
                throw new System.ArgumentException("null");
            }

            SetHeadTail(GetNode(item), false);
        }

        private KSE GetNode(object id)
        {
            // A null result from M means the id has no node yet, so a new one is made and stored.
            KSE node = (KSE)idToNode.M(id);

            if (node == null)
            {
                node = sequenceGraph.IE();

                idToNode.D(id, node);
            }
            return node;
        }

        private void SetHeadTail(KSE node, bool head)
        {
            headTailMap.U(node, head);
        }
    }


}
