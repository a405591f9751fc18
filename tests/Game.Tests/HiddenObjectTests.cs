using UnityEngine;
using Xunit;
using Op = Evaluable<string>.OperationType;

// Issue 07: a Hidden Object level of the shipped mystery, played from the hub; then the star rules.
public class HiddenObjectTests : GameTest
{
	#region Rules

	static T Star<T>(Op i_Operation, string i_Argument) where T : StarObjective
	{
		T _star = new GameObject(typeof(T).Name).AddComponent<T>();
		_star.m_Operation = i_Operation;
		_star.Init(0, i_Argument);
		return _star;
	}

	[Fact]
	public void TheTimeStarIsWonWithinItsSecondsAndLostPastThemOrWhenTheTimerEnds()
	{
		TimeLimitStar _late = Star<TimeLimitStar>(Op.LessOrEqual, "60");
		_late.TryComplete("61.5");
		Assert.False(_late.Completed);
		_late.TryComplete("59.5");
		Assert.True(_late.Completed);

		// Disabling takes the inverse comparison: more than the limit loses the star, for good.
		TimeLimitStar _lost = Star<TimeLimitStar>(Op.LessOrEqual, "60");
		_lost.TryDisable("30");
		Assert.False(_lost.Disabled);
		_lost.TryDisable("75");
		_lost.TryComplete("10");
		Assert.True(_lost.Disabled);
		Assert.False(_lost.Completed);

		// The timer's end reports no value: the star is lost whatever its limit.
		TimeLimitStar _ended = Star<TimeLimitStar>(Op.LessOrEqual, "60");
		_ended.TryDisable(string.Empty);
		Assert.True(_ended.Disabled);
	}

	[Fact]
	public void DifficultyAndCostumeStarsMatchTheirArgument()
	{
		CompleteDifficultyStar _hard = Star<CompleteDifficultyStar>(Op.Equal, "HARD");
		_hard.TryComplete("hard");
		_hard.TryComplete("EASY");
		Assert.False(_hard.Completed);
		_hard.TryComplete("HARD");
		Assert.True(_hard.Completed);

		// A costume star matches a part of the costume's name.
		CompleteCostumeStar _hat = Star<CompleteCostumeStar>(Op.Equal, "Hat");
		_hat.TryComplete("Boots");
		Assert.False(_hat.Completed);
		_hat.TryComplete("WizardHat");
		Assert.True(_hat.Completed);
	}

	[Fact]
	public void StarsWithoutArgumentCompleteOnAnyReportAndReportOnce()
	{
		int _completed = 0, _disabled = 0;
		StarObjective _level = Star<StarObjective>(Op.Equal, string.Empty);
		_level.OnCompleted += s => _completed++;
		_level.TryComplete("anything");
		_level.TryComplete(string.Empty);
		Assert.True(_level.Completed);
		Assert.Equal(1, _completed);

		// No hints: a hint used disables it, and a later win leaves it lost.
		StarObjective _noHints = Star<StarObjective>(Op.Equal, string.Empty);
		_noHints.OnDisabled += s => _disabled++;
		_noHints.TryDisable(string.Empty);
		_noHints.TryDisable(string.Empty);
		_noHints.TryComplete(string.Empty);
		Assert.Equal(1, _disabled);
		Assert.False(_noHints.Completed);
	}

	[Fact]
	public void EachComparisonInvertsToItsOppositeAndAnUnknownOneFails()
	{
		StarObjective _star = Star<StarObjective>(Op.Equal, "1");
		Assert.Equal(Op.NotEqual, _star.GetInvertOperation(Op.Equal));
		Assert.Equal(Op.Less, _star.GetInvertOperation(Op.MoreOrEqual));
		Assert.Equal(Op.LessOrEqual, _star.GetInvertOperation(Op.More));
		Assert.Equal(Op.More, _star.GetInvertOperation(Op.LessOrEqual));
		// A kind without its own comparisons passes every defined one.
		foreach (Op _op in System.Enum.GetValues(typeof(Op)))
			Assert.True(_star.Evaluate(_op, "1", "2"));
		Assert.False(_star.Evaluate((Op)0, "1", "1"));

		TimeLimitStar _time = Star<TimeLimitStar>(Op.LessOrEqual, "10");
		Assert.True(_time.Evaluate(Op.LessOrEqual, "10", "10"));
		Assert.False(_time.Evaluate(Op.More, "10", "10"));
		Assert.True(_time.Evaluate(Op.More, "10.5", "10"));
	}

	#endregion
}
