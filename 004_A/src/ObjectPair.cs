/// <summary>
/// An immutable composition of two objects.
/// </summary>
[System.Serializable]
internal sealed class ObjectPair {
	/// <summary>The first component of the pair.</summary>
	public readonly object First;

	/// <summary>The second component of the pair.</summary>
	public readonly object Second;

	/// <summary>Constructs an ObjectPair with the specified components.</summary>
	/// <param name="first">the first component of the constructed ObjectPair.</param>
	/// <param name="second">the second component of the constructed ObjectPair.</param>
	public ObjectPair(object first, object second) {
		First = first;
		Second = second;
	}

	/// <summary>
	/// Indicates whether the specified object is equal to this ObjectPair.
	/// </summary>
	/// <param name="other">an object to be compared to this ObjectPair for equality.</param>
	/// <returns>
	/// `true` if and only if the specified object is equal to this ObjectPair.
	/// </returns>
	public sealed override bool Equals(object other) {
		if (other == this) {
			return true;
		}

		if (other is ObjectPair) {
			ObjectPair pair = (ObjectPair)other;
			if (First != null ? !First.Equals(pair.First) : pair.First != null) {
				return false;
			}

			return Second == null ? pair.Second == null : Second.Equals(pair.Second);
		}

		return false;
	}

	/// <summary>
	/// Returns the hash code of this ObjectPair.
	/// </summary>
	/// <returns>the hash code of this ObjectPair.</returns>
	public sealed override int GetHashCode() {
		if (First != null) {
			return Second != null ? First.GetHashCode() ^ (int)((uint)Second.GetHashCode() >> 1) : First.GetHashCode();
		}

		// The second hash is shifted so that equal components do not cancel each other in XOR. A
		// pair of two nulls hashes to a fixed value.
		return Second != null ? (int)((uint)Second.GetHashCode() >> 1) : 666;
	}

	/// <summary>
	/// Returns a string representation of this ObjectPair as a pair in the form:
	/// `[first:second]`.
	/// </summary>
	/// <returns>a string representation of this ObjectPair as a pair.</returns>
	public override string ToString() {
		System.Text.StringBuilder builder = new System.Text.StringBuilder(50);
		builder.Append('[');
		builder.Append(First);
		builder.Append(':');
		builder.Append(Second);
		builder.Append(']');
		return builder.ToString();
	}

	public static object Create(object first, object second) {
		return new ObjectPair(first, second);
	}

	public static object CreateTriple(object first, object second, object third) {
		// Larger tuples nest to the right: a triple is (first, (second, third)).
		return new ObjectPair(first, Create(second, third));
	}

	public static object CreateQuad(object first, object second, object third, object fourth) {
		return new ObjectPair(first, CreateTriple(second, third, fourth));
	}

	public static object CreateQuint(object first, object second, object third, object fourth, object fifth) {
		return new ObjectPair(first, CreateQuad(second, third, fourth, fifth));
	}
}
