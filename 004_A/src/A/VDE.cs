namespace A{
    // Summary:
    //     A static utility class that exports standard data provider keys used to
    //     register IntersectionCalculator instances.
    public static class VDE
    {
        // Summary:
        //     This constant represents the standard data provider key used to specify the
        //     source IntersectionCalculator.
        public static readonly object S = "y.layout.IntersectionCalculator.SOURCE_INTERSECTION_CALCULATOR_DPKEY";
        // Summary:
        //     This constant represents the standard data provider key used to specify the
        //     target IntersectionCalculator.
        public static readonly object P = "y.layout.IntersectionCalculator.TARGET_INTERSECTION_CALCULATOR_DPKEY";
    }
}
