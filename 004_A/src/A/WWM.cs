/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace A
{
    internal class WWM
    {
        public WWM()
        {
        }
    }
}
