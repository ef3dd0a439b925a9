/*
 * Pairwise push for a node. ww visits every other element of the layout graph whose record is not
 * hx(). For each one it adds to result the offset between the two positions, scaled by a factor
 * built from context.b(), the gap left after both ia() values, the exponent and the distance.
 */
namespace K
{
    internal sealed class owJ : okA
    {
        public int a()
        {
            return exponent;
        }

        public void a(int value)
        {
            exponent = value;
        }

        public okg ww(okB node, okw context, okM result)
        {
            YM self = node.h8();
            okg position = node.h0();
            oEx layoutGraph = context.d();
            double radius = node.ia();
            Yg cursor = layoutGraph.@do().wo();
            while (cursor.D)
            {
                YM other = cursor.x;
                if ((object) other != (object) self)
                {
                    okB otherNode = layoutGraph.jr(other);
                    if (!otherNode.hx())
                    {
                        okg otherPosition = otherNode.h0();
                        double dx = position.ex() - otherPosition.ex();
                        double dy = position.ez() - otherPosition.ez();
                        double dz = position.e1() - otherPosition.e1();
                        double distance = YM.a(dx * dx + dy * dy + dz * dz, 't', 95);
                        // Coincident positions are skipped, since the factor divides by distance.
                        if (distance != 0)
                        {
                            double otherRadius = otherNode.ia();
                            // gap is the distance minus both ia() values, passed through YM.M
                            // together with 0.001.
                            double gap = YM.M(distance - (radius + otherRadius), 0.001, '\u03D1', 1018);
                            double scale = context.b();
                            double factor;
                            // Cases 1 and 2 are W(scale / gap, exponent) / distance written out.
                            // For example, with exponent 2, scale 10, gap 5 and distance 20, the
                            // factor is 100 / (25·20) = 0.2, so a dx of 12 adds 2.4.
                            switch (exponent)
                            {
                                case 1:
                                    factor = scale / (gap * distance);
                                    break;
                                case 2:
                                    factor = scale * scale / (gap * gap * distance);
                                    break;
                                default:
                                    factor = oEC.W(scale / gap, exponent) / distance;
                                    break;
                            }

                            result.wy(dx * factor, dy * factor, dz * factor);
                        }
                    }
                }

                cursor.h();
            }

            return result;
        }

        /// <summary>
        /// Defaults to 2; a negative value makes oEC.W throw.
        /// </summary>
        private int exponent = 2;

        public owJ()
        {
        }
    }
}
