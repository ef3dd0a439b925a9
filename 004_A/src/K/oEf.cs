/*
 * Places coordinates relative to the rectangle bounds for one of four sides, 0 to 3, with a
 * mirrored variant chosen by swapped. AZ and rU give offsets from the point (bounds.A + bounds.c /
 * 2, bounds.H + bounds.U / 2), and AE adds that point back.
 */
namespace K {
using System;
internal sealed class oEf : oEE {
    protected int side;
    protected bool swapped;
    protected ER bounds;
    /// <summary>
    /// side is not checked here; a value outside 0 to 3 makes AZ and rU throw.
    /// </summary>
    public oEf(ER bounds, int side, bool swapped) {
        this.bounds = bounds;
        this.side = side;
        this.swapped = swapped;
    }
    public override double AZ(double nx, double ny) {
        // swapped changes the first offset on sides 0 and 2 and the second offset on sides 1 and
        // 3; the other cases match the unswapped branch.
        if (swapped) {
            switch (this.side) {
                case 0:
                    return this.bounds.c * 0.5 - nx;
                case 1:
                    return this.bounds.c * 0.5 + ny;
                case 2:
                    return -this.bounds.c * 0.5 + nx;
                case 3:
                    return -this.bounds.c * 0.5 - ny;
                default:
                    throw new Exception("Cannot be!");
            }
        }
 else {
            switch (this.side) {
                case 0:
                    return -this.bounds.c * 0.5 + nx;
                case 1:
                    return this.bounds.c * 0.5 + ny;
                case 2:
                    return this.bounds.c * 0.5 - nx;
                case 3:
                    return -this.bounds.c * 0.5 - ny;
                default:
                    throw new Exception("Cannot be!");
            }
        }
    }
    public override double rU(double nx, double ny) {
        if (this.swapped) {
            switch (this.side) {
                case 0:
                    return -this.bounds.U * 0.5 - ny;
                case 1:
                    return this.bounds.U * 0.5 - nx;
                case 2:
                    return this.bounds.U * 0.5 + ny;
                case 3:
                    return -this.bounds.U * 0.5 + nx;
                default:
                    throw new Exception("Cannot be!");
            }
        }
 else {
            switch (this.side) {
                case 0:
                    return -this.bounds.U * 0.5 - ny;
                case 1:
                    return -this.bounds.U * 0.5 + nx;
                case 2:
                    return this.bounds.U * 0.5 + ny;
                case 3:
                    return this.bounds.U * 0.5 - nx;
                default:
                    throw new Exception("Cannot be!");
            }
        }
    }
    /// <summary>
    /// For side 0 unswapped, AE(nx, ny) = (bounds.A + nx, bounds.H - ny), because the half terms
    /// cancel. Side 2 unswapped gives (bounds.A + bounds.c - nx, bounds.H + bounds.U + ny).
    /// </summary>
    public override of AE(double nx, double ny) {
        return new of(
bounds.A + bounds.c * 0.5 + AZ(nx, ny), bounds.H + bounds.U * 0.5 + rU(nx, ny));
    }
}
}
