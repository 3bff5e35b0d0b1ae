/*
 * Runs each delegate at once on the scheduling thread, without a queue.
 */
using System;

namespace CSharpUtils {
	public class CallbackImmediateScheduler : ICallbackScheduler {
		public void start() {}
		public void stop() {}

		public void schedule(Delegate[] container, CallerDelegate caller, RemoverDelegate remover) {
			foreach (Delegate entry in container) {
				try {
					caller(entry);
				}
				catch (System.SystemException ) {
					// A SystemException drops that entry; later entries still run.
					remover(entry);
				}
			}
		}
	}
}
