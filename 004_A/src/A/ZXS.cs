/*
 * Carries per-edge values of embedding through edge splits (BE) and merges (EE). The reverse of
 * each edge or part is found through embedding.U. markMap and secondMarkMap keep a separate value
 * for each direction. valueMap writes a single int, read from the forward edge, to both
 * directions. specialMap is handled apart: a split sets it on only one forward part and one
 * reverse part, and a merge sets it when any part had it. SE and CE change nothing.
 */
namespace A
{
    internal class ZXS : EUS
    {
        private XBE markMap;
        private XBE specialMap;
        private XBE secondMarkMap;
        private XBE valueMap;
        private AGS embedding;
        
        public ZXS(AGS embedding, XBE markMap, XBE secondMarkMap, XBE specialMap, XBE valueMap)
        {
            this.markMap = markMap;
            this.secondMarkMap = secondMarkMap;
            this.specialMap = specialMap;
            this.valueMap = valueMap;
            this.embedding = embedding;
        }
        
        public virtual void BE(ABE edge, ABE[] parts)
        {
            bool marked = markMap.M(edge);
            bool secondMarked = secondMarkMap.M(edge);
            bool special = specialMap.M(edge);
            // The forward edge's value is later written to the reverse of every part as well.
            int value = valueMap.J(edge);
            ABE reverse = embedding.U(edge);
            bool reverseMarked = reverse != null && markMap.M(reverse);
            bool reverseSecondMarked = reverse != null && secondMarkMap.M(reverse);
            bool reverseSpecial = reverse != null && specialMap.M(embedding.U(edge));
            ABE lastReverse = null;
            int i = 0;
            for (; i < parts.Length; i++)
            {
                ABE part = parts[i];
                lastReverse = embedding.U(part);
                markMap.U(part, marked);
                markMap.U(lastReverse, reverseMarked);
                secondMarkMap.U(part, secondMarked);
                secondMarkMap.U(lastReverse, reverseSecondMarked);
                valueMap.G(part, value);
                valueMap.G(lastReverse, value);
            }
            // Only the first part forward and the reverse of the last part get specialMap set.
            // Example: splitting a special edge with a special reverse into p0, p1, p2 sets it on
            // p0 and on p2's reverse. The other parts keep whatever specialMap already held for
            // them, since they are never written to false.
            if (reverseSpecial)
            {
                specialMap.U(lastReverse, true);
            }
            if (special)
            {
                specialMap.U(parts[0], true);
            }
        }
        
        public virtual void EE(ABE[] parts, ABE edge)
        {
            // specialMap is ORed over all parts, separately for forward parts and their reverses.
            // Example: parts p0 and p1 where only p1 is special make edge special.
            bool anySpecial = false;
            bool anyReverseSpecial = false;
            for (int i = 0; i < parts.Length; ++i)
            {
                ABE part = parts[i];
                ABE partReverse = embedding.U(part);
                if (specialMap.M(part))
                {
                    anySpecial = true;
                }
                if (specialMap.M(partReverse))
                {
                    anyReverseSpecial = true;
                }
            }
            if (anySpecial)
            {
                specialMap.U(edge, true);
            }
            if (anyReverseSpecial)
            {
                specialMap.U(embedding.U(edge), true);
            }
            // Apart from specialMap, every value comes from parts[0] and its reverse alone, so
            // parts needs at least one element.
            bool marked = markMap.M(parts[0]);
            bool secondMarked = secondMarkMap.M(parts[0]);
            int value = valueMap.J(parts[0]);
            ABE firstReverse = embedding.U(parts[0]);
            bool reverseMarked = markMap.M(firstReverse);
            bool reverseSecondMarked = secondMarkMap.M(firstReverse);
            ABE reverse = embedding.U(edge);
            markMap.U(edge, marked);
            markMap.U(reverse, reverseMarked);
            secondMarkMap.U(edge, secondMarked);
            secondMarkMap.U(reverse, reverseSecondMarked);
            valueMap.G(edge, value);
            valueMap.G(reverse, value);
        }
        
        /// <summary>
        /// Leaves every map unchanged.
        /// </summary>
        public virtual void SE(ABE S, ZSC[] P, ZSC[] L)
        {
        }

        /// <summary>
        /// Leaves every map unchanged.
        /// </summary>
        public virtual void CE(ABE S, ZSC[] P, ZSC[] L)
        {
        }
    }
}
