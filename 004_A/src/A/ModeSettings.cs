/*
 * Holds five mode slots, each stored as an sbyte and exposed as AVJ through a virtual property
 * whose setter accepts only the raw values 0, 1 and 2. The constructor seeds every slot with one
 * value through those same setters, so the check applies from construction on.
 */
namespace A {
    public class ModeSettings {
        private sbyte firstMode;
        private sbyte secondMode;
        private sbyte thirdMode;
        private sbyte fourthMode;
        private sbyte fifthMode;

        /// <summary>
        /// Example: a mode whose raw value is 3 fails the check in the FirstMode setter, so the
        /// constructor throws ArgumentException and no instance is returned.
        /// </summary>
        public ModeSettings(AVJ mode) {
            this.FirstMode = mode;
            this.SecondMode = mode;
            this.ThirdMode = mode;
            this.FifthMode = mode;
            this.FourthMode = mode;
        }

        public virtual AVJ SecondMode {
            set {
                // The throw comes before the assignment, so a rejected value leaves the field
                // holding its previous mode.
                if (!this.IsValid((sbyte) value)) {
                    throw new System.ArgumentException();
                }
                this.secondMode = (sbyte) value;
            }
            get {
                return (AVJ) this.secondMode;
            }
        }

        /// <summary>
        /// The check uses the raw numeric value, not named AVJ members. All five setters share it,
        /// so changing the allowed set here changes every slot.
        /// </summary>
        private bool IsValid(sbyte mode) {
            return mode == 1 || mode == 2 || mode == 0;
        }

        public virtual AVJ FourthMode {
            get {
                return (AVJ) this.fourthMode;
            }
            set {
                if (!this.IsValid((sbyte) value)) {
                    throw new System.ArgumentException();
                }
                this.fourthMode = (sbyte) value;
            }
        }

        public virtual AVJ ThirdMode {
            set {
                if (!this.IsValid((sbyte) value)) {
                    throw new System.ArgumentException();
                }
                this.thirdMode = (sbyte) value;
            }
            get {
                return (AVJ) this.thirdMode;
            }
        }

        public virtual AVJ FifthMode {
            get {
                return (AVJ) this.fifthMode;
            }
            set {
                if (!this.IsValid((sbyte) value)) {
                    throw new System.ArgumentException();
                }
                this.fifthMode = (sbyte) value;
            }
        }

        public virtual AVJ FirstMode {
            get {
                return (AVJ) this.firstMode;
            }
            set {
                if (!this.IsValid((sbyte) value)) {
                    throw new System.ArgumentException();
                }
                this.firstMode = (sbyte) value;
            }
        }
    }
}
