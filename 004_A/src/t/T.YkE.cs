/*
 * Gives typed access to one slot, index j, in the object array p of qU holders. When p is too
 * short, each setter asks the owner Q to extend it through Q.U(holder, current length, Q.W) and
 * then calls itself again. The same recovery runs whenever an IndexOutOfRangeException is caught.
 * Getters return a default (null, false or 0) for a slot past the end or a null slot, and they
 * grow the array only on the exception path. H is a flag that k sets and b reports.
 */
using System;
using sy;
using vv;
namespace T {
    internal sealed class YkE : fY {
        internal int j;
        internal string J;
        internal bool H;
        internal qE Q;
        internal static readonly int?[] u = new int?[127];
        internal static readonly int?[] W = new int?[127];
        static YkE() {
            for (int i = u.Length - 1; i >= 0; i--) {
                u[i] = i;
            }
            for (int i = W.Length - 1; i >= 0; i--) {
                W[i] = -i;
            }
        }
        internal YkE(int index, string name, qE owner) {
            this.j = index;
            this.J = name;
            this.Q = owner;
        }
        public void U(object item, object value) {
            try {
                // The retry relies on Q.U lengthening p past j, so that the recursive call can
                // store the value directly.
                if (((qU) item).p.Length <= j) {
                    qU holder = (qU) item;
                    Q.U(holder, holder.p.Length, Q.W);
                    this.U(item, value);
                    return;
                }
                ((qU) item).p[j] = value;
            } catch (System.IndexOutOfRangeException) {
                qU holder = (qU) item;
                Q.U(holder, holder.p.Length, Q.W);
                this.U(item, value);
            }
        }
        public object S(object item) {
            try {
                if (((qU) item).p.Length > j) {
                    return ((qU) item).p[j];
                }
                else {
                    // A slot past the end of the array reads as null, the same as a slot never
                    // written.
                    return null;
                }
            } catch (System.IndexOutOfRangeException) {
                qU holder = (qU) item;
                Q.U(holder, holder.p.Length, Q.W);
                return null;
            }
        }
        public void N(object item, bool value) {
            try {
                if (((qU) item).p.Length <= j) {
                    qU holder = (qU) item;
                    Q.U(holder, holder.p.Length, Q.W);
                    this.N(item, value);
                    return;
                }
                ((qU) item).p[j] = value ? true : false;
            } catch (System.IndexOutOfRangeException) {
                qU holder = (qU) item;
                Q.U(holder, holder.p.Length, Q.W);
                this.N(item, value);
            }
        }
        public bool A(object item) {
            try {
                if (((qU) item).p.Length <= j) {
                    return false;
                }
                object stored = ((qU) item).p[j];
                if (stored == null) {
                    return false;
                }
                // A null slot reads as false.
                return (bool) stored;
            } catch (System.IndexOutOfRangeException) {
                qU holder = (qU) item;
                Q.U(holder, holder.p.Length, Q.W);
                return this.A(item);
            }
        }
        public void I(object item, int value) {
            try {
                if (((qU) item).p.Length <= j) {
                    qU holder = (qU) item;
                    Q.U(holder, holder.p.Length, Q.W);
                    this.I(item, value);
                    return;
                }
                // Values from -126 to 126 are taken from the tables. The test value > -127 covers
                // -126..-1 through W[-value], so -5 reads W[5], which is -5, and 0..126 uses
                // u[value]. Anything outside that range is stored as it is, and in every case the
                // stored number equals value.
                if (value < 0) {
                    if (value > -W.Length) {
                        ((qU) item).p[j] = W[-value];
                    } else {
                        ((qU) item).p[j] = value;
                    }
                }
                else {
                    if (value < u.Length) {
                        ((qU) item).p[j] = u[value];
                    } else {
                        ((qU) item).p[j] = value;
                    }
                }
            } catch (System.IndexOutOfRangeException) {
                qU holder = (qU) item;
                Q.U(holder, holder.p.Length, Q.W);
                this.I(item, value);
            }
        }
        public int T(object item) {
            try {
                if (((qU) item).p.Length <= j) {
                    return 0;
                }
                object stored = ((qU) item).p[j];
                if (stored == null) {
                    return 0;
                }
                // The stored object goes through fR.n as an IConvertible rather than being unboxed
                // as an int.
                return fR.n((System.IConvertible) stored);
            } catch (System.IndexOutOfRangeException) {
                qU holder = (qU) item;
                Q.U(holder, holder.p.Length, Q.W);
                return this.T(item);
            }
        }
        public void y(object item, double value) {
            try {
                if (((qU) item).p.Length <= j) {
                    qU holder = (qU) item;
                    Q.U(holder, holder.p.Length, Q.W);
                    this.y(item, value);
                    return;
                }
                ((qU) item).p[j] = value;
            } catch (System.IndexOutOfRangeException) {
                qU holder = (qU) item;
                Q.U(holder, holder.p.Length, Q.W);
                this.y(item, value);
            }
        }
        public double D(object item) {
            try {
                if (((qU) item).p.Length <= j) {
                    return 0;
                }
                object stored = ((qU) item).p[j];
                if (stored == null) {
                    return 0;
                }
                // As in T, the stored object passes through fR.t as an IConvertible, and a missing
                // or null slot gives 0.
                return fR.t((System.IConvertible) stored);
            } catch (System.IndexOutOfRangeException) {
                qU holder = (qU) item;
                Q.U(holder, holder.p.Length, Q.W);
                return this.D(item);
            }
        }
        public override string ToString() {
            // Joins YxB.n's rendering of this object, the name J and the index j, separated by " :
            // ".
            return YxB.n<object>(this, 566, 528) + " : " + J + " : " + j;
        }
        public bool b() {
            return H;
        }
        public void k() {
            this.H = true;
        }
    }
}
