/*
 * Registers JFO.M as the layouter factory on the given CWM registry.
 */
namespace A
{
    internal class MNL
    {
        public MNL()
        {
        }

        internal static void M(CWM registry)
        {
            registry.M(new CWM.BWM<double, MEM>(JFO.M));
        }
    }
}
