/*
 * Derives HSr thresholds from one strength: b(f) sets U to 0.5 − 0.48·f and K to 0.2 − 0.18·f. The
 * default 1.0 gives 0.02 for both, 0 gives 0.5 and 0.2, and n stays at long.MaxValue.
 */
using System.Runtime.CompilerServices;

namespace E;

internal sealed class HSv : HSr {
	private double strength;

	public HSv() {
		a(long.MaxValue);
		b(1.0);
	}

	[SpecialName]
	public double a() {
		return strength;
	}

	[SpecialName]
	public void b(double f) {
		strength = f;
		ApplyStrength(f);
	}

	private void ApplyStrength(double f) {
		double num = 0.02;
		double num2 = 0.5;
		double num3 = num2 - num;
		c(num2 - num3 * f);
		double num4 = 0.02;
		double num5 = 0.2;
		double num6 = num5 - num4;
		d(num5 - num6 * f);
	}
}
