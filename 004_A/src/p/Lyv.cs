/*
 * Gives every ny accessor a do-nothing default: setters ignore their input, and getters return
 * null, false or 0 by type, so subclasses override only the ones they use.
 */
using p;

namespace p {
    public abstract class Lyv : ny {
        protected Lyv() {}

        public virtual void n(object a, object b) {}

        public virtual object n(object a) {
            return null;
        }

        public virtual void L(object a, bool b) {}

        public virtual bool L(object a) {
            return false;
        }

        public virtual void Q(object a, double b) {}

        public virtual double Q(object a) {
            return 0.0d;
        }

        public virtual void J(object a, int b) {}

        public virtual int J(object a) {
            return 0;
        }
    }
}
