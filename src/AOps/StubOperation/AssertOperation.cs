/*
 * Builds operations that are already finished when returned. A passing check finishes with no
 * exception, and a failing one finishes with an InvalidOperationException that carries the reason
 * or the expected and actual values. CheckAndFix and CheckEqualAndFix instead return the operation
 * made by the factory when the check fails, so a caller can chain another step. Completion is
 * marked by clearing the _onFinish delegate, and the finished event uses that to run late
 * subscribers at once.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.AOps.StubOperation
{
	/// <summary>
	/// Operation that in result depends from some statement.
	/// Usually used in unit tests, but can be used in normal code to make operation pipeline.
	/// </summary>
	public class AssertOperation : IOperation {
		
		protected bool _isFinished; 
		protected Exception _exception;
		/// <summary>
		/// Starts as an empty delegate, never null, because a null _onFinish is what isFinished
		/// reads as finished.
		/// </summary>
		protected Action _onFinish = () => {
		};
		
		protected AssertOperation()
		{
		}
		
		public static IOperation CheckAndFix(bool result, Func<IOperation> fixOperationFactory)
		{
			if(!result) {
				return fixOperationFactory();
			}
			// A passing check still returns an operation, one that has already finished without an
			// exception.
			return Check(true);
		}
		
		public static IOperation CheckEqualAndFix<T>(T expected, T current, Func<IOperation> fixOperationFactory)
		{
			if(!EqualityComparer<T>.Default.Equals(expected, current)) {
				return fixOperationFactory();
			}
			return Check(true);
		}
		
		public static IOperation Check(bool result, string reason = "")
		{
			var operation = new AssertOperation();
			operation.CheckImpl(result, reason);
			return operation;
		}
		
		public static IOperation CheckEqual<T>(T expected, T current)
		{
			var operation = new AssertOperation();
			operation.CheckEqualImpl(expected, current);
			return operation;
		}

		public event Action finished
		{
			add
			{
				// Once finished, a new subscriber is called right away and not stored, so it still
				// gets exactly one call.
				if (isFinished) {
					value();
					return;
				}
				_onFinish += value;
			}
			remove
			{
				_onFinish -= value;
			}
		}

		public void Cancel() {
			if (!isFinished) {
				FinishWithException(new OperationCanceledException());
			}
		}

		public bool isFinished {
			get {
				return _onFinish == null;
			}
		}

		public Exception exception {
			get {
				return _exception;
			}
		}

		protected void CheckImpl(bool result, Exception ex) {
			if (!result) {
				FinishWithException(ex);
				return;
			}
			FinishWithException(null);
				
		}
		
		protected void CheckImpl(bool result, string reason = "") 
		{
			CheckImpl(result, new InvalidOperationException(reason));
		}

		protected void CheckEqualImpl<T>(T expected, T current, Exception ex) {
			if (!EqualityComparer<T>.Default.Equals(expected, current)) {
				FinishWithException(ex);
				return;
			}
			FinishWithException(null);
		}
		
		protected void CheckEqualImpl<T>(T expected, T current) {
			CheckEqualImpl(expected, current, new InvalidOperationException(string.Format("Expected value {0}, but got {1}", expected, current)));
		}

		protected void FinishWithException(Exception ex) {
			_exception = ex;
			Finish();
		}

		protected void Finish()
		{
			_isFinished = true;
			// The delegate is copied and the field cleared before invoking it, so isFinished is
			// already true inside the callbacks and a subscriber added during them runs
			// immediately.
			Action onFinish = _onFinish;
			_onFinish = null;
			onFinish();
		}
	}
}
