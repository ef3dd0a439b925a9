/*
 * Runs a batch of IExecutable tasks through an IBatchProcessor made by the active strategy, which
 * is parallel unless SetActive changes it. The sequential processor runs tasks one after another
 * on the calling thread. The parallel processor copies the tasks into a shared list and starts
 * thread-pool workers that keep taking tasks until the list is empty. Process blocks until every
 * worker has signalled, and Finish clears whatever tasks are still pending.
 */
using System.Collections.Generic;

internal abstract class ExecutionStrategy {
	public static readonly ExecutionStrategy Sequential = new SequentialStrategy();

	public static readonly ExecutionStrategy Parallel = new ParallelStrategy();

	private static ExecutionStrategy active = Parallel;

	public abstract IBatchProcessor CreateExecutor();

	public static ExecutionStrategy GetActive() {
		return active;
	}

	public static void SetActive(ExecutionStrategy strategy) {
		active = strategy;
	}

	private sealed class SequentialStrategy : ExecutionStrategy {
		internal SequentialStrategy() {
		}

		public override IBatchProcessor CreateExecutor() {
			return new SequentialExecutor();
		}

		private class SequentialExecutor : IBatchProcessor
		{
			public virtual void Process(IList<object> tasks) {
				// The loop moves forward only through GetValue, so each call must step the
				// iterator on.
				IToggleable iterator = CollectionExtensions.AsIterator(tasks);
				while (iterator.IsEnabled()) {
					((IExecutable)iterator.GetValue()).Execute();
				}
			}

			public virtual void Finish() {
			}
		}
	}

	private class ParallelStrategy : ExecutionStrategy {
		internal ParallelStrategy() {
		}

		public override IBatchProcessor CreateExecutor() {
			return new ParallelExecutor();
		}

		private class ParallelExecutor : IBatchProcessor
		{
			private ObjectArrayList pending;

			private System.Exception failure;

			public void Process(IList<object> tasks) {
				// Workers remove tasks from this copy, so the caller's list is not emptied.
				ObjectArrayList list = new ObjectArrayList(tasks);
				pending = list;
				failure = null;
				System.Threading.ThreadPool.GetMaxThreads(out int maxWorkerThreads, out int maxCompletionPortThreads);
				// The 64 cap matches the handle limit of WaitHandle.WaitAll. Ten tasks give ten
				// workers, and each worker gets its own event.
				int workerCount = System.Math.Min(list.Count, 64);
				List<System.Threading.WaitHandle> handles = new List<System.Threading.WaitHandle>(workerCount);
				List<DoneSignal> signals = new List<DoneSignal>(workerCount);
				int started = 0;
				lock (pending) {
					foreach (object item in list) {
						if (started >= workerCount) {
							break;
						}

						started++;
						System.Threading.AutoResetEvent doneEvent = new System.Threading.AutoResetEvent(false);
						handles.Add(doneEvent);
						DoneSignal signal = new DoneSignal(doneEvent);
						signals.Add(signal);
					}
				}

				foreach (DoneSignal signal in signals) {
					System.Threading.ThreadPool.QueueUserWorkItem(Work, signal);
				}

				// An empty batch starts no workers, so there is nothing to wait for.
				if (handles.Count == 0) {
					return;
				}

				try {
					System.Threading.WaitHandle.WaitAll(handles.ToArray());
				}
				catch (System.Threading.ThreadInterruptedException interruptedException) {
					throw new System.Exception("Thread interrupted!", interruptedException);
				}
				// This runs only after every worker has set its event.
				if (failure != null) {
					throw failure;
				}
			}

			public void Finish() {
				lock (pending) {
					pending.Clear();
				}
			}

			private void Work(object state) {
				DoneSignal signal = (DoneSignal)state;
				try {
					while (true) {
						IExecutable task;
						lock (pending) {
							// Tasks are taken from the end of the list under the lock, so no two
							// workers get the same task.
							task = pending.Count > 0 ? (IExecutable)pending.RemoveAt(pending.Count - 1) : null;
						}

						if (task == null) {
							break;
						}

						task.Execute();
					}
				}
				catch (System.Exception e) {
					// Only the first exception is kept. The worker that failed stops, while the
					// others keep draining the list.
					System.Threading.Interlocked.CompareExchange(ref failure, e, null);
				}
				finally {
					// The signal is set in finally so that Process does not wait forever when a
					// task throws; the first exception is rethrown to the caller of Process.
					signal.Handle().Set();
				}
			}

			/// <summary>
			/// Each worker gets its own event through this wrapper, passed in as the work-item
			/// state.
			/// </summary>
			private class DoneSignal {
				private readonly System.Threading.EventWaitHandle handle;

				public DoneSignal(System.Threading.EventWaitHandle handle) {
					this.handle = handle;
				}

				public System.Threading.EventWaitHandle Handle() {
					return handle;
				}
			}
		}
	}
}
