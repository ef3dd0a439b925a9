/*
 * Represents a circle by a centre q and radius bpu, with q's m and t used as the x and y
 * coordinates. Intersections with horizontal lines, vertical lines and general lines come from
 * solving a quadratic. L combines the horizontal and vertical cases to find where the circle
 * crosses the edges of an axis-aligned rectangle. Equality, hashing and ordering use the centre
 * and radius. A generic helper writes text to a TextWriter depending on a code and key.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.IO;
namespace E
{
    internal sealed class HBo : IComparable
    {
        public readonly Ha q;
        public readonly double bpu;
        public HBo(Ha center, double radius)
        {
            q = center;
            bpu = radius;
        }
        [SpecialName]
        public Ha b()
        {
            return q;
        }
        /// <summary>
        /// Points where the circle meets the horizontal line at y. It solves x² + linear·x +
        /// constant = 0, and the discriminant is linear²/4 − constant. With centre (0,0) and radius
        /// 5: y = 5 gives constant 0 and discriminant 0, one point (0,5); y = 6 gives discriminant
        /// −11 and returns null. For a positive discriminant, the value HHM.n returns is the offset
        /// on either side of −linear/2.
        /// </summary>
        public Ha[] aJ(double y)
        {
            double linear = -2d * this.q.m;
            double constant = this.q.m * this.q.m + y * y - 2d * this.q.t * y + this.q.t * this.q.t - bpu * bpu;
            double discriminant = linear * linear / 4d - constant;
            Ha[] result;
            if (discriminant < 0d)
            {
                return null;
            }
            else if (discriminant == 0d)
            {
                result = new Ha[1];
                result[0] = new Ha(- linear / 2d, y);
            }
            else
            {
                result = new Ha[2];
                discriminant = HHM.n(discriminant, 565, 580);
                result[0] = new Ha(- linear / 2d - discriminant, y);
                result[1] = new Ha(- linear / 2d + discriminant, y);
            }
            return result;
        }
        /// <summary>
        /// Same computation as aJ(double) with the axes swapped: points on the vertical line at x,
        /// ordered by ascending offset from the midpoint.
        /// </summary>
        public Ha[] D(double x)
        {
            double linear = -2d * this.q.t;
            double constant = this.q.t * this.q.t + x * x - 2d * this.q.m * x + this.q.m * this.q.m - this.bpu * this.bpu;
            double discriminant = linear * linear / 4d - constant;
            Ha[] result;
            if (discriminant < 0d)
            {
                return null;
            }
            else if (discriminant == 0d)
            {
                result = new Ha[1];
                result[0] = new Ha(x, - linear / 2d);
            }
            else
            {
                result = new Ha[2];
                discriminant = HHM.n(discriminant, 428, 477);
                result[0] = new Ha(x, - linear / 2d - discriminant);
                result[1] = new Ha(x, - linear / 2d + discriminant);
            }
            return result;
        }
        /// <summary>
        /// The line's m, t and J act as A, B and C in A·x + B·y + C = 0, as the back-substitution x
        /// = (−B·y − C)/A shows. With A exactly zero the line is horizontal at y = −C/B and x is
        /// solved directly. Otherwise x is substituted into the circle equation and the quadratic
        /// in y is divided by 1 + B²/A², so its leading coefficient is 1.
        /// </summary>
        public Ha[] aJ(Ho line)
        {
            Ha[] result;
            double lineA = line.m;
            double lineB = line.t;
            double lineC = line.J;
            double centerX = this.q.m;
            double centerY = this.q.t;
            if (line.m == 0)
            {
                double x;
                double y = - lineC / lineB;
                double linear = - 2d * centerX;
                double constant = (lineC / lineB + centerY) * (lineC / lineB + centerY) - bpu * bpu + centerX * centerX;
                double discriminant = linear * linear / 4d - constant;
                if (discriminant < 0d)
                {
                    return null;
                }
                else if (discriminant == 0d)
                {
                    result = new Ha[1];
                    x = - linear / 2d;
                    result[0] = new Ha(x, y);
                }
                else
                {
                    result = new Ha[2];
                    discriminant = HHM.n(discriminant, 59, 74);
                    x = - linear / 2d - discriminant;
                    result[0] = new Ha(x, y);
                    x = - linear / 2d + discriminant;
                    result[1] = new Ha(x, y);
                }
                return result;
            }
            double linearY = ((2d * lineB * lineC + 2d * lineB * lineA * centerX) / (lineA * lineA) - 2d * centerY) / (1d + lineB * lineB / (lineA * lineA));
            double constantY = (lineC * lineC / (lineA * lineA) + 2d * lineC * centerX / lineA + centerX * centerX + centerY * centerY - bpu * bpu) / (1d + lineB * lineB / (lineA * lineA));
            double discriminantY = linearY * linearY / 4d - constantY;
            if (discriminantY < 0d)
            {
                return null;
            }
            else if (discriminantY == 0d)
            {
                double y;
                result = new Ha[1];
                y = - linearY / 2d;
                double x;
                x = (- lineB * y - lineC) / lineA;
                result[0] = new Ha(x, y);
            }
            else
            {
                result = new Ha[2];
                discriminantY = HHM.n(discriminantY, 621, 540);
                double x;
                double y = - linearY / 2d - discriminantY;
                x = (- lineB * y - lineC) / lineA;
                result[0] = new Ha(x, y);
                y = - linearY / 2d + discriminantY;
                x = (- lineB * y - lineC) / lineA;
                result[1] = new Ha(x, y);
            }
            return result;
        }
        /// <summary>
        /// Crossings of the circle with the rectangle at origin of size B by H. Top and bottom
        /// edges are intersected as horizontal lines, and points whose x lies outside [origin.m,
        /// origin.m + B] are dropped. The left and right edges are handled the same way for y.
        /// Returns null when nothing is hit.
        /// </summary>
        public Ha[] L(Ha origin, He size)
        {
            Ha[] result = null;
            Sy hits = new Sy(2);
            Sy horizontalCandidates = new Sy(4);
            {
                Ha[] points = aJ(origin.t);
                if (points != null)
                {
                    for (int index = 0; index < points.Length; index++)
                    {
                        horizontalCandidates.Add(points[index]);
                    }
                }
            }
            {
                Ha[] points = aJ(origin.t + size.H);
                if (points != null)
                {
                    for (int index = 0; index < points.Length; index++)
                    {
                        horizontalCandidates.Add(points[index]);
                    }
                }
            }
            {
                SI iterator = horizontalCandidates.g();
                while (iterator.HasNext)
                {
                    Ha point = (Ha) iterator.F();
                    if ((point.m >= origin.m) && (point.m <= origin.m + size.B))
                    {
                        hits.Add(point);
                    }
                }
            }
            {
                Sy verticalCandidates = new Sy(4);
                {
                    Ha[] points = D(origin.m);
                    if (points != null)
                    {
                        for (int index = 0; index < points.Length; index++)
                        {
                            verticalCandidates.Add(points[index]);
                        }
                    }
                }
                {
                    Ha[] points = D(origin.m + size.B);
                    if (points != null)
                    {
                        for (int index = 0; index < points.Length; index++)
                        {
                            verticalCandidates.Add(points[index]);
                        }
                    }
                }
                SI iterator = verticalCandidates.g();
                while (iterator.HasNext)
                {
                    Ha point = (Ha) iterator.F();
                    if ((point.t >= origin.t) && (point.t <= origin.t + size.H))
                    {
                        hits.Add(point);
                    }
                }
            }
            if (hits.get_Count() == 0)
            {
                return null;
            }
            result = new Ha[hits.get_Count()];
            // Two hits are ordered by comparing Zy.x of each hit's HN.P angle against the (1,0)
            // vector, offset by the negated angle of the rectangle centre, so the result order
            // depends on position rather than on the edge order.
            if (hits.get_Count() == 2)
            {
                Ha first = (Ha) hits.J(0);
                Ha second = (Ha) hits.J(1);
                HN unit = new HN(1, 0);
                HN center = new HN(origin.m + size.B / 2d, origin.t + size.H / 2d);
                HN firstVector = new HN(first.m, first.t);
                HN secondVector = new HN(second.m, second.t);
                double centerAngle = HN.P(unit, center);
                double firstAngle = HN.P(unit, firstVector);
                double secondAngle = HN.P(unit, secondVector);
                if (Zy.x(firstAngle, - centerAngle) < Zy.x(secondAngle, - centerAngle))
                {
                    result[0] = first;
                    result[1] = second;
                }
                else
                {
                    result[0] = second;
                    result[1] = first;
                }
            }
            else
            {
                for (int index = 0; index < hits.get_Count(); index++)
                {
                    result[index] = (Ha) hits.J(index);
                }
            }
            return result;
        }
        /// <summary>
        /// Equal only to another circle with exactly the same radius, and centres accepted by
        /// HHM.X.
        /// </summary>
        public override bool Equals(object other)
        {
            if (this == other)
            {
                return true;
            }
            else if (other is HBo)
            {
                HBo circle = (HBo) other;
                return ((circle.bpu == bpu) ? HHM.X<object, object>(circle.q, this.q, 414, 495) : false);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return HuT.t<object>(q, 457, 'ǭ') ^ (int) SC.EE(bpu);
        }
        /// <summary>
        /// Orders circles by the centre's O, then its l, then the radius. The argument must be an
        /// HBo, or the cast throws.
        /// </summary>
        public int CompareTo(object other)
        {
            HBo circle = (HBo) other;
            if (this.q.O < circle.q.O)
            {
                return - 1;
            }
            else if (this.q.O > circle.q.O)
            {
                return 1;
            }
            else if (this.q.l < circle.q.l)
            {
                return - 1;
            }
            else if (this.q.l > circle.q.l)
            {
                return 1;
            }
            else if (this.bpu > circle.bpu)
            {
                return 1;
            }
            else if (this.bpu < circle.bpu)
            {
                return - 1;
            }
            return 0;
        }
        /// <summary>
        /// Dispatches on (code ^ key) − 12: 0 writes the text, 1 writes it with a line break, any
        /// other result writes nothing. For example, code 13 with key 0 gives 1 and calls
        /// WriteLine. The text must be a string at run time, or the cast throws.
        /// </summary>
        internal static void j<TWriter, TText>(TWriter writer, TText text, int code, short key) where TWriter: TextWriter where TText: class
        {
            switch ((code ^ key) - 12)
            {
            case 0:
                writer.Write((string)(object) text);
                break;
            case 1:
                writer.WriteLine((string)(object) text);
                break;
            }
        }
    }
}
