/*
 * Contract for asynchronous work that finishes once, possibly with an exception, and may carry a
 * result.
 */
using System;

namespace Zenmetor.AOps
{
	public interface IOperation
	{
		event Action finished;
		void Cancel();
		bool isFinished { get; }
		Exception exception { get; }
	}

	public interface IFunc<T> : IOperation
	{
		T result { get; }
	}
}
