/// <summary>
/// Measures elapsed milliseconds that add up over several start and stop periods, reading the clock
/// from LangSupport.GetFixedTimeMillis. Stop adds the running period to the accumulated total, and
/// Elapsed also counts the live period while the timer runs.
/// </summary>
internal class ElapsedTimer {
	private long startTime;

	private long accumulated;

	private bool stopped;

	public ElapsedTimer() : this(true) {
	}

	public ElapsedTimer(bool startImmediately) {
		stopped = true;
		if (startImmediately) {
			Start();
		}
	}

	public virtual void Start() {
		if (stopped) {
			startTime = CurrentTime();
			stopped = false;
		}
	}

	public virtual void Stop() {
		if (!stopped) {
			accumulated += CurrentTime() - startTime;
			stopped = true;
		}
	}

	public virtual void Toggle() {
		if (stopped) {
			Start();
			return;
		}

		Stop();
	}

	public virtual long Elapsed() {
		return stopped ? accumulated : accumulated + CurrentTime() - startTime;
	}

	public virtual bool IsRunning() {
		return !stopped;
	}

	public virtual bool IsStopped() {
		return stopped;
	}

	public void Reset() {
		accumulated = 0L;
		// Reset keeps the running or stopped state, so a running timer counts again from now.
		startTime = CurrentTime();
	}

	public sealed override string ToString() {
		long total = Elapsed();
		// For example, 125250 ms gives 2 minutes, then 5 seconds and 250 milliseconds from the
		// 5250 left over.
		long minutes = total / 60000L;
		long remainder = total - 60000L * minutes;
		long seconds = remainder / 1000L;
		long millis = remainder - 1000L * seconds;
		return string.Empty + minutes + " Minutes " + seconds + " Seconds " + millis + " Millisec.";
	}

	private long CurrentTime() {
		return LangSupport.GetFixedTimeMillis();
	}
}
