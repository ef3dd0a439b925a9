using System;

namespace zaldaNia.Algorithms
{
    /// <summary>
    /// Thrown by some algorithms to indicate that there is something wrong with the graph.
    /// For example, operations on a tree algorithm can throw this exception, since trees 
    /// have to be cycle free. As another example, some algorithms cannot cope with directed cycles.
    /// </summary>
    [Serializable]
    public class InvalidGraphStructureException : ArgumentException 
    {
        /// <summary>
        /// Creates a new instance with a message. 
        /// </summary>
        public InvalidGraphStructureException(string msg) : base (msg)
        {}
    }
}
