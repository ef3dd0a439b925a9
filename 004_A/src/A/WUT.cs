/*
 * Stores five MQT values, each kept in its own sbyte field and read back by casting. Every setter
 * casts the incoming value to sbyte and runs it through the shared IsValid check, so only the
 * numbers 0, 1 and 2 are ever stored; any other number raises ArgumentException and leaves the
 * field unchanged. The constructor routes its single argument through all five setters.
 */
namespace A
{
    public class WUT 
    {
        
        public WUT(MQT initial)
        {
            // Assignment goes through the checking setters, so an invalid initial throws here at O
            // before any other value is set; for example, an initial whose sbyte form is 3 fails
            // IsValid and no object is built.
            this.O = initial;
            this.I = initial;
            this.H = initial;
            this.W = initial;
            this.U = initial;
        }
        
        public virtual MQT I
        {
            get
            {
                return (MQT) this.iValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new System.ArgumentException();
                }
                this.iValue = (sbyte) value;
                return;
            }
        }
        
        /// <summary>
        /// Shared by all five setters; it accepts exactly 0, 1 and 2, so -1 or 3 returns false.
        /// </summary>
        private bool IsValid(sbyte value)
        {
            return value == 0 || value == 1 || value == 2;
        }
        
        public virtual MQT U
        {
            get
            {
                return (MQT) this.uValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new System.ArgumentException();
                }
                this.uValue = (sbyte) value;
                return;
            }
        }
        
        public virtual MQT H
        {
            get
            {
                return (MQT) this.hValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new System.ArgumentException();
                }
                this.hValue = (sbyte) value;
                return;
            }
        }
        
        public virtual MQT W
        {
            get
            {
                return (MQT) this.wValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new System.ArgumentException();
                }
                this.wValue = (sbyte) value;
                return;
            }
        }
        
        public virtual MQT O
        {
            get
            {
                return (MQT) this.oValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new System.ArgumentException();
                }
                this.oValue = (sbyte) value;
                return;
            }
        }
        
        /// <summary>
        /// Each backing field starts at 0, which IsValid accepts, until the constructor assigns it.
        /// </summary>
        private sbyte oValue;
        
        private sbyte iValue;
        
        private sbyte hValue;
        
        private sbyte uValue;
        
        private sbyte wValue;
    }
}
