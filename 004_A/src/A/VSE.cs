/*
 * Typed KSE collection over MBE: accessors cast MBE results to KSE, enumeration wraps HE() in
 * MES.QES<KSE>, and OS() returns an FSE bound to this instance, which the copy constructor hands
 * to the REE base constructor.
 */
namespace A
{
	using System.Collections;
	using System.Collections.Generic;

	public class VSE : MBE, IEnumerable<KSE>
	{
		public VSE() { }
		public VSE(REE S) : base(S) { }
		public VSE(REE S, OBE P) : base(S, P) { }
		public VSE(HG S) : base(S) { }
		/// <summary>
		/// Adds items in array order through I; a null array throws at S.Length.
		/// </summary>
		public VSE(KSE[] S) { for (int i = 0; i < S.Length; i++) I(S[i]); }
		public VSE(KSE S) { I(S); }
		public VSE(VSE S) : this(S.OS()) { }
		
		public virtual REE OS() { return new FSE(this); }
		public virtual KSE GS() { return (KSE)W; }
		public virtual KSE WS() { return (KSE)CE; }
		public virtual KSE XS() { return (KSE)BE(); }
		public virtual KSE[] BC() { return (KSE[])(object)GE(new KSE[Count]); }
		
		public IEnumerator<KSE> GetEnumerator() {
			return new MES.QES<KSE>(HE());
		}
		
		internal class FSE : QBE, REE
		{
			readonly VSE S;
			internal FSE(VSE S) : base(S) { this.S = S; }
			public virtual KSE RE { get { return (KSE)SE; } }
			/// <summary>
			/// BE runs only if O is still false after G.
			/// </summary>
			public virtual void LE() { G(); if (!O) BE(); }
			public virtual void TE() { W(); if (!O) EE(); }
		}
	}
}
