/*
 * Keeps five per-edge boolean flag maps consistent when an edge of embedding is split into parts
 * (BE) or when parts are joined into one edge (EE). Direction matters: for each edge the code also
 * handles the edge returned by embedding.U, held as reverse, and copies the first, second, third
 * and fourth flags separately for each direction. commonFlags is read from the forward edge only
 * and written to both directions. SE and CE leave every map unchanged.
 */
namespace A
{
    internal class JXS : EUS
    {
        private XBE firstFlags;
        private XBE secondFlags;
        private XBE commonFlags;
        private XBE thirdFlags;
        private XBE fourthFlags;
        /// <summary>
        /// Used only to look up the reverse of an edge or part through embedding.U.
        /// </summary>
        private AGS embedding;
        
        public JXS(AGS embedding, XBE firstFlags, XBE secondFlags, XBE commonFlags, XBE thirdFlags, XBE fourthFlags)
        {
            this.firstFlags = firstFlags;
            this.secondFlags = secondFlags;
            this.commonFlags = commonFlags;
            this.thirdFlags = thirdFlags;
            this.fourthFlags = fourthFlags;
            this.embedding = embedding;
        }
        
        public virtual void BE(ABE edge, ABE[] parts)
        {
            bool first = firstFlags.M(edge);
            bool second = secondFlags.M(edge);
            bool common = commonFlags.M(edge);
            bool third = thirdFlags.M(edge);
            bool fourth = fourthFlags.M(edge);
            ABE reverse = embedding.U(edge);
            // A null reverse counts as false for all four direction-specific flags.
            bool reverseFirst = reverse != null && firstFlags.M(reverse);
            bool reverseSecond = reverse != null && secondFlags.M(reverse);
            bool reverseThird = reverse != null && thirdFlags.M(reverse);
            bool reverseFourth = reverse != null && fourthFlags.M(reverse);
            // Each part takes the flags of edge, and each part's reverse takes the flags of
            // reverse. Example: first true on edge and false on reverse gives every part true and
            // every part's reverse false.
            ABE partReverse = null;
            for (int i = 0; i < parts.Length; i++)
            {
                ABE part = parts[i];
                partReverse = embedding.U(part);
                firstFlags.U(part, first);
                firstFlags.U(partReverse, reverseFirst);
                thirdFlags.U(part, third);
                thirdFlags.U(partReverse, reverseThird);
                secondFlags.U(part, second);
                secondFlags.U(partReverse, reverseSecond);
                fourthFlags.U(part, fourth);
                fourthFlags.U(partReverse, reverseFourth);
                // commonFlags gets the same value in both directions, taken from edge.
                commonFlags.U(part, common);
                commonFlags.U(partReverse, common);
            }
        }
        
        public virtual void EE(ABE[] parts, ABE edge)
        {
            // Only parts[0] and its reverse are read, so parts needs at least one element, and
            // flags on later parts have no effect on edge.
            bool first = firstFlags.M(parts[0]);
            bool common = commonFlags.M(parts[0]);
            bool third = thirdFlags.M(parts[0]);
            bool second = secondFlags.M(parts[0]);
            bool fourth = fourthFlags.M(parts[0]);
            ABE partReverse = embedding.U(parts[0]);
            bool reverseFirst = firstFlags.M(partReverse);
            bool reverseThird = thirdFlags.M(partReverse);
            bool reverseSecond = secondFlags.M(partReverse);
            bool reverseFourth = fourthFlags.M(partReverse);
            ABE reverse = embedding.U(edge);
            firstFlags.U(edge, first);
            firstFlags.U(reverse, reverseFirst);
            secondFlags.U(edge, second);
            secondFlags.U(reverse, reverseSecond);
            thirdFlags.U(edge, third);
            thirdFlags.U(reverse, reverseThird);
            // As in BE, commonFlags comes from the forward part alone and is written to both edge
            // and reverse.
            commonFlags.U(edge, common);
            commonFlags.U(reverse, common);
            fourthFlags.U(edge, fourth);
            fourthFlags.U(reverse, reverseFourth);
        }
        
        /// <summary>
        /// Leaves every flag map unchanged.
        /// </summary>
        public virtual void SE(ABE S, ZSC[] P, ZSC[] L)
        {
        }
        
        /// <summary>
        /// Leaves every flag map unchanged.
        /// </summary>
        public virtual void CE(ABE S, ZSC[] P, ZSC[] L)
        {
        }
    }
}
