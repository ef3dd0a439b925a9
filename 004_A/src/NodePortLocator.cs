/// <summary>
/// Converts a position on one side of a node into coordinates; the position is given as a distance
/// along that side and a distance outward from it. Interpolate gives x and Extrapolate gives y,
/// both relative to the node's center, and ProjectPoint adds that center from NodeLayout. SideIndex
/// 0 to 3 picks the side at y = -h/2, x = +w/2, y = +h/2 or x = -w/2, and any other value throws.
/// Mirrored keeps each side but reverses its along direction: for width 40 on side 0, along 5 gives
/// x = -15, or 15 when mirrored.
/// </summary>
internal class NodePortLocator : GridLayoutBase {
    protected int SideIndex;

    protected bool Mirrored;

    protected zaldaNia.Layout.INodeLayout NodeLayout;

    public NodePortLocator(zaldaNia.Layout.INodeLayout nodeLayout, int sideIndex, bool mirrored) {
        NodeLayout = nodeLayout;
        SideIndex = sideIndex;
        Mirrored = mirrored;
    }

    public override double Interpolate(double along, double outward) {
        if (Mirrored) {
            switch (SideIndex) {
                default:
                    throw new System.Exception("Cannot be!");
                case 0:
                    return NodeLayout.Width * 0.5 - along;
                case 1:
                    return NodeLayout.Width * 0.5 + outward;
                case 2:
                    return NodeLayout.Width * -0.5 + along;
                case 3:
                    return NodeLayout.Width * -0.5 - outward;
            }
        } else {
            switch (SideIndex) {
                default:
                    throw new System.Exception("Cannot be!");
                case 0:
                    return NodeLayout.Width * -0.5 + along;
                case 1:
                    return NodeLayout.Width * 0.5 + outward;
                case 2:
                    return NodeLayout.Width * 0.5 - along;
                case 3:
                    return NodeLayout.Width * -0.5 - outward;
            }
        }
    }

    public override double Extrapolate(double along, double outward) {
        if (Mirrored) {
            switch (SideIndex) {
                default:
                    throw new System.Exception("Cannot be!");
                case 0:
                    return NodeLayout.Height * -0.5 - outward;
                case 1:
                    return NodeLayout.Height * 0.5 - along;
                case 2:
                    return NodeLayout.Height * 0.5 + outward;
                case 3:
                    return NodeLayout.Height * -0.5 + along;
            }
        } else {
            switch (SideIndex) {
                default:
                    throw new System.Exception("Cannot be!");
                case 0:
                    return NodeLayout.Height * -0.5 - outward;
                case 1:
                    return NodeLayout.Height * -0.5 + along;
                case 2:
                    return NodeLayout.Height * 0.5 + outward;
                case 3:
                    return NodeLayout.Height * 0.5 - along;
            }
        }
    }

    public override zaldaNia.Algorithms.Geometry.YPoint ProjectPoint(double along, double outward) {
        return new zaldaNia.Algorithms.Geometry.YPoint(NodeLayout.X + NodeLayout.Width * 0.5 + Interpolate(along, outward), NodeLayout.Y + NodeLayout.Height * 0.5 + Extrapolate(along, outward));
    }
}
