/*
 * Runs work on thread-pool threads and reports it back as operations, and builds an HTTP request
 * on top of that. Future queues a function on the pool, stores its value or exception, and sends
 * its finished notification to the main thread through Env.callbackPump. ThreadOperation and
 * ThreadFunc wrap a Future and finish with its result or exception. Create runs a blocking Request
 * inside a ThreadFunc and forwards a cancellation to the request. The two wait operations count
 * frame time in a coroutine and cancel when their detector is destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Zenmetor.AOps;
using Zenmetor.AOps.OperationBase;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.DownloadableFiles.HttpWebRequestImplementation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AOps {
	/// <summary>
	/// Finishes with no result once the action has run on the pool, and an exception thrown by the
	/// action becomes the operation's exception.
	/// </summary>
	public class ThreadOperation : OperationBase {
		private readonly Future<object> _future;

		public ThreadOperation(Action action) {
			_future = new Future<object>(() => {
				LangUtils.InvokeEvent(action);
				return null;
			});
			Env.callbackPump.CallOnMainThread(() => {
				Env.crittercism.LeaveBreadcrumb("thread_operation_started");
			});
			// If the future is already done, Finish runs now. Otherwise it runs from the
			// main-thread callback that Future.Worker queues.
			if (_future.IsDone) {
				Finish();
			} else {
				_future.finished += Finish;
			}
		}

		protected override void CancelImplementation() {
			if (!isFinished) {
				// Dispose closes any wait handle and drops the finished listeners, so the worker's end
				// no longer reaches this operation.
				_future.Dispose();
				FinishWithException(new OperationCanceledException());
			}
		}

		/// <summary>
		/// Reading Value rethrows the worker's exception, which is how a failing action reaches the
		/// catch and becomes this operation's exception.
		/// </summary>
		private void Finish() {
			try {
				var result = _future.Value;
				Env.callbackPump.CallOnMainThread(() => {
					Env.crittercism.LeaveBreadcrumb("thread_operation_finished_with_result");
				});
				FinishWithException(null);
			} catch (Exception ex) {
				Env.callbackPump.CallOnMainThread(() => {
					Env.crittercism.LeaveBreadcrumb("thread_operation_finished_with_exception");
				});
				FinishWithException(ex);
			}
		}
	}

	/// <summary>
	/// Runs a function once on a thread-pool thread, starting from the constructor. The worker
	/// stores _value or _except, signals _mre if a reader is waiting, and queues a main-thread
	/// callback that sets IsDone and raises finished.
	/// </summary>
	internal class Future<T> : IDisposable {
		private readonly Func<T> _func;
		private Exception _except;
		private T _value;
		private ManualResetEvent _mre;
		private Action _finished;

		public Future(Func<T> func) {
			_func = func;
			System.Threading.ThreadPool.QueueUserWorkItem(Worker);
		}

		/// <summary>
		/// A handler added after IsDone is true is invoked immediately instead of being stored.
		/// </summary>
		public event Action finished {
			add {
				if (IsDone) {
					value();
				} else {
					_finished += value;
				}
			}
			remove { _finished -= value; }
		}

		private void Worker(object obj) {
			try {
				_value = _func();
			} catch (Exception ex) {
				_except = ex;
			} finally {
				// The barrier makes the worker's writes to _value and _except visible before any
				// waiting reader is released.
				Thread.MemoryBarrier();

				// Signal the event so that anyone waiting on it can
				// proceed (n.b. event might be null if no-one checked
				// IsDone)
				if (_mre != null) {
					_mre.Set();
				}
				// IsDone and the finished handlers are only touched on the main thread, through
				// the callback pump.
				Env.callbackPump.CallOnMainThread(() => {
					IsDone = true;
					LangUtils.InvokeEvent(_finished);
				});
			}
		}

		// True once the result is available
		// Accessed on MAIN thread.
		public bool IsDone { get; private set; }

		// The result. Blocks if not IsDone, i.e. waits for
		// thread to finish. If the function raised an exception,
		// it is rethrown here.
		public T Value {
			get {
				if (!IsDone) {
					// Creates a wait handle, publishes it with a barrier and then checks IsDone
					// again. If the result is still not ready, the getter blocks until the worker
					// sets the handle.
					_mre = new ManualResetEvent(false);
					Thread.MemoryBarrier();
					if (IsDone) {
						_mre.Close();
						_mre = null;
					} else {
						_mre.WaitOne();
						_mre.Close();
						_mre = null;
					}
				}
				// A stored exception is rethrown on every read of Value, not only the first.
				if (_except != null) {
					throw _except;
				}
				return _value;
			}
		}

		public void Dispose() {
			if (_mre != null) {
				_mre.Close();
				_mre = null;
			}
			_finished = null;
		}
	}

	/// <summary>
	/// Follows the same pattern as ThreadOperation but finishes with the function's return value.
	/// Breadcrumbs are skipped when Env.crittercism is null.
	/// </summary>
	public class ThreadFunc<T> : FuncBase<T> {
		private readonly Future<T> _future;

		public ThreadFunc(Func<T> func) {
			if (Env.crittercism != null) {
				Env.crittercism.LeaveBreadcrumb("thread_func_started");
			}
			_future = new Future<T>(func);
			// Finish runs from the future's finished event, which also invokes it directly if the
			// future is already done.
			_future.finished += Finish;
		}

		protected override void CancelImplementation() {
			if (!isFinished) {
				_future.Dispose();
				FinishWithException(new OperationCanceledException());
			}
		}

		private void Finish() {
			try {
				FinishWithResult(_future.Value);
				Env.callbackPump.CallOnMainThread(() => {
					if (Env.crittercism != null) {
						Env.crittercism.LeaveBreadcrumb("thread_func_finished_with_result");
					}
				});
			} catch (Exception ex) {
				Env.callbackPump.CallOnMainThread(() => {
					if (Env.crittercism != null) {
						Env.crittercism.LeaveBreadcrumb("thread_func_finished_with_exception");
					}
				});
				FinishWithException(ex);
			}
		}
	}

	public static class HTTPRequestOperation {
		public class WebRequestLogger : LoggerSingleton<WebRequestLogger> {
			public WebRequestLogger() {
				SetLoggerName("AOps.HttpRequestOperation");
			}
		}

		/// <summary>
		/// Outcome of a request: the headers, the status and the whole body buffered in a stream
		/// positioned at its start.
		/// </summary>
		public struct Response {
			public WebHeaderCollection headers;
			public Stream data;
			public HttpStatusCode? status;
			public Exception exception;

			public string getResponseText() {
				if (data == null) {
					return null;
				}
				var sr = new StreamReader(data);
				var str = sr.ReadToEnd();
				// Rewinds the stream after reading, so the body can be read again, for example by
				// ToString.
				data.Seek(0, 0);
				return str;
			}

			public override string ToString() {
				try {
					// A local copy of headers is what the lambda captures, because a lambda inside
					// a struct cannot use the struct's instance members.
					var h = headers;
					return string.Format("Response:\nheaders: {0}\ndata: {1}\n exception: {2}\n status: {3}",
						headers == null ? null : String.Join("\n", headers.AllKeys.Select(k => string.Format("{0}:{1}", k, h[k])).ToArray()),
						getResponseText(), exception, status);
				} catch (Exception ex) {
					return string.Format("Response ToString exception: {0}", ex);
				}
			}
		}

		/// <summary>
		/// Performs the HTTP exchange synchronously on the calling thread and records the headers,
		/// status, body or exception. _isFinished and _lock let a Cancel from another thread stop
		/// the read loop.
		/// </summary>
		private class Request {
			private const int BUFFER_SIZE = 64*1024;

			private readonly string _url;
			private readonly string _method;
			private readonly byte[] _data;
			private readonly IEnumerable<string> _headers;

			private volatile bool _isFinished;
			private static readonly char[] headerSeparator = {':'};
			private readonly object _lock = new object();
			private HttpWebRequest _request;
			private HttpWebResponse _response;
			private Stream _responseStream;

			public Request(string url, string method, byte[] data, IEnumerable<string> headers) {
				_url = url;
				_data = data;
				_method = method;
				_headers = headers;
				bytesRead = 0;
			}

			public WebHeaderCollection headers { get; set; }
			public HttpStatusCode? status { get; set; }
			public Response response { get; set; }
			public long? size { get; set; }
			public long bytesRead { get; set; }
			public Exception exception { get; set; }
			public Stream downloadedData { get; set; }

			public void Start() {
				DownloadThreadRoutine();
			}

			private void DownloadThreadRoutine() {
				// A fresh stream for each run.
				downloadedData = new MemoryStream();
				headers = null;
				exception = null;
				// A request cancelled before it starts returns without touching the network,
				// because Cancel has already recorded its exception.
				if (_isFinished) {
					return;
				}
				try {
					_request = WebRequestCommon.GetRequest(_url);
					if (_request == null) {
						throw new NullReferenceException("Request should not be null");
					}

					if (_headers != null) {
						foreach (var header in _headers) {
							// Content-Type is split on ':' and set through ContentType, because
							// HttpWebRequest does not accept it through Headers.Add. Example:
							// "Content-Type:text/plain" gives "text/plain".
							if (header.Contains("Content-Type")) {
								_request.ContentType = header.Split(headerSeparator)[1];
							} else {
								_request.Headers.Add(header);
							}
						}
					}
					WebRequestCommon.ConfigureRequest(_request, _method);

					if (_data != null) {
						using (Stream requestStream = _request.GetRequestStream()) {
							requestStream.Write(_data, 0, _data.Length);
						}
					}

					_response = _request.GetResponse() as HttpWebResponse;
					headers = _response.Headers;
					if (headers == null) {
						throw new NullReferenceException("Headers should not be null");
					}
					// A missing Content-Length converts to 0, which the length check after the
					// loop treats as unknown.
					size = Convert.ToInt64(headers[HttpResponseHeader.ContentLength]);
					status = _response.StatusCode;

					_responseStream = _response.GetResponseStream();
					if (_responseStream == null) {
						throw new NullReferenceException("GetResponseStream returned null");
					}

					var buffer = new byte[BUFFER_SIZE];

					int read;
					do {
						read = _responseStream.Read(buffer, 0, BUFFER_SIZE);
						// Each chunk is appended under the lock, so a concurrent Cancel either
						// waits for this write or is seen on the next chunk. If Cancel closes the
						// stream during Read, the exception goes to the catch, where Fail ignores
						// it because the request is already finished.
						lock (_lock) {
							if (!_isFinished) {
								bytesRead += read;
								downloadedData.Write(buffer, 0, read);
							} else {
								CleanUp();
								return;
							}
						}
					} while (read > 0);

					// We did not recieve all that we expected, perhaps we were playing with our internet connection
					if (size.HasValue && size.Value > 0 && bytesRead < size.Value) {
						throw new Exception(String.Format("Downloaded size was less when expected, downloaded {0}, expected {1}",
							bytesRead, size));
					}

					// Go back to the beginning of the stream
					downloadedData.Seek(0, SeekOrigin.Begin);
					CleanUp();
					Success();
				} catch (Exception ex) {
					CleanUp();
					Fail(ex);
					return;
				} 
			}

			/// <summary>
			/// Only the first outcome counts, so once finished, a later failure or success is
			/// dropped.
			/// </summary>
			private void Fail(Exception failException) {
				if (isFinished) {
					return;
				}

				exception = failException;
				CallOnFinish();
			}

			private void Success() {
				if (isFinished) {
					return;
				}
				CallOnFinish();
			}

			/// <summary>
			/// Each field is nulled after release, so CleanUp can run from both the cancel path and
			/// the worker path without closing anything twice.
			/// </summary>
			private void CleanUp() {
				if (_request != null) {
					_request.Abort();
					_request = null;
				}
				if (_responseStream != null) {
					_responseStream.Close();
					_responseStream.Dispose();
					_responseStream = null;
				}
				if (_response != null) {
					_response.Close();
					_response = null;
				}
			}

			public bool isFinished {
				get { return _isFinished; }
			}

			private void CallOnFinish() {
				// The response takes the current stream, headers and status, and _isFinished is
				// set only after that.
				response = new Response() {
					data = downloadedData,
					headers = headers,
					status = status
				};
				_isFinished = true;
			}

			public void Cancel() {
				lock (_lock) {
					CancelWithException(new OperationCanceledException());
				}
			}
			
					
			public override string ToString() {
				// A null _headers or _data throws inside the try and produces the fallback text.
				try {
					string requestBody = "HTTPRequestOperation.Request: \nurl: {0}\nmethod: {1}\n, headers: {2}\nrequest data:\n{3}\n, response: \n{4}";
					return string.Format(requestBody,
					                     _url,
					                     _method,
					                     string.Join("\n", _headers.ToArray()),
					                     Encoding.ASCII.GetString(_data),
					                     response.status != null ? response.ToString() : string.Empty);
				} catch ( Exception ex ) {
					return string.Format("Request tostring exception: {0}", ex);
				}
			}
			
			private void CancelWithException(Exception cancelException) {
				CleanUp();
				Fail(cancelException);
			}
		}

		/// <summary>
		/// The Request is created outside the func so the cancellation handler can reach it. The
		/// thread body rethrows the request's exception so it becomes the func's failure. On an
		/// OperationCanceledException the handler cancels the request, which stops the download,
		/// and returns the same exception.
		/// </summary>
		public static IFunc<Response> Create(string url, string method, byte[] data = null, IEnumerable<string> headers = null) {
			var req = new Request(url, method, data, headers);
			return Catching.Catch<Response>(new ThreadFunc<Response>(() => {
				req.Start();
				if (req.exception != null) {
					throw req.exception;
				}
				return req.response;
			})).On<OperationCanceledException>(ex => {
				req.Cancel();
				return ex;
			}).Done();
		}
	}

	/// <summary>
	/// Finishes after the given number of seconds of frame time and reports progress from 0 to 1.
	/// </summary>
	public class WaitForSecondsOperation : ActionBase<float> {
		
		private float _currentTime;
		private float _fireTime;
		private readonly DestructionDetector _detector;
		private readonly bool _destroyOwner;
		private readonly GameObject _owner;
		
		public WaitForSecondsOperation(float seconds, GameObject owner) {
			// Without an owner, a dedicated GameObject is created and destroyed on finish. With an
			// owner, only the added detector is destroyed.
			_detector = owner != null ? owner.AddComponent<DestructionDetector>() : new GameObject("WaitForSecondsOperation").AddComponent<DestructionDetector>();
			// Destroying the detector or its object cancels the wait.
			_detector.destroy += CancelImplementation;
			_owner = _detector.gameObject;
			_fireTime = seconds;
			_destroyOwner = owner == null;
			// When Env.coroutineStarter is set it runs the loop, so the loop is not tied to the
			// detector's object.
			if (Env.coroutineStarter != null) {
				Env.coroutineStarter.StartCoroutine(Update());
			} else {
				_detector.StartCoroutine(Update());
			}
		}
		
		protected override float CalculateProgress() {
			// Example: 1.5 seconds elapsed of 3 gives 0.5, and overshoot is clamped to 1.
			return Mathf.Clamp01(_currentTime / _fireTime);
		}

		protected override void CancelImplementation() {
			if (!isFinished) {
				FinishWithException(new OperationCanceledException());
			}
		}

		private IEnumerator<object> Update()
		{
			while (_currentTime < _fireTime) {
				_currentTime += Time.deltaTime;
				yield return null;
				// Checked after each yield so the loop stops once the wait has been cancelled
				// elsewhere.
				if (isFinished) {
					yield break;
				}
			}

			FinishWithException(null);
		}

		protected override void FinishWithException(Exception ex) {
			base.FinishWithException(ex);
			// Unsubscribed before the detector or owner is destroyed, so that destruction does not
			// call CancelImplementation.
			_detector.destroy -= CancelImplementation;
			if (_destroyOwner) {
				UnityEngine.Object.Destroy(_owner);
			} else {
				UnityEngine.Object.Destroy(_detector);
			}
		}

	}
	
	/// <summary>
	/// Same wait, but it also finishes without an exception as soon as closeCondition returns true.
	/// The condition is checked once per frame before time is added, and the coroutine runs on the
	/// detector's object.
	/// </summary>
	public class WaitForSecondsWithConditionOperation : ActionBase<float> {
		
		private float _currentTime;
		private float _fireTime;
		private readonly Func<bool> _closeCondition;
		private readonly DestructionDetector _detector;
		private readonly bool _destroyOwner;
		private readonly GameObject _owner;
		
		public WaitForSecondsWithConditionOperation(float seconds, GameObject owner, Func<bool> closeCondition) {
			_detector = owner != null ? owner.AddComponent<DestructionDetector>() : new GameObject("WaitForSecondsWithConditionOperation").AddComponent<DestructionDetector>();
			_detector.destroy += CancelImplementation;
			_owner = _detector.gameObject;
			
			_fireTime = seconds;
			_destroyOwner = owner == null;
			_closeCondition = closeCondition;
			_detector.StartCoroutine(Update());
		}
		
		protected override float CalculateProgress() {
			return Mathf.Clamp01(_currentTime / _fireTime);
		}
		
		protected override void CancelImplementation() {
			if (!isFinished) {
				FinishWithException(new OperationCanceledException());
			}
		}
		
		private IEnumerator<object> Update()
		{
			while (_currentTime < _fireTime) {
				// Example: in a 2-second wait whose condition turns true on the third frame, the
				// operation finishes on that frame.
				if(_closeCondition != null && _closeCondition()) {
					FinishWithException(null);
					yield break;
				}
				_currentTime += Time.deltaTime;
				yield return null;
			}
			
			FinishWithException(null);
		}
		
		protected override void FinishWithException(Exception ex) {
			base.FinishWithException(ex);
			_detector.destroy -= CancelImplementation;
			if (_destroyOwner) {
				UnityEngine.Object.Destroy(_owner);
			} else {
				UnityEngine.Object.Destroy(_detector);
			}
		}
		
	}
}
