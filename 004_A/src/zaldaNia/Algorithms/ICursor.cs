namespace zaldaNia.Algorithms
{
	/// <summary>
	/// A bidirectional cursor over a sequence of objects.
	/// </summary>
	/// <remarks>
	/// A cursor points to one element of the sequence or, once it has moved past either end, to
	/// none; <see cref="Ok"/> tells which. Moving does not change the sequence.
	/// </remarks>
	public interface ICursor
	{
		/// <summary>Whether the cursor points to an element.</summary>
		bool Ok { get; }

		/// <summary>The element the cursor points to.</summary>
		object Current { get; }

		/// <summary>The number of elements in the sequence.</summary>
		int Size { get; }

		/// <summary>Moves the cursor to the next element.</summary>
		void Next();

		/// <summary>Moves the cursor to the previous element.</summary>
		void Prev();

		/// <summary>Moves the cursor to the first element.</summary>
		void ToFirst();

		/// <summary>Moves the cursor to the last element.</summary>
		void ToLast();
	}
}
