using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary> Energy model that updates the nodes and randomly reorders the sequence in which they are processed. </summary>
    internal sealed class NodeReorderingEnergyModel : cMy
    {
        // Array of nodes. 
        private Mi[] nodes;

        // The run the node array was prepared for. 
        private int preparedRun;

        // True if the breadth first strategy is active, false if depth first is active. 
        private bool breadthFirst;

        // The distance within which nodes are swapped. 
        private int stride;

        // Buffer for the energy calculation. 
        private cNA energyBuffer;

        // Buffer for the force calculation. 
        private cNA forceBuffer;

        internal NodeReorderingEnergyModel() : this(false)
        {
        }

        private double threshold = 0.25;

        internal NodeReorderingEnergyModel(bool breadthFirst)
        {
            energyBuffer = new cMc();
            forceBuffer = new cMc();
            this.breadthFirst = breadthFirst;
        }

        public double GetThreshold()
        {
            return threshold;
        }

        public void SetThreshold(double value)
        {
            threshold = value;
        }

        //true if BFS, false if DFS
        public bool IsBreadthFirst()
        {
            return breadthFirst;
        }

        public void SetBreadthFirst(bool value)
        {
            breadthFirst = value;
        }

		/// <summary>
		/// Clearing the array forces PrepareNodes to run on the next pass.
		/// </summary>
		public override void An()
		{
			nodes = null;
            preparedRun = -1;
        }

        public override void hA(cND context)
        {
            cNk model = context.l();
            // The array is rebuilt whenever the model's de value differs from the one it was
            // prepared for.
            if (nodes == null || preparedRun != model.de())
            {
                nodes = PrepareNodes(model);
            }
            for (int index = 0; index < nodes.Length; index++)
            {
                cNk.LQi layout = model.Wv(nodes[index]);
                if (layout.h9() != 1d)
                {
                    UpdateNode(layout, context);
                    Reorder(index, layout, context);
                }
                else
                {
                    // Nodes with an h9 value of 1 are reset and only get their energy recomputed.
                    // They are not moved or reordered.
                    layout.G();
                    layout.e(u.Co(layout, context));
                }
            }
        }

        private void Reorder(int index, cNl layout, cND context)
        {
            double limit = context.d().dp();
            double value = layout.h6();

            if (breadthFirst)
            {
                // A node whose value is above limit * (2 - threshold) is swapped one stride
                // further ahead. With the default threshold of 0.25 this happens above 1.75 *
                // limit.
                if (value > limit * (2 - threshold))
                {
                    Swap(index, (index + stride + 1) % nodes.Length);
                }
                // The random swap only happens with more than two nodes and on a draw of 1 from
                // context.j().B(0, 2). The indices are wrapped by the array length.
                if (nodes.Length > 2)
                {
                    if (context.j().B(0, 2) == 1)
                    {
                        Swap(context.j().B(index + 1, index + stride) % nodes.Length, context.j().B(index + 1, index + stride) % nodes.Length);
                    }

                }

            }
            else
            {
                // Without the breadth first strategy, the node is swapped with an index drawn from
                // context.j().bb(index + 1).
                Swap(index, context.j().bb(index + 1));
            }
        }

        protected void UpdateNode(cNk.LQi layout, cND context)
        {
            layout.G();
            for (int index = 0; index < bsj.X; index++)
            {
                cNi calculator = (cNi)bsj.s(index);
                // The force buffer is reset before each calculator, so results do not carry over
                // from one calculator to the next.
                forceBuffer.CF();
                BeforeCalculation(layout);
                layout.d(calculator.vv(layout, context, forceBuffer));
                AfterCalculation(calculator);
            }
            layout.e(u.Co(layout, context));
            energyBuffer.CF();
            bsk.vd(layout, context, energyBuffer);
        }

        private Mi[] PrepareNodes(cNk model)
        {
            preparedRun = model.de();
            // The stride is about a third of the node count plus one. For example, 10 nodes give a
            // stride of 4.
            stride = ((Graph)model.@do()).H / 3 + 1;
            return model.@do().RI();
        }

        //template methods
        protected void BeforeCalculation(cNk.LQi layout)
        {
        }

        protected void AfterCalculation(cNi calculator)
        {
        }


        /// <summary> swaps the node at the first index with the one at the second.</summary>
        private void Swap(int first, int second)
        {
            // Swapping an index with itself is skipped.
            if (first != second)
            {
                Mi node = nodes[second];
                nodes[second] = nodes[first];
                nodes[first] = node;
            }
        }

    }
}
