using System;

namespace zaldaNia.Layout
{
    /// <summary>
    /// Describes one of the four main directions.
    /// Values should be read as pointing in a certain direction, for instance relative to the original data.
    /// </summary>
    public sealed class Direction
    {
        /// <summary>
        /// An instance pointing "up."
        /// </summary>
        public static readonly Direction Up = new Direction( 0 );
        /// <summary>
        /// An instance pointing "right."
        /// </summary>
        public static readonly Direction Right = new Direction( 1 );
        /// <summary>
        /// An instance pointing "down."
        /// </summary>
        public static readonly Direction Down = new Direction( 2 );
        /// <summary>
        /// An instance pointing "left."
        /// </summary>
        public static readonly Direction Left = new Direction( 3 );

        /// <summary>
        /// The value stays within 0 to 3 because the constructor is private and only the four
        /// static instances exist.
        /// </summary>
        private readonly int direction;

        private Direction( int dir )
        {
            this.direction = dir;
        }

        /// <summary>
        /// Gets the `Direction` that is reached when rotating this instance 90° clockwise.
        /// </summary>
        public Direction TurnCW
        {
            get
            {
                // Clockwise order is Up, Right, Down, Left, that is 0 to 3, so a turn adds one
                // modulo four.
                switch( direction )
                {
                    case 0: return Right;
                    case 1: return Down;
                    case 2: return Left;
                    case 3: return Up;
                    default: throw new ArgumentException( "Invalid direction: " + direction );
                }
            }
        }

        /// <summary>
        /// Gets the `Direction` that is reached when rotating this instance 90° counter clockwise.
        /// </summary>
        public Direction TurnCCW
        {
            get
            {
                // Counter-clockwise is the reverse order, subtracting one modulo four.
                switch( direction )
                {
                    case 0: return Left;
                    case 1: return Up;
                    case 2: return Right;
                    case 3: return Down;
                    default: throw new ArgumentException( "Invalid direction: " + direction );
                }
            }
        }

        /// <summary>
        /// Gets the `Direction` that is reached when rotating this instance 180°.
        /// </summary>
        public Direction Mirror
        {
            get
            {
                // The opposite direction is two steps away, that is index + 2 modulo four.
                switch( direction )
                {
                    case 0: return Down;
                    case 1: return Left;
                    case 2: return Up;
                    case 3: return Right;
                    default: throw new ArgumentException( "Invalid direction: " + direction );
                }
            }
        }

        /// <summary>
        /// Checks whether a node that extends in this direction is actually extending horizontally,
        /// i.e. being either <code>LEFT</code> or <code>RIGHT</code>.
        /// </summary>
        public bool Horizontal
        {
            get
            {
                // Odd values are Right and Left.
                return direction == 1 || direction == 3;
            }
        }

        /// <summary>
        /// Checks whether a node that extends in this direction is actually extending vertically,
        /// i.e. being either <code>UP</code> or <code>DOWN</code>.
        /// </summary>
        public bool Vertical
        {
            get
            {
                // Even values are Up and Down.
                return direction == 0 || direction == 2;
            }
        }

        /// <summary>
        /// Gets an internal id for this instance that highlights this direction's orientation. One could use it for instance to create
        /// switch statements that are based on this instance.
        /// </summary>
        /// <returns> An internal id highlighting the direction's orientation.</returns>
        public int GetDirection()
        {
            // Returns 0 for Up, 1 for Right, 2 for Down and 3 for Left, matching the static
            // fields.
            return direction;
        }

        /// <summary>
        /// Gets a humanly readable form of this instance.
        /// </summary>
        /// <returns> a string of one of: <code>^</code>, <code>&gt;</code>, <code>v</code> or <code>&lt;</code></returns>
        public override string ToString()
        {
            switch( direction )
            {
                case 0: return "^";
                case 1: return ">";
                case 2: return "v";
                case 3: return "<";
                default: throw new ArgumentException( "Invalid direction: " + direction );
            }
        }
    }
}
