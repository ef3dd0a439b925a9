using zaldaNia.Layout;

/// <summary>
/// A hook around a force-directed layout run: called on the graph before the run starts and after
/// it has ended.
/// </summary>
internal interface ILayoutHook
{
    /// <summary>
    /// Called before the layout run.
    /// </summary>
    void Prepare(LayoutGraph graph);

    /// <summary>
    /// Called after the layout run.
    /// </summary>
#pragma warning disable CS0465
    void Finalize(LayoutGraph graph);
#pragma warning restore CS0465
}
