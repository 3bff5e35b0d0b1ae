using System;

namespace CSharpUtils {

	/**
	 * Protects external event callers against application level exceptions
	 */
	public class EventGuard : System.MarshalByRefObject {

		/**
		 * This is an attempt to make it easier to track exceptions.  Given a set of delegates, this will call each one
		 * in a try/catch loop.  If it catches the exception, it calls through and removes that delegate.
		 */

		public delegate void CallerDelegate(Delegate evtDelegate);

		public delegate void RemoverDelegate(Delegate evtDelegate);

		/// <summary>
		/// Calls each delegate in order; one that throws a SystemException is passed to remover and
		/// the loop goes on with the next entry. Other exception types propagate and stop the loop.
		/// </summary>
		public void checkedEventCall(Delegate[] list, CallerDelegate caller, RemoverDelegate remover) {
			foreach (Delegate entry in list) {
				Delegate errorSource = null;
				try {
					errorSource = entry;
					caller(entry);
				}
				catch (System.SystemException) {
					remover(errorSource);
				}
			}
		}
	}
}
