using System;

namespace A
{
    /// <summary>
	/// Adapts a map to read from and a map to write to into a data provider that returns a shared value accessor for each key.
	/// </summary>
	/// <seealso cref="XOR">
	/// </seealso>
    public class WOR : BXR
    {
        /// <summary>
	    /// The map the values are read from.
	    /// </summary>
        private BXR readMap;

        /// <summary>
	    /// The map the values are written to.
	    /// </summary>
        private EXR writeMap;

        /// <summary>
	    /// The shared temporary output value.
	    /// </summary>
        private UOR accessor;

        /// <summary>
        /// The single map serves as both the read map and the write map.
        /// </summary>
        public WOR(HXR R) : this((EXR)R, (BXR)R)
        {
        }

        public WOR(KRR R) : this((EXR)R, (BXR)R)
        {
        }

        public WOR(NXR R) : this((EXR)R, (BXR)R)
        {
        }

        public WOR(EXR R, BXR L)
        {
            this.accessor = new UOR(this);
            this.readMap = L;
            this.writeMap = R;
        }

        /// <summary>
        /// The same accessor instance is returned for every key, re-targeted each time. A caller
        /// must use it before the next O call, because the call changes the key it points to.
        /// </summary>
        public virtual object O(object R)
        {
            this.accessor.R = R;
            return this.accessor;
        }

        /// <summary>
        /// This provider only serves accessors; the typed getters give fixed defaults.
        /// </summary>
        public virtual bool K(object R)
        {
            return false;
        }

        public virtual double G(object R)
        {
            return 0.0d;
        }

        public virtual int F(object R)
        {
            return 0;
        }

        internal sealed class UOR : XOR
        {
            internal object R;
            private readonly WOR owner;

            internal UOR(WOR R)
            {
                this.owner = R;
            }

            /// <summary>
            /// Reading or writing without a key, or without the matching map, throws
            /// InvalidOperationException.
            /// </summary>
            public int S
            {
                get
                {
                    if (this.R == null)
                    {
                        throw new System.InvalidOperationException();
                    }
                    if (this.owner.readMap == null)
                    {
                        throw new System.InvalidOperationException();
                    }
                    return this.owner.readMap.F(this.R);
                }
                set
                {
                    if (this.R == null)
                    {
                        throw new System.InvalidOperationException();
                    }
                    if (this.owner.writeMap == null)
                    {
                        throw new System.InvalidOperationException();
                    }
                    this.owner.writeMap.P(this.R, value);
                }
            }

            /// <summary>
            /// Tells whether S can be read without throwing.
            /// </summary>
            public bool U()
            {
                return this.R != null && this.owner.readMap != null;
            }
        }
    }
}
