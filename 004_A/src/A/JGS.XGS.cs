/*
 * Groups a run of edges with an int number and a nullable distance that starts at 10. S(ABE)
 * appends an edge and L iterates over the edges. T returns the edge count minus two. For a segment
 * built by WGS, that is the number of edges between its two bounding edges; it is negative when
 * there are fewer than two edges.
 */
namespace A
{
    using System;

    internal class XGS
    {
        private UBE edges;
        private int number;
        private System.Nullable<int> distance;

        public XGS()
        {
            distance = new System.Nullable<int> (10);
            edges = new UBE();
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual System.Nullable<int> P()
        {
            return distance;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(System.Nullable<int> S)
        {
            distance = S;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual int S()
        {
            return number;
        }
        
        [System.Runtime.CompilerServices.SpecialName]
        public virtual void S(int S)
        {
            number = S;
        }
        
        public virtual void S(ABE S)
        {
            edges.M((object) S);
        }
        
        public virtual YBE L()
        {
            return edges.DS();
        }
        
        public virtual int T()
        {
            return edges.Count - 2;
        }
        
        public override string ToString()
        {
            string text = string.Empty;
            YBE edgeIt = L();

            while (edgeIt.O)
            {
                text += edgeIt.PE + " ";
                edgeIt.G();
            }

            object prefix = text;
            object[] parts = new object[6];
            parts[0] = prefix;
            parts[1] = "=";
            parts[2] = number;
            parts[3] = "[";
            parts[4] = distance;
            parts[5] = "]";
            // For number 1 and distance 6 the text ends with =1[6]. Each edge is followed by a
            // space, and a null distance prints as [].
            text = string.Concat(parts);
            return text;
        }
    }
}
