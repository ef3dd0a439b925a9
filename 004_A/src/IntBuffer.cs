/// <summary>
/// Fixed-length buffer of integers. Reading past the end returns the last value.
/// </summary>
internal class IntBuffer {
  private int[] values;

  private int length;

  public IntBuffer(int capacity) {
    values = new int[capacity];
    length = capacity;
  }

  public virtual void SetValue(int i, int value) {
    values[i] = value;
  }

  /// <summary>
  /// Indexes past the end are clamped to the last value. Negative indexes still throw, and an empty
  /// buffer throws.
  /// </summary>
  public virtual int GetValue(int i) {
    if (i > GetLength() - 1) {
      return values[GetLength() - 1];
    }
    else {
      return values[i];
    }
  }

  public virtual int GetLength() {
    return length;
  }
}
