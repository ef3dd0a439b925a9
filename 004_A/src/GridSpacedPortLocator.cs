internal class GridSpacedPortLocator : NodePortLocator {
    private double currentWeight;

    private double spacing;

    private int assignedCount;

    /// <summary>
    /// Starts at -1 so the first call to NextSlotY always fetches a base weight.
    /// </summary>
    private int remainingRepeats = -1;

    public GridSpacedPortLocator(zaldaNia.Layout.INodeLayout nodeLayout, int sideIndex, bool mirrored) : base(nodeLayout, sideIndex, mirrored) {
    }

    public override double NextSlotY() {
        // Repeats apply only while EdgeCount exceeds spacing. Otherwise every call fetches a fresh
        // base weight.
        if (!(EdgeCount() <= spacing) && remainingRepeats > 0) {
            remainingRepeats--;
        } else {
            currentWeight = base.NextSlotY();
            assignedCount++;
            // Each base weight is repeated for a run of calls before the next one is fetched.
            // Example: EdgeCount 7, spacing 3 gives fullRows = floor(7/3) - 1 = 1, and the first 7
            // % 3 = 1 weights get one extra repeat.
            int fullRows = LangSupport.TruncateToInt(System.Math.Floor(EdgeCount() / spacing) - 1d);
            int extraRow = assignedCount - 1 < EdgeCount() % spacing ? 1 : 0;
            remainingRepeats = fullRows + extraRow;
        }
        return currentWeight;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override double ExtentY() {
        if (EdgeCount() < 1) {
            return OriginY;
        }
        // Height of spacing stacked items: one ItemHeight plus (spacing - 1) gaps. With no nodes
        // the extent collapses to OriginY.
        return OriginY + ItemHeight + (spacing - 1d) * Spacing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override double PaddedExtentY() {
        if (EdgeCount() < 1) {
            return OriginY;
        }
        // Same extent as ExtentY, with BottomPadding added below it.
        return OriginY + ItemHeight + (spacing - 1d) * Spacing + BottomPadding;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual void SetSpacing(double value) {
        spacing = value;
    }
}
