/*
 * Queued item pairing an event kind with the LevelDisplay it concerns; deriving from
 * FastPriorityQueueNode lets it sit in a Priority_Queue FastPriorityQueue.
 */
using Priority_Queue;

public class LocationSelectorEvent : FastPriorityQueueNode
{
	public enum Type
	{
		Stamp,
		PinEvidences,
		UnlockLevel,
        SelbevelSnackBoxTutorial,
        CostumeTutorial,
        BonanzaTutorial
    }

    public Type m_Type;
    public LevelDisplay m_LevelDisplay;

    public LocationSelectorEvent(Type i_Type, LevelDisplay i_LevelDisplay)
    {
        m_Type = i_Type;
        m_LevelDisplay = i_LevelDisplay;
    }
}
