/*
 * Gives bL collections value equality: two are equal when their counts match and s(other) holds.
 * The hash is a sum over the items, so item order does not change it.
 */
namespace b
{
	internal abstract class YGd : Rd, bL
	{
		public override bool Equals(object obj)
		{
			if (obj == this) {
				return true;
			}

			if (!(obj is bL)) {
				return false;
			}

			var other = (RE) obj;
			return other.C == Count && this.s(other);
		}

		public override int GetHashCode()
		{
			int hash = 23;
			Rk items = this.y();
			while (items.H) {
				object item = items.M();
				hash += YRC.I<object>(item, 1000, '\u03D7');
			}

			return hash;
		}

		/// <summary>
		/// Removes every item that other also holds, walking whichever side is smaller. If this
		/// collection is smaller, it removes through its own iterator; otherwise it calls Remove
		/// for each of other's items. Returns whether anything was removed.
		/// </summary>
		public override bool y(RE other)
		{
			bool changed = false;
			if (Count < other.C) {
				Rk items = this.y();
				while (items.H) {
					object item = items.M();
					if (other.Contains(item)) {
						items.R();
						if (!changed) {
							changed = true;
						}
					}
				}
			} else {
				Rk otherItems = other.y();
				while (otherItems.H) {
					object otherItem = otherItems.M();
					if (Remove(otherItem) && !changed) {
						changed = true;
					}
				}
			}

			return changed;
		}

		protected YGd()
		{
		}
	}
}
