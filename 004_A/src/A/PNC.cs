/*
 * Shared base for channel routers: it turns a path of ANC segments into a point list, each point
 * placed at its channel's position with the segment's K() value. Extra points are added where the
 * route leaves, crosses or re-enters a channel, and the list can later be thinned by bend angle.
 * Settings for channel width use, step length and minimal bend angle are kept here and read by
 * subclasses through the accessors.
 */
using System;
using CO = A.HG;

namespace A
{
    internal abstract class PNC : NNC
    {
        public abstract DBE R(DBE path, TNC[] channels);

        /// <summary>
        /// When set, points are offset by channel widths; read with T(), set with P(bool).
        /// </summary>
        private bool useChannelWidth;

        /// <summary>
        /// When true, channel 0 gets no width offsets here, and LNC skips pairs touching aj 0.
        /// </summary>
        protected bool bqu = true;

        /// <summary>
        /// Read through K(); RNC divides by it to decide how many points to insert.
        /// </summary>
        private double stepLength = 25d;

        /// <summary>
        /// In degrees; P(double) accepts only 0 through 90 inclusive.
        /// </summary>
        private double minimalBendAngle = 5d;

        protected PNC()
        {
        }

        public virtual bool T()
        {
            return this.useChannelWidth;
        }

        public virtual void P(bool value)
        {
            this.useChannelWidth = value;
        }

        public virtual double K()
        {
            return (this.stepLength);
        }

        public virtual void L(double value)
        {
            this.stepLength = value;
        }

        public virtual double L()
        {
            return (this.minimalBendAngle);
        }

