/*
 * Identifies a key by its declaring type and a name. Two keys are equal when both match and their
 * runtime classes, generic argument included, are the same. Both values are set only in the
 * constructor, so the hash computed there stays consistent with equality.
 */
using System;


namespace zaldaNia.Algorithms
{
    public class DpKeyBase<TValue>
    {
        private readonly int cachedHashCode;

        private System.Type declaringType;
        private string name;

        public DpKeyBase(Type declaringType, string name)
        {
            this.DeclaringType = declaringType;
            this.Name = name;
            // Multiplies one hash by 397 and XORs in the other; a null part counts as 0.
            cachedHashCode = (this.DeclaringType != null ? this.DeclaringType.GetHashCode() : 0)*397 ^ (this.Name != null ? this.Name.GetHashCode() : 0);
        }

        public System.Type DeclaringType
        {
            get { return this.declaringType; }
            private set { this.declaringType = value; }
        }

        public string Name
        {
            get { return this.name; }
            private set { this.name = value; }
        }

        #region Equatable and HashCode

        protected bool Equals(DpKeyBase<TValue> other)
        {
            return this.DeclaringType == other.DeclaringType
                && string.Equals(this.Name, other.Name);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Comparing GetType keeps a subclass key from equalling a base key with the same type
            // and name.
            return other.GetType() == this.GetType() && Equals((DpKeyBase<TValue>) other);
        }

        public override int GetHashCode()
        {
            return this.cachedHashCode;
        }

        #endregion
    }
}
