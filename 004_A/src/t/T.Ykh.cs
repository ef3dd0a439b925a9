/*
 * Adds delta to an angle in radians and wraps the sum once into [0, 2π); for example, 6 + 1 gives
 * about 0.717.
 */
using vY;
using zaldaNia.jalsaTro.Algorithms;
namespace T {
    internal sealed class Ykh {
        private const double TWO_PI = 6.283185307179586;
        public static double k(double angle, double delta) {
            double sum = angle + delta;
            if (sum >= TWO_PI) {
                sum -= TWO_PI;
            }
            if (sum < 0) {
                sum += TWO_PI;
            }
            return sum;
        }
    }
}
