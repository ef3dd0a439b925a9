/// <summary>
/// A step that sets up the spacing of a layout.
/// </summary>
internal interface IConfigurable
{
    /// <summary>
    /// Applies this step's settings to the spacing.
    /// </summary>
    void Apply(LayoutSpacing spacing);
}
