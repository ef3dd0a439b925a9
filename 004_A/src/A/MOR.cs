using System;
using System.Collections;

namespace A
{
    /// <summary>
    ///	<p>
    /// This algorithm lays out each connected component of a graph separately with a core layouter
    /// and hands the result of each component to a sequencer.
    /// <p/>
    /// In addition, this algorithm allows to specify a custom comparer for sorting the components
    /// using the <see cref="DP"/> property.
    ///	</p>
    /// </summary>
    public class MOR : ISR
    {
        /// <summary>
        /// The layouter applied to each component.
        /// </summary>
        private ISR layouter;

        /// <summary>
        /// The sequencer that receives the result of each component.
        /// </summary>
        private WIR sequencer;

        /// <summary>
        /// The comparer used for sorting the components.
        /// </summary>
        private System.Collections.IComparer comparer;

        public MOR(ISR R) : this(R, new MIR(), null)
        {
        }

        public MOR(ISR R, WIR L, System.Collections.IComparer S)
        {
            if (R == null)
            {
                throw new System.ArgumentNullException();
            }
            if (L == null)
            {
                throw new System.ArgumentNullException();
            }
            this.comparer = S;
            this.sequencer = L;
            this.layouter = R;
        }

        /// <summary>
        /// Performs the layouting.
        /// </summary>
        /// <param name="R">
        /// the graph to be laid out.
        /// </param>
        /// <param name="L">
        /// passed on to the layouter for each component.
        /// </param>
        /// <param name="S">
        /// output data.
        /// </param>
        public virtual void VC(JCR R, HTR L, ETR S)
        {
            // Reads the properties rather than the fields, so subclass overrides apply.
            ISR coreLayouter = this.XY;
            WIR componentSequencer = this.FP;
            KRR componentIndex = R.XL();

            try
            {
                int componentCount = URR.R((zaldaNia.jalsaTro.Algorithms.Graph) R, componentIndex);
                // A connected graph is passed straight to the layouter, and sorting and hiding are
                // skipped.
                if (componentCount == 1)
                {
                    coreLayouter.VC(R, L, S);
                    return;
                }
                TAR[] components = new TAR[componentCount];
                {
                    for (int i = 0; i < components.Length; i++)
                    {
                        components[i] = new TAR();
                    }
                }
                IRR nodes = R.CA();
                while (nodes.Q)
                {
                    int index = componentIndex.F(nodes.IR);
                    components[index].K(nodes.IR);
                    nodes.P();
                }
                // Sorting happens after filling, so a component's array slot no longer equals its
                // component number. The index of each component is therefore looked up from its
                // first node.
                this.GP(components, componentIndex);
                TDL hider = new TDL(R, componentIndex);
                try
                {
                    for (int j = 0; j < componentCount; j++)
                    {
                        Object component = componentIndex.O(components[j].HA());
                        // Only this component is shown while the layouter and the sequencer run on it.
                        hider.O(component);
                        HTR settings = L.U();
                        coreLayouter.VC(R, settings, S);
                        componentSequencer.L(R, S, settings, L);
                    }
                }
                finally
                {
                    // Unhides the nodes hidden for the last component, also when an exception occurs.
                    hider.P();
                }
            }
            finally
            {
                R.AL(componentIndex);
            }
        }

        /// <summary>
        /// Sorts the array that contains the node lists of the connected components
        /// with the comparer, if one is set.
        /// </summary>
        /// <param name="R">
        /// the array to be sorted.
        /// </param>
        /// <param name="L">
        /// maps each node to the index of its component.
        /// </param>
        protected virtual void GP(TAR[] R, BXR L)
        {
            System.Collections.IComparer componentComparer = this.DP;
            if (componentComparer != null)
            {
                MWR.T(R, componentComparer);
            }
        }

        /// <summary>
        /// Gets or sets a layouter.
        /// </summary>
        /// <value>
        /// a layouter.
        /// </value>
        public virtual ISR XY
        {
            get { return layouter; }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                this.layouter = value;
            }
        }

        /// <summary>
        /// Gets or sets a sequencer.
        /// </summary>
        /// <value>
        /// a sequencer.
        /// </value>
        public virtual WIR FP
        {
            get { return sequencer; }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                this.sequencer = value;
            }
        }

        /// <summary>
        /// Gets or sets the comparer.
        /// </summary>
        /// <value>
        /// the comparer.
        /// </value>
        public virtual IComparer DP
        {
            get { return comparer; }
            set { comparer = value; }
        }
    }
}
