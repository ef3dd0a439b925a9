namespace zaldaNia.Layout.Organic
{
    /// <summary>
    /// Maps the row and column descriptors of a partition grid to their counterparts in the
    /// rotated or mirrored grid; a missing key gives <c>null</c>.
    /// </summary>
    internal class DescriptorMap : global::HashMap
    {
    }
}
