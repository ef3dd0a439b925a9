/// <summary>
/// An exact integer of the geometric predicates, for the cases where floating-point arithmetic
/// cannot decide a sign.
/// </summary>
/// <remarks>
/// <see cref="HybridInteger"/> implements it. Each operation returns a new value and leaves its
/// operands unchanged.
/// </remarks>
internal interface IChainable
{
    /// <summary>Returns the sum of this value and the given one.</summary>
    IChainable Combine(IChainable value);

    /// <summary>Returns this value minus the given one.</summary>
    IChainable Intersect(IChainable value);

    /// <summary>Returns the product of this value and the given one.</summary>
    IChainable Subtract(IChainable value);

    /// <summary>Returns the negated value.</summary>
    IChainable Negate();

    /// <summary>Returns the sign of this value: -1, 0 or 1.</summary>
    int GetCount();

    /// <summary>Compares this value with the given one; negative, zero or positive.</summary>
    int IndexOfItem(object item);

    /// <summary>Returns the value as a double.</summary>
    double GetWeight();
}
