/*
 * A star whose comparisons parse both strings as doubles, so a value such as "42.5" is compared
 * with the argument as a number under the current culture.
 */
using TutorialSystem;
using UnityEngine;
using UnityEngine.Events;

public class TimeLimitStar : StarObjective {

	protected override bool LessOrEqual(string i_Value1, string i_Value2) {
		double time1 = System.Convert.ToDouble(i_Value1);
		double time2 = System.Convert.ToDouble(i_Value2);
		return time1 <= time2;
	}

	protected override bool More(string i_Value1, string i_Value2) {
		double time1 = System.Convert.ToDouble(i_Value1);
		double time2 = System.Convert.ToDouble(i_Value2);
		return time1 > time2;
	}
}
