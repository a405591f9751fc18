/*
 * Two checks of the framework: the state machine's order of load, unload and update callbacks, and
 * an event button whose disabled flag keeps a tap from opening the loading window, tried on the
 * hub's play button.
 */
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.UI;
using Xunit;

public class FrameworkTests : GameTest
{
	[Fact]
	public void StateMachineRunsUnloadThenLoadOnTheNextUpdateAndForceSetStateAtOnce()
	{
		List<string> _calls = new List<string>();
		StateMachine _sm = new StateMachine();
		for (int i = 0; i < 2; ++i)
		{
			// Each lambda needs its own copy, since all of them would otherwise share i, which is
			// 2 once the loop ends.
			int _s = i;
			_sm.AddState(_s);
			_sm.AddCallback(_s, StateMachine.CallbackType.LOAD, () => _calls.Add("load" + _s));
			_sm.AddCallback(_s, StateMachine.CallbackType.UNLOAD, () => _calls.Add("unload" + _s));
			_sm.AddCallback(_s, StateMachine.CallbackType.UPDATE, () => _calls.Add("update" + _s));
		}
		_sm.SetState(0);
		_sm.OnUpdate();
		_sm.SetState(1);
		_sm.OnUpdate();
		// Setting the state already current is no change: the next update only runs update1.
		_sm.SetState(1);
		_sm.OnUpdate();
		Assert.Equal(new[] { "load0", "update0", "unload0", "load1", "update1", "update1" }, _calls);
		_calls.Clear();
		// Unlike SetState, this reloads the current state at once, with no OnUpdate needed.
		_sm.ForceSetState(1);
		Assert.Equal(new[] { "unload1", "load1" }, _calls);
		Assert.Equal(1, _sm.CurrentState);
	}

	[Fact]
	public void AnEventButtonTapReachesItsHandlerUnlessDisabled()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		EventButton _play = Launcher.Find("MysteryVanWindow/PlayButton").GetComponent<EventButton>();
		_play.disabled = true;
		Tap("MysteryVanWindow/PlayButton");
		Assert.Null(WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow));
		_play.disabled = false;
		Tap("MysteryVanWindow/PlayButton");
		Assert.NotNull(WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow));
	}
}
