using System;
using zaldaNia.Algorithms.Util;
using MathUtil = MathHelper;

namespace zaldaNia.Layout.Duplicator {

	/// <summary>
	/// Represents a basic table with width- and height entries
	/// </summary>
	internal sealed class Table : ICloneable {
		/// <summary>
		/// Plain public fields; the getters and setSize overloads only wrap them.
		/// </summary>
		public int height;
		public int width;

		/// <summary>
		/// Returns a new table with width = 0, height = 0.
		/// </summary>
		public Table() : this(0,0) {
		}

		/// <summary>
		/// Returns a new table with the specified width and height
		/// </summary>
		/// <param name="width">The width for the table to create</param>
		/// <param name="height">The height for the table to create</param>
		public Table(int width, int height) {
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Returns the height of this table.
		/// </summary>
		public int getHeight() {
			return height;
		}

		/// <summary>
		/// Returns the width of this table.
		/// </summary>
		public int getWidth() {
			return width;
		}

		/// <summary>
		/// Clones this object.
		/// </summary>
		public Table clone() {
			return new Table(width, height);
		}

		/// <summary>
		/// Changes the width and height of this table to that of the specified table.
		/// </summary>
		public void setSize(Table table) {
			width = table.getWidth();
			height = table.getHeight();
		}

		/// <summary>
		/// Changes the width and height of this table.
		/// </summary>
		public void setSize(int width,int height) {
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Changes the width and height of this table.
		/// </summary>
		public void setSize(double width,double height) {
			this.width = MathUtil.ToInt(width);
			this.height = MathUtil.ToInt(height);
		}

		/// <summary>
		/// Overrides Object.GetHashCode()
		/// </summary>
		/// <returns>the hashcode for this table</returns>
		public override int GetHashCode() {
			// Combines width and height so that Equals-equal tables hash alike; overflow wraps
			// silently as integer arithmetic is unchecked by default.
			int result = 23;
			result = 37*result + width;
			result = 37*result + height;
			return result;
		}

		/// <summary>
		/// Overrides Object.Equals()
		/// </summary>
		/// <param name="obj">the object to compare to</param>
		/// <returns>true iff the specified object is a table and its width and height are equal to that of this table</returns>
		public override bool Equals(object obj) {
			// Tables are equal only when both width and height match; a null or non-table object
			// yields false.
			if (obj==this) {
				return true;
			} else {
				if (obj is Table) {
					Table t = (Table)obj;
					if (t.getWidth()==width) {
						return t.getHeight()==height;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns a string representation of this table.
		/// </summary>
		public override String ToString() {
			return GetType().FullName+"[width="+width+",height="+height+"]";
		}

		#region ICloneable Members

		/// <summary>
		/// Same copy as clone(), exposed through ICloneable as object.
		/// </summary>
		public object Clone() {
			return new Table(getWidth(), getHeight());
		}

		#endregion
	}
}
