/*
 * Lets an asynchronous function's failure be rewritten before callers see it. Each On adds a
 * mapping that applies only when the exception at that step is an E. Mappings run in the order
 * they were added, each seeing the previous one's output. Nothing is wired until Done subscribes
 * to the wrapped function. A success passes its result through unchanged, and Cancel goes to the
 * wrapped function.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.AOps
{
	public static class Catching
	{
		public static CatchingFunc<T> Catch<T>(IFunc<T> func)
		{
			return new CatchingFunc<T>(func);
		}

		public class CatchingFunc<T> : OperationBase.FuncBase<T>
		{
			private readonly IFunc<T> _func;
			private readonly List<Func<Exception, Exception>> _handlers = new List<Func<Exception, Exception>>();

			public CatchingFunc(IFunc<T> func)
			{
				_func = func;
			}

			public CatchingFunc<T> On<E>(Func<E, Exception> handler) where E : Exception
			{
				_handlers.Add(ex => ex is E caught ? handler(caught) : ex);
				return this;
			}

			public IFunc<T> Done()
			{
				_func.finished += OnFuncFinished;
				return this;
			}

			private void OnFuncFinished()
			{
				var exception = _func.exception;
				if (exception == null)
				{
					FinishWithResult(_func.result);
					return;
				}
				foreach (var handler in _handlers)
					exception = handler(exception);
				FinishWithException(exception);
			}

			protected override void CancelImplementation()
			{
				_func.Cancel();
			}
		}
	}
}
