/*
 * Abstract base that owns an eI item list, created as a KD, plus optional Deq and Des references
 * with virtual accessors; hq replaces the list's contents in place, subclasses must implement hm
 * and may override the empty ej.
 */
namespace S
{
	internal abstract class DeM : DeP
	{
		protected eI P;

		protected Deq p = null;

		protected Des cgo = null;

		public DeM()
		{
			this.P = new KD();
		}

		public virtual eI e()
		{
			return Ky.P(this.P);
		}

		public virtual void hq(eI items)
		{
			this.P.Clear();
			this.P.p(items);
		}

		public virtual Deq c()
		{
			return this.p;
		}

		public virtual void hk(Deq value)
		{
			this.p = value;
		}

		public virtual Des d()
		{
			return this.cgo;
		}

		public virtual void hz(Des value)
		{
			this.cgo = value;
		}

		public abstract void hm(DDe graph);

		public virtual void ej()
		{
		}
	}
}
