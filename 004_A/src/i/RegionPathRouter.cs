/*
 * Declares a sealed class with only an empty parameterless constructor.
 */
namespace i
{
    internal sealed class RegionPathRouter
    {
        public RegionPathRouter()
        {
        }
    }
}
