/*
 * Base for the scene tests. RunUntil pumps frames, sleeping 5 ms each, until the operation
 * finishes or 1000 frames pass. Dispose clears the loop and the static flag.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
	protected static void RunUntil(IOperation operation)
	{
		for (int frame = 0; frame < 1000 && !operation.isFinished; ++frame)
		{
			EngineLoop.RunFrame();
			Thread.Sleep(5);
		}
	}

	public virtual void Dispose()
	{
		EngineLoop.Clear();
		PrototypeGame.Mission.IsSyncPVP = false;
	}
}
