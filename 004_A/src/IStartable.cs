/// <summary>
/// Marks a layout step that runs on its own once started.
/// </summary>
internal interface IStartable
{
}
