/*
 * Two helpers live here. AcW reads and writes one slot, at index Q, of the object array r held by
 * each owner cast to QM; where the array is too short, or an index exception is caught, it calls
 * P.q with the holder, its current length and P.n, and then mostly retries the same access. Acp is
 * a union-find over SAq nodes. pf(object) makes a one-element set, pf(SAq) finds the root and
 * compresses the path to it, r unites two sets by size, and D tests whether two elements share a
 * root.
 */
namespace E {
	using zaldaNia.jalsaTro.Algorithms;

	using System;
	using ArrayList = System.Collections.ArrayList;

	/// <summary> 
	/// Stores mapped data in one slot of the data arrays of the mapped objects. 
	/// The arrays are enlarged on demand. 
	/// </summary> 
	internal sealed class AcW:Yv {
		internal int Q;
		internal string j;
		internal bool l;
		internal QE P;

		/// <summary>
		/// a1 becomes the slot index Q, a2 the name shown by ToString, and a3 the object P whose q
		/// and n are used when an array is too short.
		/// </summary>
		internal AcW(int a1, string a2, QE a3) {
			Q = a1;
			j = a2;
			P = a3;
		}

		public void  v(object owner, object value) {
			try {
				if (((QM) owner).r.Length > Q) {
					((QM) owner).r[Q] = value;
				}
				else {
					QM holder = (QM) owner;
					P.q(holder, holder.r.Length, P.n);
					v(owner, value);
				}
			}
			catch (System.IndexOutOfRangeException) {
				QM holder = (QM) owner;
				P.q(holder, holder.r.Length, P.n);
				v(owner, value);
			}
		}

		/// <summary>
		/// Unlike the setters, a short array returns null here without calling P.q; only the
		/// exception path calls P.q before returning null.
		/// </summary>
		public object E(object owner) {
			try {
				if (((QM) owner).r.Length > Q) {
					return ((QM) owner).r[Q];
				}
				return null;
			}
			catch (System.IndexOutOfRangeException) {
				QM holder = (QM) owner;
				P.q(holder, holder.r.Length, P.n);
				return null;
			}
		}

		public void  q(object owner, bool value) {
			try {
				if (((QM) owner).r.Length > Q) {
					((QM) owner).r[Q] = value;
				}
				else {
					QM holder = (QM) owner;
					P.q(holder, holder.r.Length, P.n);
					q(owner, value);
				}
			}
			catch (System.IndexOutOfRangeException) {
				QM holder = (QM) owner;
				P.q(holder, holder.r.Length, P.n);
				q(owner, value);
			}
		}

		public bool Z(object owner) {
			try {
				if (((QM) owner).r.Length > Q) {
					object value = ((QM) owner).r[Q];
					if (value != null) {
						// An empty slot reads as false, just as it reads as 0 or 0d in C and L.
						return jA.s((System.IConvertible) (bool?) value);
					}
					return false;
				}
				return false;
			}
			catch (System.IndexOutOfRangeException) {
				QM holder = (QM) owner;
				P.q(holder, holder.r.Length, P.n);
				return Z(owner);
			}
		}

		/// <summary>
		/// Ints are not always stored as given. If a table entry exists for the value, that entry
		/// is stored instead: D[-value] for negatives and bwp[value] for non-negatives. For
		/// example, -3 stores D[3] when D.Length exceeds 3, but stores -3 itself when D.Length is 3
		/// or less.
		/// </summary>
		public void  O(object owner, int value) {
			try {
				if (((QM) owner).r.Length <= Q) {
					QM holder = (QM) owner;
					P.q(holder, holder.r.Length, P.n);
					O(owner, value);
				}
				else if (value < 0) {
					if (value <= -D.Length) {
						((QM) owner).r[Q] = value;
					}
					else {
						((QM) owner).r[Q] = D[-value];
					}
				}
				else if (value >= bwp.Length) {
					((QM) owner).r[Q] = value;
				}
				else {
					((QM) owner).r[Q] = bwp[value];
				}
			}
			catch (System.IndexOutOfRangeException) {
				QM holder = (QM) owner;
				P.q(holder, holder.r.Length, P.n);
				O(owner, value);
			}
		}

		public int C(object owner) {
			try {
				if (((QM) owner).r.Length > Q) {
					object value = ((QM) owner).r[Q];
					if (value != null) {
						return jA.K((System.IConvertible) value);
					}
					return 0;
				}
				return 0;
			}
			catch (System.IndexOutOfRangeException) {
				QM holder = (QM) owner;
				P.q(holder, holder.r.Length, P.n);
				return C(owner);
			}
		}

