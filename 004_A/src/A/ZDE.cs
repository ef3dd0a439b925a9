namespace A{
    using System;
    using System.Text;

    // Summary:
    //     A class defining a possible position for a label.
    //     A candidate is described by a bounding box for the label and a placement
    //     preference.
    public class ZDE {
	/// <summary>
	/// Always replaced through the constructor or L, so a candidate never holds a default box.
	/// </summary>
	private TY bounds;
	/// <summary>
	/// Never null once constructed, because every constructor ends in the Q setter, which rejects
	/// null.
	/// </summary>
	private AHE preference;
	// Summary:
	//     Instantiates a new instance of this class with the specified infos.
	//
	// Parameters:
	//   width:
	//     the width of the label box
	//
	//   height:
	//     the height of the label box
	public ZDE(double width, double height) : this(width, height, default(FME)) {
	}
	// Summary:
	//     Instantiates a new instance of this class with the specified infos.
	//
	// Parameters:
	//   width:
	//     the width of the label box
	//
	//   height:
	//     the height of the label box
	//
	//   preferred:
	//     the placement orientation preference
	[System.Obsolete]
	public ZDE(double width, double height, FME preferred) : this(new TY(0d, 0d, width, height), preferred) { }
	// Summary:
	//     Instantiates a new instance of this class with the specified infos.
	//
	// Parameters:
	//   box:
	//     the bounding box from which the width and height will be extracted
	public ZDE(TY box) : this(box, default(FME)) {
	}
	// Summary:
	//     Instantiates a new instance of this class with the specified infos.
	//
	// Parameters:
	//   box:
	//     the bounding box from which the width and height will be extracted
	//
	//   preferred:
	//     the preferred placement orientation
	[System.Obsolete]
	public ZDE(TY box, FME preferred) : this(box, AHE.YE(preferred)) { }
	// Summary:
	//     Instantiates a new instance of this class with the specified infos.
	//
	// Parameters:
	//   box:
	//     the bounding box from which the width and height will be extracted
	//
	//   placementPreference:
	//     the placement preference
	public ZDE(TY box, AHE placementPreference) {
	    L = box;
	    Q = placementPreference;
	}
	// Summary:
	//     Gets or sets the rectangle of this candidate.
	// Returns:
	//     the rectangle of this candidate.
	public virtual TY L {
	    get {
		return bounds;
	    }
	    set {
		bounds = value;
	    }
	}
	// Summary:
	//     Sets new dimensions for this candidate.
	//
	// Parameters:
	//   width:
	//     the new width
	//
	//   height:
	//     the new height
	public virtual void T(double width, double height) {
	    // Keeps the upper-left corner and the up vector of the current box and only swaps the
	    // size.
	    bounds = new TY(bounds.QE, bounds.ME, width, height, bounds.OE, bounds.GE);
	}
	// Summary:
	//     Gets the current width of the bounding box of this candidate.
	// Returns:
	//     the current width.
	public virtual double R {
	    get {
		return bounds.U.HE;
	    }
	}
	// Summary:
	//     Gets the current height of the bounding box of this candidate.
	// Returns:
	//     the current height.
	public virtual double K {
	    get {
		return bounds.U.UE;
	    }
	}
	// Summary:
	//     Moves the upper-left corner of this candidate to the specified absolute point.
	// Parameters:
	//   x:
	//     the new x location
	//
	//   y:
	//     the new y location
	public virtual void F(double x, double y) {
	    // Moves by the offset from the current corner, so a box at (10, 20) moved to (15, 18) is
	    // shifted by (5, -2).
	    RY location = bounds.U.RS;
	    bounds.XE(x - location.S, y - location.P);
	}
	// Summary:
	//     Gets the current x coordinate of the upper left corner of the bounding box
	//     of this candidate.
	// Returns:
	//     the current x coordinate.
	public virtual double V {
	    get {
		return bounds.U.KS;
	    }
	}
	// Summary:
	//     Gets the current y coordinate of the upper left corner of the bounding box
	//     of this candidate.
	// Returns:
	//     the current y coordinate.
	public virtual double I {
	    get {
		return bounds.U.FS;
	    }
	}
	// Summary:
	//     Gets or sets the preferred placement supported by this candidate.
	// Returns:
	//     the preferred placement supported by this candidate.
	public virtual FME Z {
	    get {
		// The placement and orientation bits share one value, so OR-ing them rebuilds the combined
		// flags, e.g. placement 2 with an orientation bit 16 gives 18.
		sbyte placement = (sbyte)preference.U;
		sbyte orientation = (sbyte)preference.O;
		return (FME)(placement | orientation);
	    }
	    set {
		preference = AHE.YE(value);
	    }
	}
	// Summary:
	//     Gets or sets the placement preference of this candidate.
	// Returns:
	//     the placement preference of this candidate.
	public virtual AHE Q {
	    get {
		return preference;
	    }
	    set {
		// A null preference would make Z, PlacementToString and the labelers fail later, so it is
		// refused here.
		if (value == null) {
		    throw new System.ArgumentException("null");
		}
		preference = value;
	    }
	}
	// Summary:
	//     Returns a string representation of this object.
	// Returns:
	//     a string representation of this object.
	public override string ToString() {
	    return L.ToString() + " " + this.PlacementToString();
	}
	private string PlacementToString() {
	    sbyte placement = (sbyte)preference.U;
	    // Zero has no bits to test and would otherwise produce an empty string, so it is named
	    // directly.
	    if (placement == 0) {
		return FlagToString(placement);
	    }
	    string separator = string.Empty;
	    StringBuilder text = new StringBuilder();
	    // Only these three bits are reported; other set bits in the placement are silently left
	    // out.
	    sbyte[] flags = new sbyte[]{1, 2, 4};
	    for (int i = 0; i < flags.Length; i++) {
		if ((placement & flags[i]) == flags[i]) {
		    text.Append(separator).Append(FlagToString(flags[i]));
		    separator = "|";
		}
	    }
	    return text.ToString();
	}
	private static string FlagToString(sbyte flag) {
	    switch (flag) {
	    case 2:
		return "PLACE_AT_TARGET";
	    case 1:
		return "PLACE_AT_SOURCE";
	    case 4:
		return "PLACE_AT_CENTER";
	    case 0:
		return "PLACE_ANYWHERE";
	    default:
		return "ILLEGAL_PLACEMENT: " + flag;
	    }
	}
    }
}
