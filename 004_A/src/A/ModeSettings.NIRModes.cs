/*
 * Stores five mode settings of type NIR, each kept in its own sbyte field. Every property setter
 * casts the value to sbyte and passes it to IsValidMode, which accepts only 0, 1 or 2, and throws
 * ArgumentException for anything else. The constructor fills all five from one value through those
 * same setters, so construction is checked too.
 */
namespace A {
    using System;
    
    public class ModeSettings {
        /// <summary>
        /// The five backing fields hold the sbyte form of the mode, and each getter casts it back
        /// to NIR on read.
        /// </summary>
        private sbyte fifthMode;
        private sbyte firstMode;
        private sbyte thirdMode;
        private sbyte secondMode;
        private sbyte fourthMode;
        
        /// <summary>
        /// If mode is not 0, 1 or 2, the first assignment (Fifth) throws, so no object is created
        /// and no later setter runs.
        /// </summary>
        public ModeSettings(NIR mode) {
            this.Fifth = mode;
            this.First = mode;
            this.Third = mode;
            this.Fourth = mode;
            this.Second = mode;
        }
        
        public virtual NIR First {
            get {
                return (NIR)this.firstMode;
            }
            set {
                // Example: a value whose sbyte form is 3 fails the check, and firstMode keeps its
                // previous value.
                if (!IsValidMode(((sbyte)(value)))) {
                    throw new System.ArgumentException();
                }
                this.firstMode = ((sbyte)(value));
            }
        }
        
        /// <summary>
        /// Returns true for exactly 0, 1 and 2, and false for any other value, such as -1 or 3.
        /// </summary>
        private bool IsValidMode(sbyte mode) {
            if (((mode == 1) 
                        || (mode == 2))) {
                return true;
            }
            if ((mode == 0)) {
                return true;
            }
            return false;
        }
        
        public virtual NIR Second {
            get {
                return (NIR)this.secondMode;
            }
            set {
                if (!IsValidMode(((sbyte)(value)))) {
                    throw new System.ArgumentException();
                }
                this.secondMode = ((sbyte)(value));
            }
        }
        
        public virtual NIR Third {
            get {
                return (NIR)this.thirdMode;
            }
            set {
                if (!IsValidMode(((sbyte)(value)))) {
                    throw new System.ArgumentException();
                }
                this.thirdMode = ((sbyte)(value));
            }
        }
        
        public virtual NIR Fourth {
            get {
                return (NIR)this.fourthMode;
            }
            set {
                if (!IsValidMode(((sbyte)(value)))) {
                    throw new System.ArgumentException();
                }
                this.fourthMode = ((sbyte)(value));
            }
        }
        
        public virtual NIR Fifth {
            get {
                return (NIR)this.fifthMode;
            }
            set {
                if (!IsValidMode(((sbyte)(value)))) {
                    throw new System.ArgumentException();
                }
                this.fifthMode = ((sbyte)(value));
            }
        }
    }
}