		public void  x(object owner, double value) {
			try {
				if (((QM) owner).r.Length > Q) {
					((QM) owner).r[Q] = value;
				}
				else {
					QM holder = (QM) owner;
					P.q(holder, holder.r.Length, P.n);
					x(owner, value);
				}
			}
			catch (System.IndexOutOfRangeException) {
				QM holder = (QM) owner;
				P.q(holder, holder.r.Length, P.n);
				x(owner, value);
			}
		}

		public double L(object owner) {
			try {
				if (((QM) owner).r.Length > Q) {
					object value = ((QM) owner).r[Q];
					if (value != null) {
						return jA.D((System.IConvertible) value);
					}
					return 0d;
				}
				return 0d;
			}
			catch (System.IndexOutOfRangeException) {
				QM holder = (QM) owner;
				P.q(holder, holder.r.Length, P.n);
				return L(owner);
			}
		}

		public override System.String ToString() {
			return string.Concat(new object[] { zA.n<object>(this, '\u0096', 241), " : ", j, " : ", Q });
		}

		public bool b() {
			return l;
		}

		public void  K() {
			l = true;
		}

		/// <summary>
		/// Both tables are shared by every instance and are read only by O.
		/// </summary>
		internal static readonly System.Nullable<int>[] bwp = zz.bvs;
		internal static readonly System.Nullable<int>[] D = zz.bvt;
	}

	/// <summary> 
	/// Union-find structure over wrapped objects with path compression and 
	/// union by size. 
	/// </summary> 
	internal sealed class Acp {
		public Acp() {
		}

		/// <summary> Creates a new set containing only the given object.</summary> 
		public Acp.SAq pf(object p_data) {
			Acp.SAq set = new Acp.SAq(p_data);
			return set;
		}

		/// <summary> Returns the representative of the set of p_elem and compresses the path.</summary> 
		public Acp.SAq pf(Acp.SAq p_elem) {
			// A null parent marks a root, so a root is returned without walking.
			Acp.SAq next = p_elem.g;
			if (next == null) {
				return p_elem;
			}
			Acp.SAq root = p_elem;
			while (root.g != null) {
				root = root.g;
			}
			// Every node on the old path is repointed at the root. For example, the chain
			// a->b->c->root ends with a, b and c each pointing straight at root.
			while (next != root) {
				p_elem.g = root;
				p_elem = next;
				next = p_elem.g;
			}
			return root;
		}

		/// <summary> Returns true if both elements belong to the same set.</summary> 
		public bool D(Acp.SAq p_first, Acp.SAq p_second) {
			// Both lookups also compress their paths as a side effect.
			return pf(p_first) == pf(p_second);
		}

		/// <summary> Unites the sets of both elements, attaching the smaller set to the larger one.</summary> 
		public void  r(Acp.SAq p_first, Acp.SAq p_second) {
			p_first = pf(p_first);
			p_second = pf(p_second);
			if (p_first == p_second) {
				return ;
			}
			// Sizes are updated only on roots. Ties attach the first root under the second. For
			// example, sizes 2 and 3 give a second root of size 5.
			if (p_first.y <= p_second.y) {
				p_first.g = p_second;
				p_second.y += p_first.y;
			}
			else {
				p_second.g = p_first;
				p_first.y += p_second.y;
			}
		}

		/// <summary>
		/// Clears p_elem's parent link and sets that parent's size to 1.
		/// </summary>
		internal void  P(Acp.SAq p_elem) {
			Acp.SAq parent = p_elem.g;
			if (parent != null) {
				parent.y = 1;
				p_elem.g = null;
			}
		}

		/// <summary> Detaches all elements of the given list.</summary> 
		public void  pf(jE p_list) {
			jM cursor = p_list.M();
			while (cursor.P) {
				Acp.SAq elem = (Acp.SAq) cursor.g();
				P(elem);
			}
		}

		/// <summary> Returns the object wrapped by p_elem.</summary> 
		public object Q(Acp.SAq p_elem) {
			return p_elem.bws;
		}

		internal sealed class SAq {
			internal Acp.SAq g;
			internal int y;
			internal object bws;

			internal SAq(object p_data) {
				// A new node is its own root with a set size of 1.
				y = 1;
				g = null;
				bws = p_data;
			}
		}
	}
}
