/*
 * Defines an immutable record that ties an item to a location with six double values; the
 * constructor sets every field once and each value is read back through a read-only getter, so a
 * Placement cannot change after it is built.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace k
{
    internal static class ciF
    {
        /// <summary>
        /// Sealed and nested in a static holder class. The properties below are declared in a
        /// different order from the constructor arguments, so match values by name, not by
        /// position.
        /// </summary>
        internal sealed class Placement
        {
            private readonly cFc _item;
            private readonly cHO _location;
            private readonly double _first;
            private readonly double _second;
            private readonly double _third;
            private readonly double _fourth;
            private readonly double _fifth;
            private readonly double _sixth;

            /// <summary>
            /// Arguments map one-to-one onto fields: first to First through sixth to Sixth. Nothing
            /// is checked, so null or NaN inputs are stored as given.
            /// </summary>
            public Placement(cHg item, cHO location, double first, double second, double third, double fourth, double fifth, double sixth)
            {
                _item = item;
                _location = location;
                _first = first;
                _second = second;
                _third = third;
                _fourth = fourth;
                _fifth = fifth;
                _sixth = sixth;
            }

            public cFc Item
            {
                get { return _item; }
            }

            public cHO Location
            {
                get { return _location; }
            }

            public double Fourth
            {
                get { return _fourth; }
            }

            public double Fifth
            {
                get { return _fifth; }
            }

            public double Sixth
            {
                get { return _sixth; }
            }

            public double First
            {
                get { return _first; }
            }

            public double Second
            {
                get { return _second; }
            }

            public double Third
            {
                get { return _third; }
            }
        }
    }
}
