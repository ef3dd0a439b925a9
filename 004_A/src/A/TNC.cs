/*
 * Channel record: an index, a position and width set through the accessors, and a list of ANC
 * segments appended by S(ANC). P(cell) and S(cell) step to the next and previous segment cell and
 * wrap around at either end, so callers can treat the segment list as a ring.
 */
namespace A
{
    internal class TNC
    {
        private int index;

        private double position;

        private double width;

        private MBE segments;

        internal TNC(int value)
        {
            this.index = value;
            this.segments = new MBE();
        }

        internal virtual int T()
        {
            return (this.index);
        }

        internal virtual double L()
        {
            return (this.position);
        }

        internal virtual void P(double value)
        {
            this.position = value;
        }

        internal virtual double P()
        {
            return (this.width);
        }

        internal virtual void S(double value)
        {
            this.width = value;
        }

        internal virtual QEE R()
        {
            return this.segments.LE;
        }

        internal virtual QEE S()
        {
            return this.segments.TE;
        }

        /// <summary>
        /// Returns the next cell, or the first cell when cell is the last one; cell must belong to
        /// this channel's list.
        /// </summary>
        internal virtual QEE P(QEE cell)
        {
            var next = cell.T();
            if (next == null)
            {
                return this.segments.LE;
            }
            return next;
        }

        internal virtual QEE S(QEE cell)
        {
            var previous = cell.R();
            if (previous == null)
            {
                return this.segments.TE;
            }
            return previous;
        }

        internal virtual void S(ANC segment)
        {
            this.segments.M((object)segment);
        }
    }
}
