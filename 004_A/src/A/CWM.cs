/*
 * Keeps one shared registry of three factory delegates and two untyped handler slots. The static
 * constructor creates the single instance, stores it so M() returns it, then passes it to MNL.M
 * and PWM.M, which overwrite slots with their own values. That happens after the private
 * constructor has filled the factory slots with defaults, so a default stays only where nothing
 * replaces it. Each getter and setter just reads or writes one field.
 */
namespace A
{
    internal partial class CWM
    {
        /// <summary>
        /// Single-argument function type used for all three factory slots.
        /// </summary>
        public delegate TResult BWM<TArg, TResult>(TArg arg);

        private static CWM instance;
        private BWM<MEM, JYM> jymFactory;
        private BWM<MEM, JZM> jzmFactory;
        private object primaryHandler;
        private object secondaryHandler;
        private BWM<double, MEM> layouterFactory;
        private static BWM<MEM, JYM> defaultJymFactory;
        private static BWM<MEM, JZM> defaultJzmFactory;
        private static BWM<double, MEM> defaultLayouterFactory;
        static CWM()
        {
            CWM registry = new CWM();
            SetInstance(registry);
            MNL.M(registry);
            PWM.M(registry);
        }
        private CWM()
        {
            // Default delegates live in static fields, so each is created at most once and shared
            // by any instance that is built.
            if (defaultJymFactory == null)
            {
                defaultJymFactory = new BWM<MEM, JYM>(CWM.L);
            }
            this.M(defaultJymFactory);
            if (defaultJzmFactory == null)
            {
                defaultJzmFactory = new BWM<MEM, JZM>(CWM.M);
            }
            this.M(defaultJzmFactory);
            if (defaultLayouterFactory == null)
            {
                defaultLayouterFactory = new BWM<double, MEM>(CWM.M);
            }
            this.M(defaultLayouterFactory);
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal static CWM M()
        {
            return instance;
        }
        [System.Runtime.CompilerServices.SpecialName]
        private static void SetInstance(CWM value)
        {
            instance = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public BWM<MEM, JYM> O()
        {
            return jymFactory;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void M(BWM<MEM, JYM> value)
        {
            jymFactory = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public BWM<MEM, JZM> T()
        {
            return jzmFactory;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void M(BWM<MEM, JZM> value)
        {
            jzmFactory = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public object S()
        {
            return primaryHandler;
        }
        /// <summary>
        /// Overload resolution picks a delegate-typed M when the argument is one of those delegate
        /// types, so this overload receives everything else and stores it as primaryHandler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void M(object value)
        {
            primaryHandler = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public object L()
        {
            return secondaryHandler;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void L(object value)
        {
            secondaryHandler = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public BWM<double, MEM> U()
        {
            return layouterFactory;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void M(BWM<double, MEM> value)
        {
            layouterFactory = value;
        }
    }
}
