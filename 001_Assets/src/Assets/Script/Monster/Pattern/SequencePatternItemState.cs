using System.Collections.Generic;

// What a SequencePatternBehaviour keeps per pattern item: uses left (negative: no limit), its cool-down
// (when the item has one) and the balloon and warning actions it plays with the item's actions.
public class SequencePatternItemState
{
	public int Counts = -1;
	public ActiveTimer CoolDownTimer;
	public readonly List<MonsterActionBehaviour> SubActions = new List<MonsterActionBehaviour>();
}
