/*
 * Maps nodes and edges given as plain objects onto the graph reached through the stored HBZ. a()
 * casts the result of M.ac().@do() to Xl, and the lookups use its Lx and Lc, giving null when
 * M.ac() is null. FR reuses an HZ that already belongs to that graph and maps anything else first.
 */
using System;
using System.Runtime.CompilerServices;

namespace E;

internal sealed class HSG : HHZ {
	public HSG(HBZ b) {
		M = b;
	}

	[SpecialName]
	public Xl a() {
		HSN hSN = M.ac();
		if (hSN == null) {
			return null;
		}
		return (Xl)hSN.@do();
	}

	public SN sN(object b) {
		if (b == null) {
			throw new ArgumentNullException("Node must not be null");
		}
		Xl xl = a();
		if (xl == null) {
			return null;
		}
		return xl.Lx(b);
	}

	public HZ G(object b) {
		if (b == null) {
			throw new ArgumentNullException("Edge must not be null");
		}
		Xl xl = a();
		if (xl == null) {
			return null;
		}
		return xl.Lc(b);
	}

	/// <summary>
	/// Maps b into the current graph first; a mapped edge with no h, or a NullReferenceException
	/// from vo, yields null.
	/// </summary>
	public HSu sN(HZ b) {
		HZ hZ = G(b);
		if (hZ != null && hZ.h != null) {
			HSN hSN = M.ac();
			try {
				return hSN.vo(hZ);
			} catch (NullReferenceException) {
				return null;
			}
		}
		return null;
	}

	public override HBe.pFU FR(HBe b, object c) {
		HZ hZ;
		// An HZ whose h is already the current Xl is used as is, skipping the G lookup.
		if (c is HZ && ((HZ)c).h == a()) {
			hZ = (HZ)c;
		} else {
			hZ = G(c);
		}
		if (hZ == null) {
			return null;
		}
		return b.vg(hZ);
	}
}
