using System;
using System.Collections;
using System.Collections.Generic;
using Links;

namespace Links
{
	/// <summary>
	/// A list of <see cref="Dz"/> edges.
	/// </summary>
	/// <seealso cref="NodeListBase"/>
	public class LinkList : NodeListBase, IEnumerable<Dz>
	{
		#region Constructors

		/// <summary>
		/// Constructs an empty list.
		/// </summary>
		public LinkList()
			: base()
		{
		}

		/// <summary>
		/// Constructs a list from an array of edges.
		/// </summary>
		/// <param name="array">Source array.</param>
		public LinkList(Dz[] array)
		{
			// A null array throws NullReferenceException here, and elements are handed to X in
			// index order.
			for(int i = 0; i < array.Length; ++i)
			{
				X(array[i]);
			}
		}

		/// <summary>
		/// Constructs a list from the given cursor.
		/// </summary>
		/// <param name="cursor">The cursor to use.</param>
		public LinkList(wD cursor)
			: base((ListCore)cursor)
		{
		}

		/// <summary>
		/// Constructs a list from the given cursor and options.
		/// </summary>
		/// <param name="cursor">The cursor to use.</param>
		/// <param name="options">The list options.</param>
		public LinkList(wD cursor, ListOptions options)
			: base((ListCore)cursor, options)
		{
		}

		/// <summary>
		/// Constructs a list from a <see cref="ListSource"/> collection.
		/// </summary>
		/// <param name="collection">Source collection.</param>
		public LinkList(ListSource collection)
			: base(collection)
		{
		}

		/// <summary>
		/// Construct a list containing a single element.
		/// </summary>
		/// <param name="edge">The edge to be inserted into the list.</param>
		public LinkList(Dz edge)
		{
			X(edge);
		}

		/// <summary>
		/// Construct a list copy.
		/// </summary>
		/// <param name="other">List to be copied.</param>
		public LinkList(LinkList other)
			: this(other.CreateCursor())
		{
		}

		#endregion

		/// <summary>
		/// Returns a new cursor over this list.
		/// </summary>
		/// <returns>A new cursor over this list.</returns>
		public virtual wD CreateCursor()
		{
			// Each call returns a new cursor that keeps a reference to this list instance.
			return new LinkCursor(this);
		}

		/// <summary>
		/// Returns the head element of this list.
		/// </summary>
		/// <returns>The head element of this list.</returns>
		public virtual Dz Head()
		{
			return (Dz) u;
		}

		/// <summary>
		/// Returns the tail element of this list.
		/// </summary>
		/// <returns>The tail element of this list.</returns>
		public virtual Dz Tail()
		{
			return (Dz) t;
		}

		/// <summary>
		/// Returns the first element of this list.
		/// </summary>
		/// <returns>The first element of this list.</returns>
		public virtual Dz First()
		{
			return (Dz) H();
		}

		/// <summary>
		/// Creates an array containing the contents of this list.
		/// </summary>
		/// <returns>Array containing the elements in order.</returns>
		public virtual Dz[] ToArray()
		{
			// The array length is taken from C before C(...) is called, and the result is cast
			// back to Dz[].
			return (Dz[]) C(new Dz[C]);
		}

		#region IEnumerable<Dz> Members

		/// <summary>
		/// Returns an enumerator that iterates through the list.
		/// </summary>
		/// <returns>An enumerator for the <see cref="LinkList"/> object.</returns>
		/// <seealso cref="IEnumerator"/>
		public IEnumerator<Dz> GetEnumerator()
		{
			return new Enumerators.ListEnumerator<Dz>(B());
		}

		#endregion

		/// <summary>
		/// Cursor over the edges of a <see cref="LinkList"/>.
		/// </summary>
		internal sealed class LinkCursor : NodeListBase.CursorBase, wD
		{
			public Dz Edge
			{
				get
				{
					return (Dz)M;
				}
			}
			public void Advance()
			{
				T();
				// T runs first, and C is read afterwards, so R runs only when C is false after T.
				if (!C)
					R();
			}
			public void Reset()
			{
				p();
				// p runs first, and C is checked only after it, so z runs only when C is false
				// after p.
				if (!C)
					z();
			}
			internal LinkCursor(LinkList target)
				: base(target)
			{
				// The base constructor runs before this assignment, so W is not yet set with this
				// list while the base constructor runs.
				W = target;
			}
		}
	}
}
