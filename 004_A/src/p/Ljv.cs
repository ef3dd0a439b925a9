/*
 * Base for read-only gL implementations. Each setter throws NotSupportedException and T answers
 * false for any key, so subclasses override only what they support.
 */
namespace p
{
    public abstract class Ljv : gL
    {
        public virtual void n(object key, object value)
        {
            throw new System.NotSupportedException();
        }

        public virtual void J(object key, int value)
        {
            throw new System.NotSupportedException();
        }

        public virtual void Q(object key, double value)
        {
            throw new System.NotSupportedException();
        }

        public virtual void L(object key, bool value)
        {
            throw new System.NotSupportedException();
        }

        public virtual bool T(object key)
        {
            return false;
        }

        protected Ljv()
        {
        }
    }
}
