/*
 * Declares one contract: an implementer's LoadData returns a list of CutsceneData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using TMPro;

namespace CutsceneSystem
{
	public interface CutsceneDataReader
	{
		List<CutsceneData> LoadData();
	}
}
