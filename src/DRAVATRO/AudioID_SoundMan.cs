/*
 * Names sound events by id; NONE is fixed at 0, the default value.
 */
using UnityEngine;

namespace DRAVATRO
{
	namespace Audio
	{
		public enum AudioID_SoundMan
		{
			NONE = 0,
			SomeEvent,
			SomeOtherEvent
		}
	}
}
