/*
 * Runs the stepping inherited from HBZ under stop, pause and pacing control. With e() true, the
 * default, each Fy step books SC.Q() differences into busyTime and may call Idle so idle time
 * stays near a share of 1 − idleRatio. When aj().vU reports done, FU() holds in a loop until EM
 * clears paused. A Session switches e() off: steps then only bump skippedSteps, and FU() ends a
 * frame once SC.Q() reaches frameStart + frameBudget. Eu sets the stop flags and releases a pause,
 * and EC also waits for Ho to report finished.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using zaldaNia.jalsaTro.Algorithms;

namespace E;

internal sealed class HSI : HBZ {
	private bool stopped;

	private long busyTime;

	private long idleTime;

	private long busyStart;

	private bool paused;

	private bool busy;

	private readonly object pauseLock;

	private double idleRatio = 0.9;

	private bool active = true;

	private long startTime;

	private HHk handler;

	private bool finished;

	private bool running;

	private bool stopRequested;

	private readonly object stateLock;

	private long frameStart;

	/// <summary>
	/// Count of skipped steps allowed between SC.Q() reads in FrameExpired; it stays at least 1, so
	/// skippedSteps passes it only at 2 or more.
	/// </summary>
	private long checkInterval = 1L;

	private long frameBudget;

	private int skippedSteps;

	private long lastCheckTime;

	public HSI() : this(true) {
	}

	public HSI(bool o) : base(o) {
		pauseLock = new object();
		handler = new HSk();
		stateLock = new object();
		HSr hSr = new HSr();
		((HBZ)this).a(hSr);
	}

	/// <summary>
	/// A pending stop request makes this return without resetting anything or calling base.FU;
	/// otherwise stopped is cleared and the busy and idle totals restart from zero before the base
	/// run.
	/// </summary>
	public override void FU(Sk o) {
		startTime = SC.Q();
		object obj;
		NI.x(obj = stateLock, 'Ì', 185);
		try {
			if (stopRequested) {
				return;
			}
		} finally {
			Monitor.Exit(obj);
		}
		a(false);
		busyTime = 0L;
		idleTime = 0L;
		BeginBusy();
		base.FU(o);
	}

	/// <summary>
	/// The finally sets finished even when base.Ho throws, which lets the wait loop in EC end; a
	/// stop requested before starting marks finished at once.
	/// </summary>
	public override void Ho(Sk o) {
		startTime = SC.Q();
		object obj;
		NI.x(obj = stateLock, 'Ϳ', 778);
		try {
			if (stopRequested) {
				running = false;
				finished = true;
				Ny.AD.N(stateLock, 642, 'ʪ');
				return;
			}
			running = true;
			finished = false;
		} finally {
			Monitor.Exit(obj);
		}
		try {
			base.Ho(o);
		} finally {
			object obj2;
			NI.x(obj2 = stateLock, 'Ǝ', 507);
			try {
				running = false;
				finished = true;
				Ny.AD.N(stateLock, 559, 'ȇ');
			} finally {
				Hj.O(obj2, 287, 'Š');
			}
		}
	}

	private void Idle() {
		// Idles only while busyTime·(1 − idleRatio) exceeds idleTime·idleRatio: with ratio 0.9,
		// busy 900 and idle 90 give 90 > 81 and one more SC.EC(50) call, while idle 100 gives 90 >
		// 90, false, so idle settles near 10% of the total.
		if (busyTime * (1.0 - idleRatio) > idleTime * idleRatio) {
			long num = SC.Q();
			try {
				SC.EC(50L);
			} catch (Exception) {
				AlgorithmAbortedException.h();
			} finally {
				// The elapsed SC.Q() difference is booked into idleTime even when SC.EC throws.
				idleTime += SC.Q() - num;
			}
		}
	}

	/// <summary>
	/// Checks in order: stopped gives true, handler Fb() or Fc() gives false, with e() false an
	/// expired frame gives true, and a criterion not yet met gives false.
	/// </summary>
	protected override bool FU() {
		if (i()) {
			return true;
		}
		if (handler.Fb()) {
			return false;
		}
		if (handler.Fc()) {
			return false;
		}
		if (!e() && FrameExpired()) {
			return true;
		}
		if (!aj().vU(t())) {
			return false;
		}
		// Once the criterion is met, frame mode marks paused and returns true at once, while the
		// default mode holds below.
		if (!e()) {
			paused = true;
			return true;
		}
		object obj;
		Monitor.Enter(obj = pauseLock);
		try {
			paused = true;
			// Loops on Cd.U until EM clears paused; Eu calls EM when paused, so a stop also ends
			// the hold and the stopped check after it returns true.
			while (paused) {
				try {
					Cd.U(pauseLock, 679, 759);
				} catch (Exception) {
					AlgorithmAbortedException.h();
				}
			}
		} finally {
			Hj.O(obj, 463, 'ư');
		}
		// Resuming without a stop restarts busy timing, since EndBusy in Fy measures from
		// busyStart.
		if (!i()) {
			BeginBusy();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reports true at once when paused, and otherwise reads SC.Q() only after more than
	/// checkInterval skipped steps, comparing it with frameStart + frameBudget.
	/// </summary>
	private bool FrameExpired() {
		if (f()) {
			return true;
		}
		if (skippedSteps <= checkInterval) {
			return false;
		}
		long q = frameStart + frameBudget;
		long p = SC.Q();
		UpdateCheckInterval(p, q);
		skippedSteps = 0;
		lastCheckTime = p;
		return p >= q;
	}

	private void UpdateCheckInterval(long o, long p) {
		if (!f()) {
			// Per-step cost z is the SC.Q() span since lastCheckTime over the skipped steps, and
			// the new interval is the remaining budget over z plus one: 40 over 20 steps gives z
			// 2, and 100 left gives checkInterval 51. A non-positive z or an overrun budget keeps
			// the old interval.
			long z = (o - lastCheckTime) / skippedSteps;
			long aa = p - o;
			if (z > 0 && aa > 0) {
				checkInterval = aa / z + 1;
			}
		}
	}

	protected override void vk(int o) {
		base.vk(o);
		if (handler.Fb()) {
			handler.sH(bri);
			Eg();
		}
		if (handler.Fc()) {
			handler.se(bri);
		}
	}

	public void EM() {
		object obj;
		NI.x(obj = pauseLock, '\u0093', 230);
		try {
			if (paused) {
				paused = false;
				Ny.AD.N(pauseLock, 46, '\u0006');
			}
		} finally {
			Monitor.Exit(obj);
		}
		startTime = SC.Q();
	}

	protected override void Fy() {
		// In the default mode base.Fy and Idle run between EndBusy and BeginBusy, so neither
		// counts toward busyTime; in frame mode base.Fy is not called and only skippedSteps grows.
		if (e()) {
			EndBusy();
			base.Fy();
			Idle();
			BeginBusy();
		} else {
			skippedSteps++;
		}
	}

	private void EndBusy() {
		busyTime += SC.Q() - busyStart;
		busy = false;
	}

	private void BeginBusy() {
		busyStart = SC.Q();
		busy = true;
	}

	[SpecialName]
	public HHk h() {
		return handler;
	}

	[SpecialName]
	public void a(HHk o) {
		handler = o;
	}

	public void a(HHF o) {
		handler.sg(o);
	}

	[SpecialName]
	public bool n() {
		return busy;
	}

	/// <summary>
	/// Sets both stop flags and, if paused, calls EM so a FU() hold sees the stop.
	/// </summary>
	public void Eu() {
		object obj;
		NI.x(obj = stateLock, '͈', 829);
		try {
			stopRequested = true;
			stopped = true;
		} finally {
			Hj.O(obj, 788, 'ͫ');
		}
		if (f()) {
			EM();
		}
	}

	/// <summary>
	/// Requests a stop, then loops on Cd.U while Ho is running and not finished; exceptions from
	/// Cd.U are swallowed so the loop keeps checking.
	/// </summary>
	public void EC() {
		Eu();
		object obj;
		NI.x(obj = stateLock, '{', 14);
		try {
			while (running && !finished) {
				try {
					Cd.U(stateLock, 724, 644);
				} catch (Exception) {
				}
			}
		} finally {
			Monitor.Exit(obj);
		}
	}

	[SpecialName]
	public double m() {
		return idleRatio;
	}

	[SpecialName]
	public void a(double o) {
		idleRatio = o;
	}

	internal void a(bool o) {
		object obj;
		NI.x(obj = stateLock, '\u0383', 1014);
		try {
			stopped = o;
		} finally {
			Monitor.Exit(obj);
		}
	}

	[SpecialName]
	public bool i() {
		object obj;
		NI.x(obj = stateLock, 'Ã', 182);
		bool result;
		try {
			result = stopped;
		} finally {
			Hj.O(obj, 411, 'Ǥ');
		}
		return result;
	}

	[SpecialName]
	public bool f() {
		object obj;
		NI.x(obj = pauseLock, 'ʯ', 730);
		bool result;
		try {
			result = paused;
		} finally {
			Hj.O(obj, 477, 'Ƣ');
		}
		return result;
	}

	[SpecialName]
	public long k() {
		return startTime;
	}

	/// <summary>
	/// SC.Q() difference from startTime, which FU, Ho and EM reset; HSr compares it with its cap n.
	/// </summary>
	internal long Ea() {
		return SC.Q() - startTime;
	}

	[SpecialName]
	public bool e() {
		return active;
	}

	[SpecialName]
	public void b(bool o) {
		active = o;
	}

	public HBk a(object o) {
		HBe hBe = ah();
		if (hBe == null) {
			return null;
		}
		return h().Fk(hBe, o);
	}

	public HoP.pAK a(Sk o) {
		Session session = new Session(this, o);
		session.h();
		return session;
	}

	/// <summary>
	/// Frame-mode driver: h() turns e() off and calls owner.c(graph), each sa(budget) opens a frame
	/// and calls owner.a(iteration), keeping what it returns, and FZ requests a stop and calls
	/// vJ(graph).
	/// </summary>
	private sealed class Session : HoP.pAK {
		private readonly Sk graph;

		private int iteration;

		private readonly HSI owner;

		public Session(HSI o, Sk p) {
			owner = o;
			graph = p;
		}

		public void h() {
			owner.b(false);
			owner.c(graph);
			iteration = 0;
		}

		public void sa(long o) {
			owner.frameBudget = o;
			owner.frameStart = SC.Q();
			// Resetting lastCheckTime together with frameStart keeps the first per-step cost in
			// UpdateCheckInterval from including SC.Q() spans from before this frame.
			owner.lastCheckTime = owner.frameStart;
			iteration = ((HBZ)owner).a(iteration);
		}

		public void FZ() {
			owner.Eu();
			owner.vJ(graph);
		}
	}
}
