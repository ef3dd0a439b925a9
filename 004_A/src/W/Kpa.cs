/*
 * Holds three spacing values O, C and S, each 15.0 by default, and copies itself with B(); KKp and
 * Kpv's router callback copy and merge these records for each edge part.
 */
namespace W
{
    public class Kpa
    {
        private double oValue;
        private double cValue;
        private double sValue;

        public Kpa()
        {
            this.oValue = 15.0;
            this.cValue = 15.0;
            this.sValue = 15.0;
        }

        public virtual double O
        {
            get
            {
                return this.oValue;
            }
            set
            {
                this.oValue = value;
            }
        }

        public virtual double C
        {
            get
            {
                return this.cValue;
            }
            set
            {
                this.cValue = value;
            }
        }

        public virtual double S
        {
            get
            {
                return this.sValue;
            }
            set
            {
                this.sValue = value;
            }
        }

        /// <summary>
        /// Builds a plain Kpa through the virtual getters, so a subclass's overridden getters
        /// decide the copied values, but the copy itself is always a base Kpa.
        /// </summary>
        public virtual Kpa B()
        {
            return new Kpa()
            {
                O = this.O,
                C = this.C,
                S = this.S
            };
        }

        /// <summary>
        /// Casts format to string, which throws InvalidCastException when T0 is another class, then
        /// formats first as {0} and second as {1}.
        /// </summary>
        internal static string l<T0, T1, T2>(T0 format, T2 first, T1 second, short seedA, short seedB) where T0 : class
        {
            return string.Format((string) (object) format, (object) first, (object) second);
        }
    }
}
