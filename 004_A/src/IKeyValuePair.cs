/// <summary>
/// A key-value mapping of a map, as handed out by the entry set of an <see cref="AbstractMap"/>.
/// </summary>
/// <remarks>
/// Two entries are equal when their keys and their values are equal; the hash code of an entry
/// is the hash code of its key xor that of its value (0 for null).
/// </remarks>
internal interface IKeyValuePair
{
    /// <summary>
    /// Returns the key of this entry.
    /// </summary>
    object Key();

    /// <summary>
    /// Returns the value of this entry.
    /// </summary>
    object Value();
}
