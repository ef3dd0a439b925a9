using System;

/// <summary>
/// An application-specific exception.
/// </summary>
[Serializable]
internal class CustomException : Exception {
    /// <summary>
    /// Used where no message is needed.
    /// </summary>
    public CustomException() {
    }

    public CustomException(string message) : base(message) {
    }
}
