/*
 * Measures elapsed time across start and stop cycles, using DOL.U() as the clock. L starts, U
 * stops and adds the run to the total, W toggles between them, and S reads the total including any
 * running period.
 */
namespace A
{
	internal class USA
	{
		private long startTime;
		private long accumulated;
		private bool stopped;
		public USA() : this(true)
		{
		}
		public USA(bool start)
		{
			this.stopped = true;
			if (start)
			{
				this.L();
			}
		}
		public virtual void L()
		{
			if (this.stopped)
			{
				this.startTime = this.CurrentTime();
				this.stopped = false;
			}
		}
		public virtual void U()
		{
			if (!this.stopped)
			{
				this.accumulated += this.CurrentTime() - this.startTime;
				this.stopped = true;
			}
		}
		public virtual void W()
		{
			if (this.stopped)
			{
				this.L();
				return;
			}
			this.U();
		}
		public virtual long S()
		{
			if (this.stopped)
			{
				return this.accumulated;
			}
			return this.accumulated + this.CurrentTime() - this.startTime;
		}
		public virtual bool M()
		{
			return !this.stopped;
		}
		public virtual bool I()
		{
			return this.stopped;
		}
		/// <summary>
		/// Clears the total but keeps the running state, so a running watch restarts counting from
		/// now.
		/// </summary>
		public void V()
		{
			this.accumulated = 0L;
			this.startTime = this.CurrentTime();
		}
		/// <summary>
		/// Treats the count as milliseconds: 125250 gives "2 Minutes 5 Seconds 250 Millisec.".
		/// </summary>
		public sealed override string ToString()
		{
			long remaining = this.S();
			long minutes = remaining / 60000L;
			remaining -= 60000L * minutes;
			long seconds = remaining / 1000L;
			remaining -= 1000L * seconds;
			long millis = remaining;
			string text = string.Empty;
			text = text + minutes + " Minutes ";
			text = text + seconds + " Seconds ";
			return text + millis + " Millisec.";
		}
		private long CurrentTime()
		{
			return DOL.U();
		}
	}
}
