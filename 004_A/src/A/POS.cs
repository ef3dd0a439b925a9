/*
 * Wraps one object as a QHS: S() returns it, S(object) replaces it, and ToString forwards to it.
 */
namespace A
{
    internal class POS : QHS
    {
        public virtual object S()
        {
            return content;
        }

        public virtual void S(object value)
        {
            content = value;
        }

        public override string ToString()
        {
            return content.ToString();
        }

        protected XYS bba;

        private object content;
    }
}
