/*
 * Extends Hoj with a marked flag per edge, held in the EdgeData objects that IP supplies, and with
 * a node mark stored as the sy value 3.
 */
namespace E
{
    internal sealed class HoT : Hoj
    {
        public HoT(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
        {
        }

        public bool a(HZ edge)
        {
            // The cast throws InvalidCastException unless sc returns the EdgeData made by IP.
            return ((HoT.EdgeData)sc(edge)).IsMarked();
        }

        public void Jg(HZ edge)
        {
            ((HoT.EdgeData)sc(edge)).SetMarked(true);
        }

        protected override Hoj.pOG IP()
        {
            return new HoT.EdgeData(this);
        }

        public bool a(SN node)
        {
            // Jg(SN) stores 3 through Fc, so a node reads as marked after that call.
            return sy(node) == 3;
        }

        public void Jg(SN node)
        {
            Fc(node, 3);
        }


        public sealed class EdgeData : Hoj.pOG
        {
            private bool marked;

            private readonly HoT owner;

            public bool IsMarked()
            {
                return marked;
            }

            public void SetMarked(bool value)
            {
                marked = value;
            }

            internal EdgeData(HoT owner) : base(owner)
            {
                this.owner = owner;
            }
        }
    }
}
