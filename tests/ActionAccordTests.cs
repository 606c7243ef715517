/*
 * Exercises ActionAccord, which groups child GameActions and finishes once every child has
 * finished. TestAction lets each test choose when a child finishes. The accord must count children
 * that finish inside their own Start and finish at once when it has no children. It must refuse
 * new children after finishing, and pass Pause, Resume and Terminate on to every child.
 */
using System;
using Xunit;

public class ActionAccordTests
{
	/// <summary>
	/// finishOnStart makes Start finish at once, Done finishes on demand, and paused records the
	/// Pause and Resume calls passed on by the accord.
	/// </summary>
	class TestAction : GameAction
	{
		public bool finishOnStart, paused;
		public override void Start()
		{
			base.Start();
			if (finishOnStart)
				Finish();
		}
		public void Done() => Finish();
		public override void Pause() => paused = true;
		public override void Resume() => paused = false;
	}

	[Fact]
	public void AccordFinishesWhenAllChildrenHave()
	{
		TestAction first = new TestAction(), second = new TestAction();
		var accord = new ActionAccord(first, second);
		var finishes = 0;
		accord.OnFinish += action => finishes++;
		accord.Start();
		first.Done();
		Assert.Equal(GameAction.ActionState.Running, accord.actionState);
		second.Done();
		Assert.Equal(GameAction.ActionState.Finished, accord.actionState);
		Assert.Equal(1, finishes);
	}

	[Fact]
	public void AccordCountsChildrenFinishingInStartAndFinishesEmpty()
	{
		var accord = new ActionAccord(new TestAction { finishOnStart = true }, new TestAction { finishOnStart = true });
		accord.Start();
		Assert.Equal(GameAction.ActionState.Finished, accord.actionState);

		var empty = new ActionAccord();
		empty.Start();
		Assert.Equal(GameAction.ActionState.Finished, empty.actionState);
		// Assert.Throws matches the exact type, so Add on a finished accord must throw
		// System.Exception itself.
		Assert.Throws<Exception>(() => empty.Add(new TestAction()));
	}

	[Fact]
	public void TerminatePauseAndResumeReachTheChildren()
	{
		TestAction first = new TestAction(), second = new TestAction();
		var accord = new ActionAccord(first);
		accord.Add(second);
		accord.Start();
		accord.Pause();
		Assert.True(first.paused && second.paused);
		accord.Resume();
		Assert.False(first.paused || second.paused);

		accord.Terminate();
		first.Done();
		Assert.Equal(GameAction.ActionState.Terminated, first.actionState);
		Assert.Equal(GameAction.ActionState.Terminated, accord.actionState);
	}
}
