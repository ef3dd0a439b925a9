/*
 * Holds a single object value with a getter and a setter, and prints it through ToString.
 */
namespace A {
    internal class DJB : QWB {
        protected EJB bba;
        private object value;

        public DJB() {
        }

        public virtual object G() {
            return value;
        }

        public virtual void G(object newValue) {
            value = newValue;
        }


        public override string ToString() {
            // Throws NullReferenceException while no value has been set.
            return value.ToString();
        }
    }
}
