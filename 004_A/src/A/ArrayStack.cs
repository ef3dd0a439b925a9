namespace A
{
	/// <summary>
	/// A fixed-size stack that never grows. A push past capacity throws IndexOutOfRangeException.
	/// </summary>
	internal class ArrayStack
	{
		private object[] items;
		// rightmost non-empty slot, starting from zero 
		private int top;

        public ArrayStack(int size)
		{
			items = new object[size];
			top = -1;
		}


        // return but leave content intact
		public virtual object Peek()
		{
			// On an empty stack, top is -1, so Peek and Pop throw rather than returning null.
			return items[top];
		}


		// return and remove
		public virtual object Pop()
		{
			return items[top--];
		}


		// store
		public virtual void Push(object item)
		{
			items[++top] = item;
		}


		// empty
		public virtual void Clear()
		{
			// Old items are not cleared. The array keeps referencing them until they are
			// overwritten.
			top = -1;
		}


		// how many not empty?
		public virtual int Count()
		{
			return top + 1;
		}


		// length available
		public virtual int Capacity()
		{
			return items.Length;
		}


		// return true if empty
		[System.Runtime.CompilerServices.SpecialName]
        public virtual bool IsEmpty()
		{
			return top < 0;
		}
	}
}
