using zaldaNia.jalsaTro.Algorithms;

namespace k {
  /// <summary>
  /// iterator implementation for NodeList
  /// </summary>
  internal sealed class cyM : clF {
    internal cQ o;
	internal static char[] Tf;
	
	/// <summary>
	/// standard constructor
	/// </summary>
	/// <param name="list">
	/// a node list
	/// </param>
	internal cyM(cN list) 
	{ 
	  o = list.y();
	}
	[System.Runtime.CompilerServices.SpecialName]
	public cli hd() {
	  return (cli)o.g;
	}
	/// <summary>
	/// begin iteration at start of list.
	/// </summary>
	public void t()
	{
	  // After resetting, if the list is empty this falls through to T() on the cursor.
	  D();
	  if (Ok == false) {
		T();
	  }
	}

	public void d()
	{
	  // If stepping forward leaves the cursor without a current element, it calls h() on the
	  // cursor.
	  G();
	  if (Ok == false) {
		h();
      }
	}

	/// <summary>
	/// is there a current Element which we may queary?
	/// </summary>
	public bool Ok {
	  get {
	    return o.j;
	  }
	}

	/// <summary>
	/// move to next element
	/// </summary>
	public void G() {
      o.G();
	}

	/// <summary>
	/// reset for forward iteration
	/// </summary>
	public  void D() {
	  o.D();
    }
	  
	/// <summary>
	/// move to previons element
	/// </summary>
	public void h() {
	  o.h();
    }

	public void T() {
	  o.T();
	}

	/// <summary>
	/// recieve the current Element
	/// </summary>
	public object Current {
	  get {
		// Returns the value for the current position; check Ok first.
		return o.g;
	  }
    }

	/// <summary>
	/// return the number of Elements in the list
	/// </summary>
	public int Size {
	  get {
		return o.F;
	  }
    }
  }
} // namespace k
