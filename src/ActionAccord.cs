/*
 * Runs a set of GameActions at the same time and finishes once each child has reported finishing.
 * Start subscribes ActionDone to every child before starting it, and ActionDone counts completions
 * against the list size. Release drops those subscriptions, and Terminate, Pause and Resume are
 * forwarded to every child. Children can only be added before the accord is running.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// Accord is a parallel gameaction which completes when all its inside actions completes.
/// </summary>
public class ActionAccord : GameAction
{
	protected List<GameAction> actions;
	private int actionsDone;

	public ActionAccord()
	{
		actions = new List<GameAction>();
	}

	public ActionAccord(GameAction[] actions)
	{
		this.actions = new List<GameAction>(actions);
	}

	public ActionAccord(List<GameAction> actions)
	{
		this.actions = actions;
	}

	public ActionAccord(GameAction action)
	{
		actions = new List<GameAction>() {action};
	}

	public ActionAccord(GameAction action1, GameAction action2)
	{
		actions = new List<GameAction>() {action1, action2};
	}

	public ActionAccord(GameAction action1, GameAction action2, GameAction action3)
	{
		actions = new List<GameAction>() {action1, action2, action3};
	}
	
	public ActionAccord(GameAction action1, GameAction action2, GameAction action3, GameAction action4)
	{
		actions = new List<GameAction>() {action1, action2, action3, action4};
	}

	public void Add(GameAction action)
	{
		if (actionState >= ActionState.Running)
		{
			throw new Exception("Adding new actions to sequences once it started is not supported currenly");			
		}
		actions.Add(action);
	}

	public override void Start ()
	{
		base.Start();
		
		// With no children nothing would ever call ActionDone, so the accord finishes at once.
		if (actions.Count == 0)
		{
			Finish();
		}
		
		foreach (var action in actions)
		{
			// Subscribing before Start means a child that finishes inside its own Start is still
			// counted.
			action.OnFinish += ActionDone;
			action.Start();
		}
	}
	
	protected override void Release()
	{
		base.Release();
		
		foreach (var action in actions)
		{
			action.OnFinish -= ActionDone;
		}
	}
	
	public override void Terminate()
	{
		foreach (var action in actions)
		{
			action.TerminateIfRunning();
		}
		base.Terminate();
	}
	
	public override void Pause()
	{
		foreach (var action in actions)
		{
			action.Pause();
		}
	}
	
	public override void Resume()
	{
		foreach (var action in actions)
		{
			action.Resume();
		}
	}

	private void ActionDone(GameAction action)
	{
		// After Terminate, late child completions are ignored, so Finish is not called on a
		// terminated accord.
		if (actionState == ActionState.Terminated)
			return;
		action.OnFinish -= ActionDone;
		actionsDone++;
		// Example: with three children, the third ActionDone call makes actionsDone 3 and runs
		// Finish.
		if (actionsDone == actions.Count)
		{
			Finish();
		}
	}
}
