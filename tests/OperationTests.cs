/*
 * Drives the asynchronous operations by pumping frames with RunUntil or EngineLoop, then reads
 * isFinished, exception, result and progress. Assertion operations finish at once, with or without
 * an exception. Thread work is only reported finished when frames run. Catching maps chosen
 * failures, and HTTP requests go to a local listener. Timed waits add up frame time and end early
 * on a condition or when their owner is destroyed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Zenmetor.AOps;
using Zenmetor.AOps.StubOperation;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;

public class OperationTests : SceneTest
{
	public OperationTests()
	{
		Env.Setup();
	}

	[Fact]
	public void AssertOperationsFinishWithTheirOutcome()
	{
		Assert.Null(AssertOperation.Check(true).exception);
		Assert.Equal("no ammo", AssertOperation.Check(false, "no ammo").exception.Message);
		Assert.Equal("Expected value 3, but got 4", AssertOperation.CheckEqual(3, 4).exception.Message);
		var fix = AssertOperation.Check(true);
		// A failed check with a fix returns the fix operation itself, but CheckEqualAndFix with
		// equal values returns its own passed operation.
		Assert.Same(fix, AssertOperation.CheckAndFix(false, () => fix));
		Assert.Null(AssertOperation.CheckEqualAndFix(2, 2, () => fix).exception);
		Assert.NotSame(fix, AssertOperation.CheckEqualAndFix(2, 2, () => fix));

		var failed = AssertOperation.Check(false, "late");
		var ran = false;
		// The handler is attached after the failed check already exists, yet it must have run once
		// Cancel returns, and the exception stays an InvalidOperationException.
		failed.finished += () => ran = true;
		failed.Cancel();
		Assert.True(ran);
		Assert.IsType<InvalidOperationException>(failed.exception);
	}

	[Fact]
	public void ThreadOperationRunsOnAPoolThreadAndFinishesOnTheMainThread()
	{
		// workThread starts equal to mainThread, so work that never ran would fail the NotEqual
		// check below.
		int mainThread = Thread.CurrentThread.ManagedThreadId, workThread = mainThread;
		var operation = new ThreadOperation(() => workThread = Thread.CurrentThread.ManagedThreadId);
		// No frames run during the sleep, so the operation is not reported finished even if the
		// pool thread is done.
		Thread.Sleep(50);
		Assert.False(operation.isFinished);
		RunUntil(operation);
		Assert.True(operation.isFinished);
		Assert.Null(operation.exception);
		Assert.NotEqual(mainThread, workThread);
		Assert.Equal(new[] { "thread_operation_started", "thread_operation_finished_with_result" }, Env.crittercism.breadcrumbs);

		var failing = new ThreadOperation(() => throw new IOException("disk"));
		RunUntil(failing);
		Assert.Equal("disk", failing.exception.Message);
	}

	[Fact]
	public void ThreadFuncCarriesItsResultOrFailureAndCanBeCancelled()
	{
		var func = new ThreadFunc<int>(() => 6 * 7);
		RunUntil(func);
		Assert.Equal(42, func.result);

		var failing = new ThreadFunc<int>(() => throw new IOException("disk"));
		RunUntil(failing);
		Assert.Equal("disk", failing.exception.Message);
		Assert.Contains("thread_func_finished_with_exception", Env.crittercism.breadcrumbs);

		// Cancelled during its 100 ms body, so the exception is set at once. The 150 ms operation
		// below lets the body return, and its 1 must never reach result or add a second result
		// breadcrumb.
		var slow = new ThreadFunc<int>(() => { Thread.Sleep(100); return 1; });
		slow.Cancel();
		Assert.IsType<OperationCanceledException>(slow.exception);
		RunUntil(new ThreadOperation(() => Thread.Sleep(150)));
		Assert.Equal(0, slow.result);
		Assert.Single(Env.crittercism.breadcrumbs, "thread_func_finished_with_result");
	}

	[Fact]
	public void CatchingReplacesOnlyTheCaughtFailureAndPassesCancelOn()
	{
		var caught = Catching.Catch(new ThreadFunc<int>(() => throw new IOException("disk")))
			.On<IOException>(ex => new TimeoutException(ex.Message)).Done();
		var passed = Catching.Catch(new ThreadFunc<int>(() => throw new ArgumentException("arg")))
			.On<IOException>(ex => new TimeoutException()).Done();
		RunUntil(caught);
		RunUntil(passed);
		Assert.IsType<TimeoutException>(caught.exception);
		Assert.IsType<ArgumentException>(passed.exception);

		var inner = new ThreadFunc<int>(() => 1);
		Catching.Catch(inner).Done().Cancel();
		Assert.IsType<OperationCanceledException>(inner.exception);
	}

	static int FreePort()
	{
		// Port 0 lets the OS pick a free port. The listener stops at once, so the number is free
		// for HttpListener, or stays closed to make a connection fail.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	[Fact]
	public void HttpRequestGivesStatusHeadersAndBody()
	{
		var url = $"http://127.0.0.1:{FreePort()}/";
		using var server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		Task.Run(async () =>
		{
			// Exactly two requests are answered, each echoing method, content type, X-Player
			// header and body separated by single spaces.
			for (int i = 0; i < 2; ++i)
			{
				var context = await server.GetContextAsync();
				var body = new StreamReader(context.Request.InputStream).ReadToEnd();
				var reply = Encoding.UTF8.GetBytes($"{context.Request.HttpMethod} {context.Request.ContentType} {context.Request.Headers["X-Player"]} {body}");
				context.Response.Headers["X-Server"] = "test";
				context.Response.OutputStream.Write(reply);
				context.Response.Close();
			}
		});

		var get = HTTPRequestOperation.Create(url, "GET");
		RunUntil(get);
		Assert.Equal(HttpStatusCode.OK, get.result.status);
		Assert.Equal("test", get.result.headers["X-Server"]);
		// A bare GET has no content type, header or body, so the echo is GET followed by three
		// spaces.
		Assert.Equal("GET   ", get.result.getResponseText());

		var post = HTTPRequestOperation.Create(url, "POST", Encoding.UTF8.GetBytes("hit=1"), new[] { "Content-Type: text/plain", "X-Player: viper" });
		RunUntil(post);
		Assert.Equal("POST text/plain viper hit=1", post.result.getResponseText());
		Assert.Equal(post.result.getResponseText(), post.result.getResponseText());
	}

	[Fact]
	public void HttpRequestToAClosedPortFails()
	{
		var request = HTTPRequestOperation.Create($"http://127.0.0.1:{FreePort()}/", "GET");
		RunUntil(request);
		Assert.True(request.isFinished);
		// Nothing listens on the freed port, so the request finishes with a WebException.
		Assert.IsType<WebException>(request.exception);

		var cancelled = HTTPRequestOperation.Create($"http://127.0.0.1:{FreePort()}/", "GET");
		cancelled.Cancel();
		Assert.IsType<OperationCanceledException>(cancelled.exception);
	}

	[Fact]
	public void WaitForSecondsFinishesWhenFrameTimeAddsUp()
	{
		var wait = new WaitForSecondsOperation(0.5f, null);
		// Five frames of 0.05 s add 0.25 s, half of 0.5, so progress is 0.5; six more frames bring
		// the total to 0.55 s and finish the wait.
		EngineLoop.RunFrames(5, 0.05f);
		Assert.False(wait.isFinished);
		Assert.Equal(0.5f, wait.progress, 2);
		EngineLoop.RunFrames(6, 0.05f);
		Assert.True(wait.isFinished);
		Assert.Null(wait.exception);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<DestructionDetector>());

		// A zero duration is finished straight after construction, with no frame run.
		Assert.True(new WaitForSecondsOperation(0, null).isFinished);
	}

	[Fact]
	public void DestroyingTheOwnerCancelsTheWait()
	{
		var owner = new GameObject("owner");
		var wait = new WaitForSecondsOperation(5, owner);
		var conditional = new WaitForSecondsWithConditionOperation(5, owner, null);
		// One frame runs with the owner alive; the frame after Destroy must cancel both waits.
		EngineLoop.RunFrame();
		UnityEngine.Object.Destroy(owner);
		EngineLoop.RunFrame();
		Assert.IsType<OperationCanceledException>(wait.exception);
		Assert.IsType<OperationCanceledException>(conditional.exception);
	}

	[Fact]
	public void WaitWithConditionEndsEarlyWhenTheConditionHolds()
	{
		var open = false;
		var wait = new WaitForSecondsWithConditionOperation(5, null, () => open);
		EngineLoop.RunFrames(3);
		Assert.False(wait.isFinished);
		open = true;
		EngineLoop.RunFrame();
		Assert.True(wait.isFinished);
		Assert.Null(wait.exception);
		// Ending early leaves progress at the small elapsed share of the 5 s rather than setting
		// it to 1.
		Assert.True(wait.progress < 0.1f);
	}
}
