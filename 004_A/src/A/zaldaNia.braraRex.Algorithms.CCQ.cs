using System.Runtime.CompilerServices;

namespace A
{
    /// <summary>
    /// The single object-returning member is marked SpecialName.
    /// </summary>
    internal interface CCQ
    {
        [SpecialName]
        object I();
    }
}
