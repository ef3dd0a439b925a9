using System;

namespace A {
    /// <summary>
    /// Keeps five independent slots, each stored as an sbyte and read back as FRK. Every write goes
    /// through a property setter, so each slot only ever holds 0, 1 or 2.
    /// </summary>
    public class GAK {
        private sbyte uState;
        private sbyte gState;
        private sbyte dState;
        private sbyte oState;
        private sbyte sState;
        /// <summary>
        /// Assigns K to all five slots through the setters. A K outside 0 to 2 therefore makes
        /// construction throw ArgumentException, while a K of 2 leaves every slot at 2.
        /// </summary>
        public GAK(FRK K) {
            U = K;
            G = K; D = K; S = K; O = K;
        }

        public virtual FRK G {
            get { return (FRK)gState; }
            set { 
                // The value is checked after the cast to sbyte, and a rejected value leaves the
                // stored state unchanged.
                if(!IsValid((sbyte)value)) {
                    throw new ArgumentException();
                }
                gState = (sbyte)value;
            }
        }

        /// <summary>
        /// Accepts exactly 0, 1 and 2, so 3 or -1 returns false.
        /// </summary>
        private bool IsValid(sbyte state) {
            return state==1 || state==2 || state==0;
        }

        public virtual FRK O {
            get { return (FRK)oState; }
            set { 
                if(!IsValid((sbyte)value)) {
                    throw new ArgumentException();
                }
                oState = (sbyte)value;
            }
        }

        public virtual FRK D {
            get { return (FRK)dState; }
            set { 
                if(!IsValid((sbyte)value)) {
                    throw new ArgumentException();
                }
                dState = (sbyte)value;
            }
        }

        public virtual FRK S {
            get { return (FRK)sState; }
            set { 
                if(!IsValid((sbyte)value)) {
                    throw new ArgumentException();
                }
                sState = (sbyte)value;
            }
        }

        public virtual FRK U {
            get { return (FRK)uState; }
            set { 
                if(!IsValid((sbyte)value)) {
                    throw new ArgumentException();
                }
                uState = (sbyte)value;
            }
        }
    }
}
