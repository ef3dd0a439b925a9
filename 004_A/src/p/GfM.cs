namespace p {
	/// <summary>
	/// Abstract data map whose accessors do nothing by default.
	/// </summary>
	public abstract class GfM : WQ
	{
		/// <summary>
		/// All accessors do nothing: reads return null, false or 0 unless a subclass overrides
		/// them.
		/// </summary>
		public virtual void V(object key, object value) {
		}

		public virtual object g(object key) {
			return null;
		}

		public virtual void Y(object key, bool value) {
		}

		public virtual bool z(object key) {
			return false;
		}

		public virtual void N(object key, double value) {
		}

		public virtual double T(object key) {
			return 0;
		}


		public virtual void J(object key, int value) {
		}

		public virtual int U(object key)  {
			return 0;
		}
	}
}
