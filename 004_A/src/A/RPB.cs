/*
 * Holds five SZB settings, each stored as an sbyte and read back by casting. Every setter accepts
 * only the numeric values 0, 1 or 2 and throws ArgumentException for anything else, so a stored
 * value always stays in that range.
 */
namespace A
{
    using System;

    public class RPB
    {
        /// <summary>
        /// Written only through the setters, so each field holds 0, 1 or 2.
        /// </summary>
        private sbyte mValue;
        private sbyte pValue;
        private sbyte uValue;
        private sbyte sValue;
        private sbyte iValue;

        /// <summary>
        /// Routes the value through each validating setter, so a value outside 0 to 2 throws here.
        /// Because the setters are virtual, a derived override runs before the derived constructor
        /// body.
        /// </summary>
        public RPB(SZB initialValue)
        {
            this.M = initialValue;
            this.P = initialValue;
            this.U = initialValue;
            this.I = initialValue;
            this.S = initialValue;
        }

        public virtual SZB P
        {
            get
            {
                return (SZB) this.pValue;
            }
            set
            {
                // Checks the numeric value after the cast: an SZB equal to 3 is rejected.
                if (!this.IsValid((sbyte) value))
                {
                    throw new ArgumentException();
                }
                this.pValue = (sbyte) value;
            }
        }

        /// <summary>
        /// Shared by all five setters as the single range rule.
        /// </summary>
        private bool IsValid(sbyte value)
        {
            return value == 0 || value == 1 || value == 2;
        }

        public virtual SZB S
        {
            get
            {
                return (SZB) this.sValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new ArgumentException();
                }
                this.sValue = (sbyte) value;
            }
        }

        public virtual SZB U
        {
            get
            {
                return (SZB) this.uValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new ArgumentException();
                }
                this.uValue = (sbyte) value;
            }
        }

        public virtual SZB I
        {
            get
            {
                return (SZB) this.iValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new ArgumentException();
                }
                this.iValue = (sbyte) value;
            }
        }

        /// <summary>
        /// Follows the same check-then-store pattern.
        /// </summary>
        public virtual SZB M
        {
            get
            {
                return (SZB) this.mValue;
            }
            set
            {
                if (!this.IsValid((sbyte) value))
                {
                    throw new ArgumentException();
                }
                this.mValue = (sbyte) value;
            }
        }
    }
}
