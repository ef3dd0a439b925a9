/*
 * Gives every IDataMap member an empty default: setters drop the value and getters return null,
 * false, 0.0 or 0, so a subclass overrides only the typed accessors it actually stores.
 */
namespace zaldaNia.jalsaTro.Algorithms.Router.Polyline
{
    public abstract class DataMapAdapter : IDataMap
    {
        public virtual void Set(object key, object value)
        {
        }

        public virtual object Get(object key)
        {
            return null;
        }

        public virtual void SetBool(object key, bool value)
        {
        }

        public virtual bool GetBool(object key)
        {
            return false;
        }

        public virtual void SetDouble(object key, double value)
        {
        }

        public virtual double GetDouble(object key)
        {
            return 0.0;
        }

        public virtual void SetInt(object key, int value)
        {
        }

        public virtual int GetInt(object key)
        {
            return 0;
        }

        /// <summary>
        /// Instances come only from subclasses, which keep this no-op behaviour for every member
        /// they do not override.
        /// </summary>
        protected DataMapAdapter()
        {
        }
    }
}
