/*
 * Decides when a run is done and how far along it is. vU reports done when F is under 2, once Ea()
 * exceeds n, once c() reaches btv, or when dp() is below U and df() below K. vX turns dp(),
 * c()/btv and Ea()/n into a progress value through HHM.d.
 */
using System.Runtime.CompilerServices;

namespace E;

internal class HSr : HHB {
	protected double U;

	protected double K;

	protected int btv = int.MaxValue;

	protected long n = long.MaxValue;

	public HSr() : this(0.05, 0.03) {
	}

	public HSr(double f, double g) {
		U = f;
		K = g;
	}

	[SpecialName]
	public virtual double e() {
		return U;
	}

	[SpecialName]
	public virtual void c(double f) {
		U = f;
	}

	[SpecialName]
	public virtual double b() {
		return K;
	}

	[SpecialName]
	public virtual void d(double f) {
		K = f;
	}

	[SpecialName]
	public virtual int c() {
		return btv;
	}

	[SpecialName]
	public virtual void a(int f) {
		// Zero means no cap and is stored as int.MaxValue, which vX skips.
		if (f == 0) {
			btv = int.MaxValue;
		} else {
			btv = f;
		}
	}

	[SpecialName]
	public virtual long d() {
		return n;
	}

	[SpecialName]
	public virtual void a(long f) {
		if (f == 0L) {
			n = long.MaxValue;
		} else {
			n = f;
		}
	}

	public virtual double vX(HBX f) {
		if (vU(f)) {
			return 1.0;
		}
		double num = 1.0 - U;
		// num2 maps dp() from 1 down to U onto 0 up to 1: with U 0.05, dp 0.525 gives 1 − 0.475 /
		// 0.95 = 0.5.
		double num2 = 1.0 - (f.d().dp() - U) / num;
		double num3 = 0.0;
		if (btv > 0 && btv < int.MaxValue) {
			num3 = (double)f.c() / (double)btv;
		}
		double num4 = HHM.d(num2, num3, 602, 552);
		double num5 = 0.0;
		if (n > 0 && n < long.MaxValue) {
			num5 = (double)((HSI)f.G()).Ea() / (double)n;
		}
		double num6 = HHM.d(num4, num5, 660, 742);
		if (num6 < 0.0) {
			num6 = 0.0;
		}
		// Values above 1 become 0.9999999, so exactly 1.0 comes only from vU.
		if (num6 > 1.0) {
			num6 = 0.9999999;
		}
		return num6;
	}

	public virtual bool vU(HBX f) {
		if (f.d().@do().F < 2) {
			return true;
		}
		// f.G() must be an HSI, or the cast throws InvalidCastException.
		if (((HSI)f.G()).Ea() > n) {
			return true;
		}
		if (f.c() >= btv) {
			return true;
		}
		if (!(f.d().dp() < U)) {
			return false;
		}
		return f.d().df() < K;
	}
}
