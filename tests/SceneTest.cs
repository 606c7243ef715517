using System;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
	public void Dispose()
	{
		EngineLoop.Clear();
		PrototypeGame.Mission.IsSyncPVP = false;
	}
}
