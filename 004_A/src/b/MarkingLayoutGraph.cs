/*
 * Adds a boolean mark to DwS in two ways. Dz items keep it in the MarkableData object that the sW
 * override supplies, and wG nodes count as marked when their base uT value is 3.
 */
namespace B
{
    using zaldaNia.jalsaTro.Algorithms;

    internal sealed class MarkingLayoutGraph : DwS
    {
        public MarkingLayoutGraph(Graph b) : base(b) { }

        public bool IsMarked(Dz b)
        {
            return ((MarkableData)xG(b)).IsMarked();
        }

        public void Mark(Dz b)
        {
            ((MarkableData)xG(b)).SetMarked(true);
        }

        /// <summary>
        /// IsMarked and Mark for Dz cast xG's result to MarkableData, so the objects supplied here
        /// must stay of that type.
        /// </summary>
        protected override Vpb sW()
        {
            return new MarkableData(this);
        }

        public bool IsMarked(wG b)
        {
            // Any other value reads as unmarked. Mark writes 3, and nothing here clears it.
            return uT(b) == 3;
        }

        public void Mark(wG b)
        {
            vT(b, 3);
        }

        public sealed class MarkableData : Vpb
        {
            readonly MarkingLayoutGraph owner;
            bool marked;

            [System.Runtime.CompilerServices.SpecialName]
            public bool IsMarked()
            {
                return this.marked;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void SetMarked(bool f)
            {
                this.marked = f;
            }

            internal MarkableData(MarkingLayoutGraph f) : base(f)
            {
                this.owner = f;
            }
        }
    }
}
