/*
 * Stores one value per graph element in slot xi of the element's own object array L, reached by
 * casting the key to KBE, so several such maps can share one element's storage through different
 * indices. When the array is too short, detected by length or by IndexOutOfRangeException, setters
 * call V.S with the current length and V.wv and then repeat themselves. When the length check
 * fails, getters return null, false, 0 or 0.0. On the exception, M, J and D call V.S and repeat,
 * while Q calls V.S and returns null.
 */
namespace A {
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class ECS : IEE {
		internal int xi;
		internal string xj;
		internal bool F;
		internal OSS V;
		internal ECS(int index, string name, OSS store) {
			xi = index;
			xj = name;
			V = store;
		}
		internal static readonly System.Nullable<int>[] I = MBS.I;
		internal static readonly System.Nullable<int>[] Z = MBS.Z;
		public void H(object key, object value) {
			try {
				if (((KBE)key).L.Length > xi) {
					((KBE)key).L[xi] = value;
				} else {
					KBE holder = (KBE)key;
					V.S(holder, holder.L.Length, V.wv);
					H(key, value);
				}
			} catch (System.IndexOutOfRangeException) {
				KBE holder = (KBE)key;
				V.S(holder, holder.L.Length, V.wv);
				H(key, value);
			}
		}
		public object Q(object key) {
			try {
				if (((KBE)key).L.Length > xi) {
					return ((KBE)key).L[xi];
				} else {
					return null;
				}
			} catch (System.IndexOutOfRangeException) {
				KBE holder = (KBE)key;
				V.S(holder, holder.L.Length, V.wv);
				return null;
			}
		}
		public void U(object key, bool value) {
			try {
				if (((KBE)key).L.Length > xi) {
					((KBE)key).L[xi] = value ? true : false;
				} else {
					KBE holder = (KBE)key;
					V.S(holder, holder.L.Length, V.wv);
					U(key, value);
				}
			} catch (System.IndexOutOfRangeException) {
				KBE holder = (KBE)key;
				V.S(holder, holder.L.Length, V.wv);
				U(key, value);
			}
		}
		public bool M(object key) {
			try {
				if (((KBE)key).L.Length > xi) {
					object value = ((KBE)key).L[xi];
					if (value != null) {
						// The stored object is unboxed as bool? first, so a slot holding another
						// type throws InvalidCastException.
						return MAC.R((System.IConvertible) (bool?)value);
					} else {
						return false;
					}
				} else {
					return false;
				}
			} catch (System.IndexOutOfRangeException) {
				KBE holder = (KBE)key;
				V.S(holder, holder.L.Length, V.wv);
				return M(key);
			}
		}
		/// <summary>
		/// A nonnegative value below I.Length is stored as I[value], and a negative value above
		/// -Z.Length as Z[-value]; for example, -3 with a Z of length 10 stores Z[3]. Any other
		/// value is stored directly.
		/// </summary>
		public void G(object key, int value) {
			try {
				if (((KBE)key).L.Length > xi) {
					if (value < 0) {
						if (value > -(Z.Length)) {
							((KBE)key).L[xi] = Z[-value];
						} else {
							((KBE)key).L[xi] = value;
						}
					} else {
						if (value < I.Length) {
							((KBE)key).L[xi] = I[value];
						} else {
							((KBE)key).L[xi] = value;
						}
					}
				} else {
					KBE holder = (KBE)key;
					V.S(holder, holder.L.Length, V.wv);
					G(key, value);
				}
			} catch (System.IndexOutOfRangeException) {
				KBE holder = (KBE)key;
				V.S(holder, holder.L.Length, V.wv);
				G(key, value);
			}
		}
		public int J(object key) {
			try {
				if (((KBE)key).L.Length > xi) {
					object value = ((KBE)key).L[xi];
					if (value != null) {
						return MAC.P((System.IConvertible) value);
					} else {
						return 0;
					}
				} else {
					return 0;
				}
			} catch (System.IndexOutOfRangeException) {
				KBE holder = (KBE)key;
				V.S(holder, holder.L.Length, V.wv);
				return J(key);
			}
		}
		public void O(object key, double value) {
			try {
				if (((KBE)key).L.Length > xi) {
					((KBE)key).L[xi] = value;
				} else {
					KBE holder = (KBE)key;
					V.S(holder, holder.L.Length, V.wv);
					O(key, value);
				}
			} catch (System.IndexOutOfRangeException) {
				KBE holder = (KBE)key;
				V.S(holder, holder.L.Length, V.wv);
				O(key, value);
			}
		}
		public double D(object key) {
			try {
				if (((KBE)key).L.Length > xi) {
					object value = ((KBE)key).L[xi];
					if (value != null) {
						return MAC.V((System.IConvertible)value);
					} else {
						return 0.0;
					}
				} else {
					return 0.0;
				}
			} catch (System.IndexOutOfRangeException) {
				KBE holder = (KBE)key;
				V.S(holder, holder.L.Length, V.wv);
				return D(key);
			}
		}
		public override string ToString() {
			return  GetType() + " : " + xj + " : " + xi;
		}
		/// <summary>
		/// F starts false, R sets it, and nothing here clears it.
		/// </summary>
		public bool K() {
			return F;
		}
		public void R() {
			F = true;
		}
	}
}