        public virtual void P(double value)
        {
            if (value < 0)
            {
                throw (new System.ArgumentException("Minimal Bend Angle must be positive"));
            }
            if (value > 90)
            {
                throw (new
                    System.ArgumentException(
                    "Minimal Bend Angle must not be bigger the 90"));
            }
            this.minimalBendAngle = value;
        }
        /// <summary>
        /// Builds the point list in segment order. For each segment after the first it may add a
        /// leave point at the previous channel's side, a middle point when the segment stays in the
        /// same channel, and an enter point at the new channel's side, all before the segment's own
        /// point. A same-channel step in the last channel needs at least two channels.
        /// </summary>
        protected virtual MBE S(DBE path, TNC[] channels)
        {
            var points = new MBE();
            ANC previous = null;

            var cursor = path.HE();
            while (cursor.I)
            {
                var segment = (ANC)cursor.Z();
                var i = segment.F;
                var position = channels[i].L();
                var value = segment.K();
                double width = 0;
                if (this.T())
                {
                    width = channels[i].P();
                }
                if (previous != null)
                {
                    // Leave point: x is the previous channel's position minus its width when
                    // moving to a lower channel index, plus its width otherwise; the second
                    // coordinate stays at the previous value.
                    if (this.T() && (!this.bqu || previous.F > 0) && Math.Abs(value - previous.K()) > 0.0001)
                    {
                        var previousPosition = channels[previous.F].L();
                        var previousWidth = channels[previous.F].P();
                        double leaveX;
                        if (previous.F > i)
                        {
                            leaveX = previousPosition - previousWidth;
                        }
                        else
                        {
                            leaveX = previousPosition + previousWidth;
                        }
                        points.M((object)new SO.BO(leaveX, previous.K()));
                    }
                    var sameChannel = previous.F == i;
                    if (sameChannel)
                    {
                        double middle;
                        // Middle x lies halfway across the gap to the next channel: position 100
                        // and width 5 with the next channel at 140 and width 5 give (105 + 135) /
                        // 2 = 120. In the last channel the gap to the previous channel is
                        // mirrored, so a previous channel at 60 with width 5 gives 105 + (95 - 65)
                        // / 2 = 120.
                        if (i + 1 >= channels.Length)
                        {
                            double neighborWidth = 0;
                            if (this.T())
                            {
                                neighborWidth = channels[i - 1].P();
                            }
                            var neighborPosition = channels[i - 1].L();
                            middle = position + width + (position - width - (neighborPosition + neighborWidth)) / 2;
                        }
                        else
                        {
                            double neighborWidth = 0;
                            if (this.T())
                            {
                                neighborWidth = channels[i + 1].P();
                            }
                            var neighborPosition = channels[i + 1].L();
                            middle = (position + width + neighborPosition - neighborWidth) / 2;
                        }
                        // The middle point's second coordinate is previousValue plus half the span
                        // that SO.BO.S reports for the two values in direction forward.
                        var previousValue = previous.K();
                        var forward = SO.BO.L(previousValue, value);
                        var half = SO.BO.S(previousValue, value, forward) / 2;
                        points.M((object)new SO.BO(middle, SO.BO.S(previousValue + half)));
                    }
                    if (this.T() && Math.Abs(value - previous.K()) > 0.0001)
                    {
                        if (sameChannel)
                        {
                            points.M((object)new SO.BO(position + width, value));
                        }
                        else if (!this.bqu || (previous.F > 0 && i > 0))
                        {
                            double enterX;
                            if (previous.F < i)
                            {
                                enterX = position - width;
                            }
                            else
                            {
                                enterX = position + width;
                            }
                            points.M((object)new SO.BO(enterX, value));
                        }
                    }
                }
                points.M((object)new SO.BO(position, value));
                previous = segment;
            }
            // Drops every point whose second coordinate matches, within 0.0001, both the last kept
            // value and the next point's, so a run like 3, 3, 3, 3 keeps only its ends. A first
            // point at x 0 is not used as the reference; the second point's value is used instead.
            if (points.Count > 2)
            {
                var first = points.LE;
                var lastValue = ((SO.BO)(first.K)).ak;
                var firstX = ((SO.BO)(first.K)).aj;
                var cell = first.T();
                var cellValue = ((SO.BO)(cell.K)).ak;
                if (firstX == 0)
                {
                    lastValue = cellValue;
                }
                var next = cell.T();
                while (next != null)
                {
                    var nextValue = ((SO.BO)(next.K)).ak;
                    if (Math.Abs(lastValue - cellValue) < 0.0001 && Math.Abs(cellValue - nextValue) < 0.0001)
                    {
                        points.ME(cell);
                    }
                    else
                    {
                        lastValue = cellValue;
                    }
                    cell = next;
                    cellValue = nextValue;
                    next = next.T();
                }
            }
            return points;
        }

        protected virtual void S(MBE points)
        {
            // Minimal bend angle converted to radians; e.g. 5 degrees gives about 0.0873.
            var num = 3.141592653589793 * this.L() / 180;
            if (points.Count > 2)
            {
                var anchorCell = points.LE;
                var anchor = (RY)(anchorCell.K);
                var middleCell = anchorCell.T();
                var middle = (RY)(middleCell.K);
                // The middle point is dropped when the angle from anchor to middle differs from
                // the angle from middle to next by less than the limit. The anchor only advances
                // past kept points, and the reference angle is recomputed from the anchor to the
                // new middle, so a long gentle curve is measured against its last kept point.
                var angle = SO.BO.S(anchor.T - middle.T, anchor.R - middle.R).ak;
                var nextCell = middleCell.T();
                while (nextCell != null)
                {
                    var next = (RY)(nextCell.K);
                    var nextAngle = SO.BO.S(middle.T - next.T, middle.R - next.R).ak;
                    var difference = Math.Abs(angle - nextAngle);
                    if (difference < num)
                    {
                        points.ME(middleCell);
                    }
                    else
                    {
                        anchor = middle;
                    }
                    middleCell = nextCell;
                    middle = next;
                    angle = SO.BO.S(anchor.T - next.T, anchor.R - next.R).ak;
                    nextCell = nextCell.T();
                }
            }
        }
    }
}
