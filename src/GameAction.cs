/*
 * Gives game actions a small lifecycle. Start marks the action running. Finish takes only a
 * running action to finished, releases it and notifies OnFinish. Terminate releases it without
 * notifying.
 */
using System;

public class GameAction
{
	public enum ActionState
	{
		NotStarted,
		Running,
		Finished,
		Terminated
	}

	public ActionState actionState { get; private set; }

	public event Action<GameAction> OnFinish;

	public virtual void Start()
	{
		actionState = ActionState.Running;
	}

	protected void Finish()
	{
		// Calling Finish after Terminate, or a second time, does nothing.
		if (actionState != ActionState.Running)
			return;
		actionState = ActionState.Finished;
		Release();
		if (OnFinish != null)
			OnFinish(this);
	}

	protected virtual void Release()
	{
	}

	public virtual void Terminate()
	{
		actionState = ActionState.Terminated;
		Release();
	}

	public void TerminateIfRunning()
	{
		if (actionState == ActionState.Running)
			Terminate();
	}

	public virtual void Pause()
	{
	}

	public virtual void Resume()
	{
	}
}
