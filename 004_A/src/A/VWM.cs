/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace A
{
    internal class VWM
    {
        public VWM()
        {
        }
    }
}
