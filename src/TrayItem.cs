/*
 * On Init, shows the given sprite in the first child Image with its aspect kept, and fills any
 * TextMeshPro label with the localized string for "id_" plus the lower-cased name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Object inserted in the tray.
/// </summary>
public class TrayItem : MonoBehaviour {

	private Image m_Sprite;

	public virtual void Init(string i_Name, Sprite i_Sprite) {
		m_Sprite = GetComponentInChildren<Image>();
		m_Sprite.sprite = i_Sprite;
		m_Sprite.preserveAspect = true;

		var text = GetComponentInChildren<TextMeshProUGUI>();
		if(text != null) {
			text.text = DRAVATRO.Singleton<DRAVATRO.LocalizationManager>.Instance.GetString("id_"+i_Name.ToLower());
		}
	}

	public virtual void OnRemoveFromContainer() { }
}
