/// <summary>
/// Rounds doubles down, up or to the nearest value at 0 to 6 decimal places by scaling with a power
/// of ten from a shared table. A decimals count outside 0 to 6 indexes past the table and throws.
/// </summary>
internal static class DecimalRounding {
    public static double FloorToDecimals(double value, int decimals) {
        double scaled = value * PowersOfTen[decimals];
        double nearest = System.Math.Round(scaled);
        // This undoes scaling error. For example, 0.29*100 gives 28.999999999999996, which rounds
        // to 29, and 29/100 equals 0.29 again, so the floor returns 0.29 rather than 0.28.
        if (nearest / PowersOfTen[decimals] == value) {
            scaled = nearest;
        }
        return System.Math.Floor(scaled) / PowersOfTen[decimals];
    }
    public static double CeilingToDecimals(double value, int decimals) {
        return System.Math.Ceiling(value * PowersOfTen[decimals]) / PowersOfTen[decimals];
    }
    public static double RoundToDecimals(double value, int decimals) {
        // This uses the library's default midpoint rule, which rounds exact halves to the even
        // digit.
        return System.Math.Round(value, decimals);
    }
    private static readonly int[] PowersOfTen = {1, 10, 100, 1000, 10000, 100000, 1000000};
}
