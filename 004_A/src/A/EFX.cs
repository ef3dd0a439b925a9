/*
 * Holds five WAX values in sbyte fields, each behind a virtual property whose setter casts the
 * value to sbyte and rejects anything but 0, 1 or 2 with an ArgumentException. The constructor
 * routes its one argument through all five setters, so the same check applies from the start.
 */
namespace A {

public class EFX {
    private sbyte pValue;
    private sbyte oValue;
    private sbyte lValue;
    private sbyte gValue;
    private sbyte fValue;

    /// <summary>
    /// Assigns P first, so an out-of-range value throws there and no instance is created.
    /// </summary>
    public EFX(WAX value) {
        this.P = value;
        this.O = value;
        this.L = value;
        this.F = value;
        this.G = value;
    }

    public virtual WAX O {
      get {
        return (WAX) this.oValue;
      }
      set {
        // The check runs on the sbyte cast, and on failure the field keeps its previous value.
        if (!IsValid((sbyte) value)) {
          throw new System.ArgumentException();
        }
        this.oValue = (sbyte) value;
      }
    }

    /// <summary>
    /// Every setter calls this before storing, so after construction each field only ever holds 0,
    /// 1 or 2.
    /// </summary>
    private bool IsValid(sbyte value) {
      return value == 1 || value == 0 || value == 2;
    }

    public virtual WAX G {
      get {
        return (WAX) this.gValue;
      }
      set {
        if (!IsValid((sbyte) value)) {
          throw new System.ArgumentException();
        }
        this.gValue = (sbyte) value;
      }
    }

    public virtual WAX L {
      get {
        return (WAX) this.lValue;
      }
      set {
        if (!IsValid((sbyte) value)) {
          throw new System.ArgumentException();
        }
        this.lValue = (sbyte) value;
      }
    }

    public virtual WAX F {
      get {
        return (WAX) this.fValue;
      }
      set {
        if (!IsValid((sbyte) value)) {
          throw new System.ArgumentException();
        }
        this.fValue = (sbyte) value;
      }
    }

    public virtual WAX P {
      get {
        return (WAX) this.pValue;
      }
      set {
        if (!IsValid((sbyte) value)) {
          throw new System.ArgumentException();
        }
        this.pValue = (sbyte) value;
      }
    }
}

}
