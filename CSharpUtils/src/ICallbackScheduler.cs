/*
 * Defines the scheduler contract and the caller and remover delegate types its schedule method
 * takes.
 */
using System;

namespace CSharpUtils
{
	public delegate void CallerDelegate(Delegate d);
	public delegate void RemoverDelegate(Delegate d);	
	
	public interface ICallbackScheduler
	{
		void start();
		void stop();
		void schedule(Delegate[] container, CallerDelegate wrapper, RemoverDelegate remover);
	}
}
