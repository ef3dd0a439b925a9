/*
 * ehW has an empty public constructor and no fields.
 */
namespace K {
internal sealed class ehW {
public ehW()
{
}
}
}
