/*
 * Installs its own values into a CWM registry: JYM and JZM factories, created once and kept in
 * static fields, plus ZYM.M as the secondary handler and LSM.SO through whichever M overload its
 * type selects.
 */
namespace A
{
    internal class PWM
    {
        private static CWM.BWM<MEM, JYM> jymFactory;
        private static CWM.BWM<MEM, JZM> jzmFactory;
        public PWM()
        {
        }

        internal static void M(CWM registry)
        {
            if (jymFactory == null)
            {
                jymFactory = new CWM.BWM<MEM, JYM>(ResolveJym);
            }
            registry.M(jymFactory);
            if (jzmFactory == null)
            {
                jzmFactory = new CWM.BWM<MEM, JZM>(ResolveJzm);
            }
            registry.M(jzmFactory);
            registry.L(ZYM.M);
            registry.M(LSM.SO);
        }

        /// <summary>
        /// Casts the layouter to LSM, so any other type throws InvalidCastException, or uses a new
        /// LSM when it is null, then calls OA(null); ResolveJzm does the same with LA.
        /// </summary>
        private static JYM ResolveJym(MEM layouter)
        {
            if (layouter != null)
            {
                return ((LSM)layouter).OA(null);
            }
            return new LSM().OA(null);
        }

        private static JZM ResolveJzm(MEM layouter)
        {
            if (layouter != null)
            {
                return ((LSM)layouter).LA(null);
            }
            return new LSM().LA(null);
        }
    }
}
