namespace A{
    using System;

    // Summary:
    //     Rates label candidates by how close their position along the edge is to the
    //     placement preferred for the label.
    //
    // Remarks:
    //     Node label candidates always get the highest rating. For edge labels, the
    //     preferred position is the source end, the target end or the center of the
    //     edge, and the rating falls the farther the candidate lies from it.
    public class UDE : IDE {
	public UDE()  {}
	// Summary:
	//     Determines a priority based on the placement preference of the label.
	public virtual double SE(DQE candidate) {
	    // Node labels always get the top rating.
	    System.Object owner = candidate.AS;
	    if (owner is RQE) {
		return 1d;
	    }
	    UQE label = (UQE)owner;
	    sbyte placement = (sbyte)label.Z.U;
	    IQE model = label.V;
	    double actual = 0d;
	    // An unknown placement keeps the center as the desired position.
	    double desired = 0.5;
	    switch (placement) {
	    case 1:
		desired = 0d;
		break;
	    case 2:
		desired = 1d;
		break;
	    case 4:
		desired = 0.5;
		break;
	    }
	    if (model is YHE) {
		YHE.UHE ratio = (YHE.UHE)candidate.JS;
		actual = ratio.Z;
	    }
	    if (model is ZQE) {
		// The nine positions form three groups, each set to a ratio near the source end, the
		// middle or the target end.
		int position = MAC.P((System.IConvertible)(int?)candidate.JS);
		switch (position) {
		case 1:
		case 8:
		case 64:
		    actual = 0.05;
		    break;
		case 2:
		case 16:
		case 128:
		    actual = 0.5;
		    break;
		case 4:
		case 32:
		case 256:
		    actual = 0.95;
		    break;
		}
	    }
	    // Rating falls linearly with distance: desired 0 and actual 0.95 give 1 - 1.9 = -0.9, so
	    // ratings may be negative.
	    return 1d - System.Math.Abs((desired - actual) * 2d);
	}
    }
}
