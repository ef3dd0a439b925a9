using System;
using zaldaNia.jalsaTro.Algorithms;
using S;

namespace S
{
	/// <summary>
	/// Represents an directed edge of a digraph surface.
	/// </summary>
	internal sealed class DPP:DPe
	{
	    /// <summary>
	    /// Source node.
	    /// </summary>
	    private DPj source;
	    /// <summary>
	    /// Target node.
	    /// </summary>
	    private DPj target;
	 
	    /// <summary>
	    /// The <c>DPX</c> placeholder this edge is connected to. <c>null</c> if it is hidden.
	    /// </summary>
	    private DPX placeholder=null;
	    /// <summary>
	    /// Whether this edge is marked as <c>HIDDEN</c>.
	    /// </summary>
	    private bool hidden;

	    /// <summary>
	    /// Creates a new <c>DPP</c>.
	    /// </summary>
		/// <param name="from">The source node</param>
		/// <param name="to">The target node</param>
	    internal DPP(DPj from, DPj to)
		{
			source = from;
			target = to;
		}

		/// <summary>
		/// Gets the debugging string for this instance.
		/// </summary>
		public override System.String ToString()
		{
			// crd is inherited and may be null, so its formatted text is appended only when it is
			// set.
			if (crd != null)
				return dT() + "^" + target.dT() + ": " + Kw.BL.F<object>(crd, 741, 640);
			else
				return dT() + "^" + target.dT();
		}
		/// <summary>
		/// Gets the debugging string for this instance. Short version.
		/// </summary>
		internal override System.String dV()
		{
		  return DLP.NXB.c<object, object, object>(dT(), "^", target.dT(), 364, 355);
		}
		internal override DPj dN()
		{
			return source;
		}
		internal DPj H()
		{
			return target;
		}
		internal void P()
		{
			// crd is dereferenced with no null check, so P must only be called once crd is set;
			// the target's U() result is updated only when a target exists.
			crd.E();
			if (target != null) 
				target.U().n();
			return;
		}
		/// <summary>
		/// Marks this edge as <c>HIDDEN</c> and detaches it from its placeholder.
		/// </summary>
		internal void M()
		{
			// The flag is set before detaching, so the edge already reads as hidden when the
			// placeholder's X() runs; clearing the field means VC(DPX) must be called again to
			// reconnect.
			hidden = true;
			if (placeholder != null) 
				placeholder.X();
			placeholder = null;
		}
		/// <summary>
		/// Removes the <c>HIDDEN</c> mark.
		/// </summary>
		internal void B()
		{
		  // Only the flag is cleared; the placeholder stays null until VC(DPX) assigns a new one.
		  hidden = false;
		}
		/// <summary>
		/// Sets the placeholder this edge is connected to.
		/// </summary>
		internal void VC(DPX value)
		{
		  placeholder = value;
		}
		/// <summary>
		/// Gets the id of the source node.
		/// </summary>
		internal override int dT()
		{
		  // The edge reports its source's id, so ToString and dV print the source id, then "^",
		  // then the target id.
		  return source.dT();
		}

		/// <summary>
		/// True when the target's B() value is strictly below bound, so a bound of 0 excludes any
		/// non-negative value.
		/// </summary>
		internal bool VC(int bound)
		{
			return target.B() < bound;
		}
		/// <summary>
		/// Same test as VC(int bound), but for equality with value.
		/// </summary>
		internal bool L(int value)
		{
			return target.B() == value;
		}
		/// <summary>
		/// Whether the edge is marked as <c>HIDDEN</c>.
		/// </summary>
		internal override bool dx()
		{
			return hidden;
		}
	}
}
