/*
 * Attach stores the graph and walks every node of graph.p(). Each node that passes graph.Qe is
 * resized on the canvas and has values from its range arrays folded into score. Level is then
 * fixed at 2. The other members return that stored level or score, or defer to graph.Qe, so Attach
 * must run before any of them reads the graph field.
 */
using System;

namespace DualGraphs
{
    internal sealed class ModelNode : NodeBase
    {
        private Graph graph;
        private int level;
        private int size;
        private int score;

        /// <summary>
        /// size is the base dimension for accepted nodes, which get 1.5 times it on each axis; for
        /// example, size 20 gives 30 by 30.
        /// </summary>
        public ModelNode(int size)
        {
            this.size = size;
        }

        public bool IsDirty()
        {
            return false;
        }

        public void Attach(Graph graph)
        {
            Log.a(this, "Kandinsky Node Model !");
            this.graph = graph;
            // score restarts at 1 on every Attach, so calling it again does not add to an earlier
            // total.
            this.score = 1;
            // The cast throws InvalidCastException if graph.p() is not a Canvas.
            Canvas canvas = (Canvas)graph.p();
            for (NodeIterator cursor = graph.p().Eu(); cursor.r; cursor.e())
            {
                Node node = cursor.c;
                // Nodes rejected here are neither resized nor counted in score.
                if (!graph.Qe(node))
                {
                    continue;
                }
                canvas.o(node, this.size * 1.5, this.size * 1.5);
                // The array must have at least four rows, each with at least three entries,
                // because entries [0] and [2] of rows 0 to 3 are read.
                int[][] ranges = graph.Qa(node);
                this.score = RangeMath.u(this.score, ranges[0][0], 899, 912);
                this.score = RangeMath.u(this.score, ranges[1][0], 33, 50);
                this.score = RangeMath.u(this.score, ranges[2][0], 548, 567);
                this.score = RangeMath.u(this.score, ranges[3][0], 175, 188);
                this.score = RangeMath.u(this.score, ranges[0][2], 889, 874);
                this.score = RangeMath.u(this.score, ranges[1][2], 653, 670);
                this.score = RangeMath.u(this.score, ranges[2][2], 801, 818);
                this.score = Math.Max(this.score, ranges[3][2]);
            }
            // level stays 0 until this runs.
            this.level = 2;
        }

        public bool CanEnter(Node node)
        {
            return this.graph.Qe(node);
        }

        public int GetLevel(Node node)
        {
            return this.level;
        }

        public int GetPriority(Node node)
        {
            return this.level;
        }

        public bool CanTraverse(Node node)
        {
            return this.CanEnter(node);
        }

        /// <summary>
        /// For example, a score of 5 gives 10.0.
        /// </summary>
        public double ComputeScore()
        {
            return 2 * this.score;
        }

        public int GetSlotCount()
        {
            return 2;
        }

        public bool AllowsSplit()
        {
            return true;
        }

        public int GetScore(Node node)
        {
            return this.score;
        }

        public int GetCost(Node node)
        {
            return this.score;
        }

        public void Reset()
        {
        }
    }
}
