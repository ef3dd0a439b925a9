/*
 * Records one relation between a source segment and a target segment. Its direction and level are
 * fixed at creation, and only the type can change later. The Marked and Handled flags let callers
 * record how far they have got with it.
 */
namespace y.layout.orthogonal.general
{
    sealed class Relaxation
    {
        public Relaxation(Segment source, Segment target, int type, Direction direction, int level)
        {
            this.source = source;
            this.target = target;
            this.type = type;
            this.direction = direction;
            this.level = level;
        }
        private Segment source;
        private Segment target;
        private int type;
        private Direction direction;
        private int level;
        private bool marked;
        private bool handled;

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        public int Level
        {
            get { return level; }
        }

        public Direction Direction
        {
            get { return direction; }
        }

        public Segment Source
        {
            get { return source; }
        }

        public Segment Target
        {
            get { return target; }
        }

        public bool Marked
        {
            get { return marked; }
            set { marked = value; }
        }

        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }

        public override string ToString()
        {
            // Type 1 prints as KONKAVE and every other value as KONVEX, for example "type=KONVEX
            // dir=" followed by the direction.
            var typeName = type == 1 ? "KONKAVE" : "KONVEX";
            return string.Concat(new object[] { "type=", typeName, " dir=", direction });
        }
    }
}
