/*
 * Base for asynchronous operations that finish exactly once. The first call to FinishWithException
 * or FinishWithResult records the outcome, marks the operation finished and fires the handlers;
 * later calls are ignored. A null exception means success.
 */
using System;

namespace Zenmetor.AOps.OperationBase
{
	public abstract class OperationBase : IOperation
	{
		private Action _finished;

		public bool isFinished { get; private set; }
		public Exception exception { get; private set; }

		public event Action finished
		{
			// A handler added after the operation has finished runs at once and is not stored, so
			// late subscribers still hear the outcome.
			add
			{
				if (isFinished)
					value();
				else
					_finished += value;
			}
			remove
			{
				_finished -= value;
			}
		}

		public void Cancel()
		{
			CancelImplementation();
		}

		protected abstract void CancelImplementation();

		protected virtual void FinishWithException(Exception ex)
		{
			if (isFinished)
				return;
			exception = ex;
			isFinished = true;
			var finished = _finished;
			_finished = null;
			if (finished != null)
				finished();
		}
	}

	public abstract class FuncBase<T> : OperationBase, IFunc<T>
	{
		public T result { get; private set; }

		protected void FinishWithResult(T value)
		{
			if (isFinished)
				return;
			result = value;
			FinishWithException(null);
		}
	}

	public abstract class ActionBase<T> : OperationBase
	{
		public T progress
		{
			get { return CalculateProgress(); }
		}

		protected abstract T CalculateProgress();
	}
}
