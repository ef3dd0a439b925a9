/*
 * Holds a port candidate's direction, attached data, location and owning node; only the data can
 * be changed after construction.
 */
using System;
namespace A{
	/// <summary> Represents a port candidate at a node. </summary>
    public class KQE:RQE {
		private QQE direction;
		private System.Object data;
		private KSE node;
		private TY location;
		/// <summary>
		/// The AY form wraps the location in a new TY, while the TY form stores the given object as
		/// is, so it stays shared with the caller.
		/// </summary>
		public KQE(QQE direction, System.Object data, AY location, KSE node) {
			this.direction = direction;
			this.data = data;
			this.node = node;
			this.location = new TY(location);
		}
		public KQE(QQE direction, System.Object data, TY location, KSE node) {
			this.direction = direction;
			this.data = data;
			this.location = location;
			this.node = node;
		}
        virtual public AY R {
			get {
				return location.U;
			}
			
		}
        virtual public TY K {
			get {
				return location;
			}
			
		}
        virtual public QQE V {
			get {
				return direction;
			}
			
		}
        virtual public System.Object F {
			get {
				return data;
			}
			
			set {
				data = value;
			}
			
		}
        virtual public KSE I {
			get {
				return node;
			}
			
		}
	}
}
