/*
 * Holds a single layer constraint: its kind, the object it applies to, an index, an offset and a
 * priority. All of them are set by a constructor except the priority, which can be changed later.
 */
using System;
using zaldaNia.Layout.Hierarchic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
namespace zaldaNia.Layout.Hierarchic
{
	internal class LayerConstraint : ILayerConstraint
	{
		public const sbyte Unconstrained = 0;

		public const sbyte Top = -1;

		public const sbyte Bottom = 1;

		public const sbyte Center = 2;

		public const sbyte Bottommost = -2;

		private object subject;

		private int index;

		private sbyte kind;

		private int offset;

		public virtual int Offset()
		{
			return this.offset;
		}

        /// <summary>
        /// It starts at 1, and the setter raises any value below 1 up to 1, so the priority is
        /// never below 1.
        /// </summary>
        public virtual int Priority
        {
            get
            {
                return priority;
            }
            set
            {
                if (value < 1)
                {
                    priority = 1;
                }
                else
                {
                    priority = value;
                }
            }
        }

		public virtual sbyte Kind()
		{
			return this.kind;
		}

		/// <summary>
		/// Uses an offset of 0.
		/// </summary>
		public LayerConstraint(sbyte kind, object subject, int index) : this(kind, subject, index, 0)
		{
		}

        private int priority = 1;

		public LayerConstraint(sbyte kind, object subject, int index, int offset)
		{
			this.subject = subject;
			this.index = index;
			this.kind = kind;
			this.offset = offset;
		}

		public virtual object Subject()
		{
			return this.subject;
		}

		public virtual int Index()
		{
			return this.index;
		}
	}
}
