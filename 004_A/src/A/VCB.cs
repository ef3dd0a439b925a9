/*
 * Object collection over both ICollection and ICollection<object>, with bool checks against single
 * objects and other VCB instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace A
{
	public interface VCB : ICollection, ICollection<object>
	{
		bool K(object G);
		bool O(VCB G);
		new void Clear();
		/// <summary>
		/// Contains and Remove repeat ICollection&lt;object&gt;'s signatures, so one public method
		/// in an implementing class can serve both.
		/// </summary>
		bool Contains(object o);
		bool QC(VCB G);
		bool Q { get;	}
		QQ ZC();
		bool Remove(object o);
		bool KC(VCB G);
		bool OC(VCB G);
		/// <summary>
		/// new hides both inherited Count properties, so Count on a VCB is unambiguous.
		/// </summary>
		new int Count { get; }
		object[] VC();
		Array VC(Array G);
	}
}
