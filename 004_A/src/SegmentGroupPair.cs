/*
 * Pairs two segment groups as an ordered key that equals another pair only when both positions
 * hold equal, non-null groups.
 */
using System;
using zaldaNia.Layout.Router.Polyline;

internal class SegmentGroupPair {
	private SegmentGroup firstGroup;
	private SegmentGroup secondGroup;

	internal SegmentGroupPair(SegmentGroup first, SegmentGroup second) {
		firstGroup = first;
		secondGroup = second;
	}

	public override bool Equals(object other) {
		if (this == other) {
			return true;
		}

		if (!(other is SegmentGroupPair obj)) {
			return false;
		}

		if (firstGroup != null && secondGroup != null && obj.firstGroup != null && obj.secondGroup != null && firstGroup.Equals(obj.firstGroup) && secondGroup.Equals(obj.secondGroup)) {
			return true;
		}

		return false;
	}

	public override int GetHashCode() {
		// A missing group falls back to this pair's identity hash, which matches Equals, under
		// which a pair holding a null group equals only itself.
		var num = ((firstGroup != null) ? firstGroup.GetHashCode() : base.GetHashCode());
		return 31 * num + ((secondGroup != null) ? secondGroup.GetHashCode() : base.GetHashCode());
	}
}
