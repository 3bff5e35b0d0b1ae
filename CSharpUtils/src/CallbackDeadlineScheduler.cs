using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace CSharpUtils {
	// this processes requests with a built-in queue and given latency limit.
	// there is one thread *always* trying to service the queue.
	// if we don't have any pending items in the queue, that thread just sits around waiting for more events.
	// all requests are queued (event items).
	// if the current item isn't completed within the latency period, the pending items are moved to a new queue,
	//   the old thread is aborted and a new thread services the new queue.

	public class CallbackDeadlineScheduler : ICallbackScheduler {
		static TimeSpan MAX_CALL_DELAY = TimeSpan.FromMilliseconds(5000);

		private class QueueEntry {
			private Delegate call;
			private CallerDelegate wrapper;
			private RemoverDelegate remover;

			public QueueEntry(Delegate _call, CallerDelegate _wrapper, RemoverDelegate _remover) {
				call = _call;
				wrapper = _wrapper;
				remover = _remover;
			}

			public void execute() {
				try {
					wrapper(call);
				}
				catch (System.SystemException ) {
					remover(call);
				}
			}
		}

		private class CallbackQueue {
			private QueueEntry current = null;
			private List<QueueEntry> elements = new List<QueueEntry>();
			private bool closed = false;
			private DateTime deadline;


			public void Add(Delegate[] container, CallerDelegate wrapper, RemoverDelegate remover) {
				lock (this) {
					foreach (Delegate entry in container) {
						elements.Add(new QueueEntry(entry, wrapper, remover));
					}
					// Wakes a worker blocked in ExtractNextEntry; the pulse is issued while the
					// lock is held, as Monitor requires.
					Monitor.Pulse(this);
				}

			}

			public QueueEntry ExtractNextEntry() {
				QueueEntry ret = null;
				lock (this) {
					// Returns null only once the queue is closed and empty, which ends the worker
					// loop.
					while (!closed && elements.Count == 0) {
						Monitor.Wait(this);
					}
					if (elements.Count > 0) {
						ret = elements[0];
						elements.RemoveAt(0);
						current = ret;
						// Deadline is set per entry, so each callback gets its own 5000 ms from
						// the moment it is taken off the queue.
						deadline = System.DateTime.Now + MAX_CALL_DELAY;
					}
				}

				return ret;
			}

			public void MarkAsCompleted(QueueEntry entry) {
				lock (this) {
					current = null;
				}
			}

			public CallbackQueue CheckExpiry() {
				CallbackQueue ret = null;
				lock (this) {
					// Expiry needs an entry in progress; an idle worker waiting for items never
					// counts as late.
					if (current != null && System.DateTime.Now > deadline) {
						ret = new CallbackQueue();
						// Pending entries move to the new queue and this one is closed, so its
						// worker takes nothing more from it.
						ret.elements = elements;
						elements = new List<QueueEntry>();
						closed = true;
					}
				}
				return ret;
			}
		}

		Thread queueProcessor;
		CallbackQueue queue = new CallbackQueue();

		public void start() {
			if (queueProcessor == null) {
				queueProcessor = new Thread(delegate() {
					queueProcessorThread(queue);
				});
				queueProcessor.Start();
			}
		}

		public void stop() {
			if (queueProcessor != null) {
				queueProcessor.Abort();
				queueProcessor = null;
				// The aborted call never completes, and must not count as overrun later.
				queue.MarkAsCompleted(null);
			}
		}

		// schedule events; one caller at a time, so an expiry resets the queue and worker only once
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void schedule(Delegate[] container, CallerDelegate wrapper, RemoverDelegate remover) {
			// Expiry is checked only when new work arrives; an overrun callback with no later
			// schedule call keeps its worker.
			CallbackQueue reset = queue.CheckExpiry();
			if (reset != null) {
				queue = reset;
				queueProcessor.Abort();
				queueProcessor = new Thread(delegate() {
					queueProcessorThread(queue);
				});
				queueProcessor.Start();
			}
			queue.Add(container, wrapper, remover);
		}

		// executor thread
		private static void queueProcessorThread(CallbackQueue q) {
			while (true) {
				QueueEntry entry = q.ExtractNextEntry();
				if (entry != null) {
					entry.execute();
					// Clears current, so a finished call no longer counts toward expiry even if
					// CheckExpiry runs later.
					q.MarkAsCompleted(entry);
				}
				else {
					break;
				}
			}
		}
	}
}
