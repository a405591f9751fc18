/*
 * Shows a three-second countdown on a label, then hides the label and starts the cutscene named in
 * m_CutsceneName, subscribing Stop to its completion.
 */
using UnityEngine;
using TMPro;
using DRAVATRO;

namespace CutsceneSystem
{
	public class CutsceneTester : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI m_Text;
		private float m_Timer = 0;
		private bool m_Started = false;
		public string m_CutsceneName = string.Empty;

		void Update()
        {
            m_Timer += Time.deltaTime;

            if (m_Timer < 3f)
            {
                // Example: at 0.2 s, (int)2.8 + 1 shows 3; at 2.9 s, (int)0.1 + 1 shows 1.
                m_Text.text = ((int)(3f - m_Timer) + 1).ToString();
                return;
            }
            else if (!m_Started)
            {
                m_Text.gameObject.SetActive(false);
                StartCutscene();
                // The flag keeps StartCutscene to a single call after the countdown.
                m_Started = true;
            }
		}

		private void StartCutscene()
		{
			Singleton<CutsceneManager>.Instance.StartCutsceneByName(m_CutsceneName, false);
            Singleton<CutsceneManager>.Instance.OnCutsceneComplete += Stop;
		}

		private void Stop()
		{
		}
	}
}
