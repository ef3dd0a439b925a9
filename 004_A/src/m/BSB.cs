/*
 * Records an edge sequence together with an integer cost and a nullable limit that starts at 10,
 * and renders all three as one line of text.
 */
using M;
namespace M
{
    internal sealed partial class BSB
    {
        private int cost;
        private int? limit;
        public BSB()
        {
            limit = 10;
            I = new rK();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int? b()
        {
            return limit;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int? value)
        {
            limit = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int a()
        {
            return cost;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(int value)
        {
            cost = value;
        }

        public void a(Bz edge)
        {
            I.Add(edge);
        }

        public rB G()
        {
            return I.m();
        }

        /// <summary>
        /// Returns the edge count minus two, so 5 edges give 3 and fewer than two edges give a
        /// negative result.
        /// </summary>
        public int S()
        {
            return I.l - 2;
        }

        public override string ToString()
        {
            string text = string.Empty;
            rB edges = G();

            // Edges are added to the text in G()'s order, before the cost and limit parts.
            while (edges.I)
            {
                text = Fd.N<object, object, object>(text, edges.x, " ", 't', '?');

                edges.X();
            }

            // After the edges come "=", the cost, "[", the limit and "]", and pI.W joins all six
            // parts.
            object[] parts = new object[6];
            parts[0] = text;
            parts[1] = "=";
            parts[2] = cost;
            parts[3] = "[";
            parts[4] = limit;
            parts[5] = "]";
            text = pI.W(parts, 'Ρ', 979);

            return text;
        }
    }
}
