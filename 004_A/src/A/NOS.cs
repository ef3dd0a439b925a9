/*
 * Attaches one value to each XYS item of an OYS, keeping the values in a VAC keyed by item. S(OHS)
 * walks bay with LOS, and COS asks the factory for a value per item and stores it. Values that are
 * QHS are also given their key and this owner. F returns the value stored for the root, so it
 * depends on S(OHS) having run first.
 */
namespace A
{
    internal class NOS : GHS
    {
        public NOS(OYS S)
        {
            bay = S;
            values = new VAC();
        }

        public virtual void S()
        {
            this.values.U();
        }

        public virtual OYS P()
        {
            return this.bay;
        }

        public virtual IHS F()
        {
            // Casts the OYS root through object to XYS and looks up its stored value, not the root
            // item itself.
            XYS root = (XYS)(object)this.bay.F();
            return (IHS)this.S(root);
        }

        public virtual void S(OHS factory)
        {
            LOS.S(new COS(this, factory), (GHS)bay);
        }

        public virtual void S(XYS key, object value)
        {
            values.D(key, value);
        }

        public virtual object S(XYS key)
        {
            return values.M(key);
        }

        protected OYS bay;

        private IVC values;

        protected class COS : FHS
        {
            private OHS factory;

            private readonly NOS owner;

            public COS(NOS owner, OHS factory)
            {
                this.owner = owner;
                this.factory = factory;
            }

            /// <summary>
            /// The factory's K() is called once per visited item. A QHS value gets its item through
            /// S(XYS) and its owner through S(NOS).
            /// </summary>
            public virtual void T(IHS item)
            {
                XYS key = (XYS)(object)item;
                object value = factory.K();
                owner.S(key, value);
                if (value is QHS)
                {
                    ((QHS)value).S(key);
                    ((QHS)value).S(owner);
                }
            }
        }
    }
}
