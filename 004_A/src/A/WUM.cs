/*
 * Supplies runners that execute a batch of ZLD items. The abstract M creates a VZM, and there are
 * two shared factories: one runs items inline, and the other spreads them over thread-pool
 * workers. T holds the default factory, which starts as the thread-pool one. The thread-pool
 * runner shares one item list among its workers under a lock, waits for every worker to signal,
 * and then rethrows the first exception any worker caught.
 */
using System;
namespace A
{
	public abstract class WUM
	{
		/// <summary>
		/// Shared factory whose runners execute every item on the calling thread.
		/// </summary>
		public static readonly WUM I = new SequentialFactory();

		public static readonly WUM Q = new ThreadPoolFactory();

		/// <summary>
		/// Declared after Q because static initializers run in textual order; placed above Q, it
		/// would capture null.
		/// </summary>
		private static WUM defaultFactory = Q;

		public static WUM T
		{
			get
			{
				return defaultFactory;
			}
			set
			{
				defaultFactory = value;
			}
		}

		private sealed class SequentialFactory : WUM
		{
			private class SequentialRunner : VZM
			{
				public SequentialRunner()
				{
				}

				/// <summary>
				/// Loops while the iterator's G is true, casting each P() result to ZLD and calling
				/// T; an exception from an item propagates at once and skips the remaining items.
				/// </summary>
				public virtual void Q(HIQ I)
				{
					IH iterator = I.WQ();
					while (iterator.G)
					{
						ZLD task = (ZLD)iterator.P();
						task.T();
					}
				}

				/// <summary>
				/// Has nothing to clear, because this runner keeps no state between calls.
				/// </summary>
				public virtual void D()
				{
				}
			}

			internal SequentialFactory()
			{
			}

			public override VZM M()
			{
				return new SequentialFactory.SequentialRunner();
			}
		}

		private class ThreadPoolFactory : WUM
		{
			private class ThreadPoolRunner : VZM
			{
				/// <summary>
				/// Holds the event that one queued worker sets when it exits.
				/// </summary>
				private class WorkerState
				{
					private readonly System.Threading.EventWaitHandle doneHandle;

					public WorkerState(System.Threading.EventWaitHandle handle)
					{
						this.doneHandle = handle;
					}

					[System.Runtime.CompilerServices.SpecialName]
					public System.Threading.EventWaitHandle Handle()
					{
						return this.doneHandle;
					}
				}

				/// <summary>
				/// Shared item list, which is also the lock object for every access by Q, D and
				/// RunWorker.
				/// </summary>
				private RQD tasks;

				/// <summary>
				/// First exception from any worker; it is written only through CompareExchange.
				/// </summary>
				private System.Exception failure;

				public ThreadPoolRunner()
				{
				}

				/// <summary>
				/// Replaces tasks and clears failure, so one runner instance must not have two Q
				/// calls in flight.
				/// </summary>
				public void Q(HIQ I)
				{
					RQD pending = new RQD((YQD)I);
					this.tasks = pending;
					this.failure = null;
					int maxWorkerThreads;
					int maxCompletionPortThreads;
					System.Threading.ThreadPool.GetMaxThreads(out maxWorkerThreads, out maxCompletionPortThreads);
					// The cap of 64 stays within the handle limit of WaitHandle.WaitAll; for
					// example, 100 items give 64 workers and 3 items give 3.
					int workerCount = System.Math.Min(pending.Count, 64);
					// With zero items there would be no handles to wait on, so return before
					// WaitAll.
					if (workerCount == 0)
					{
						return;
					}
					System.Collections.Generic.List<System.Threading.WaitHandle> handles = new System.Collections.Generic.List<System.Threading.WaitHandle>(workerCount);
					System.Collections.Generic.List<ThreadPoolRunner.WorkerState> workers = new System.Collections.Generic.List<ThreadPoolRunner.WorkerState>(workerCount);
					int created = 0;
					RQD gate;
					System.Threading.Monitor.Enter(gate = this.tasks);
					try
					{
						System.Collections.IEnumerator enumerator = pending.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								if (created >= workerCount)
								{
									break;
								}
								created++;
								System.Threading.AutoResetEvent doneEvent = new System.Threading.AutoResetEvent(false);
								handles.Add(doneEvent);
								ThreadPoolRunner.WorkerState worker = new ThreadPoolRunner.WorkerState(doneEvent);
								workers.Add(worker);
							}
						}
						finally
						{
							System.IDisposable disposable = enumerator as System.IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
					}
					finally
					{
						System.Threading.Monitor.Exit(gate);
					}
					foreach (ThreadPoolRunner.WorkerState worker in workers)
					{
						// Workers are queued only after every event exists, so WaitAll covers each
						// one.
						System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.RunWorker), worker);
					}
					try
					{
						System.Threading.WaitHandle.WaitAll(handles.ToArray());
					}
					catch (System.Threading.ThreadInterruptedException innerException)
					{
						throw new System.Exception("Thread interrupted!", innerException);
					}
					// Reached only after every worker has signalled.
					if (this.failure != null)
					{
						throw this.failure;
					}
				}

				/// <summary>
				/// Empties the shared list under the lock, so workers see Count zero on their next
				/// check and stop after their current item; tasks is set only by Q.
				/// </summary>
				public void D()
				{
					RQD gate;
					System.Threading.Monitor.Enter(gate = this.tasks);
					try
					{
						this.tasks.Clear();
					}
					finally
					{
						System.Threading.Monitor.Exit(gate);
					}
				}

				/// <summary>
				/// Reads the entry at Count - 1 under the lock, then runs it outside the lock so
				/// other workers can fetch entries meanwhile.
				/// </summary>
				private void RunWorker(object state)
				{
					ThreadPoolRunner.WorkerState worker = (ThreadPoolRunner.WorkerState)state;
					try
					{
						while (true)
						{
							ZLD task;
							RQD gate;
							System.Threading.Monitor.Enter(gate = this.tasks);
							try
							{
								if (this.tasks.Count > 0)
								{
									task = (ZLD)this.tasks.TD(this.tasks.Count - 1);
								}
								else
								{
									task = null;
								}
							}
							finally
							{
								System.Threading.Monitor.Exit(gate);
							}
							// The loop ends when the list was empty or the fetched entry was null.
							if (task == null)
							{
								break;
							}
							task.T();
						}
					}
					catch (System.Exception e)
					{
						// Only the first exception is stored; this worker stops, and the others
						// keep going.
						System.Threading.Interlocked.CompareExchange(ref this.failure, e, null);
					}
					finally
					{
						// Set in a finally block so WaitAll still returns when an item throws. The
						// first exception is kept and rethrown to the caller of Q.
						worker.Handle().Set();
					}
				}
			}

			internal ThreadPoolFactory()
			{
			}

			public override VZM M()
			{
				return new ThreadPoolFactory.ThreadPoolRunner();
			}
		}

		public abstract VZM M();

		protected WUM()
		{
		}
	}
}
