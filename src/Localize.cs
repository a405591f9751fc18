/*
 * Sets a label on the same object from LocalizationManager using the id string m_ID, once at Start
 * and again whenever Relocalize is called.
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;
using TMPro;

public class Localize : MonoBehaviour
{	
	[EnumGroup(typeof(LocID))]
    public string m_ID;

    private void Start () 
	{
        Relocalize();
    }
	
	public void Relocalize()
	{
        try
        {
            // TextMeshProUGUI wins over a legacy Text when both exist; with neither, nothing
            // changes.
            var tmpLabel = GetComponent<TextMeshProUGUI>();
            if (tmpLabel != null)
            {
                LocalizeWithTextMeshProUGUI(tmpLabel);
            }
            else
            {
                var baseLabel = GetComponent<Text>();
                if (baseLabel != null)
                {
                    LocalizeWithBaseText(baseLabel);
                }
            }
        }
        catch
        {
        }
    }

    private void LocalizeWithTextMeshProUGUI(TextMeshProUGUI label)
    {
        label.text = LocalizationManager.Instance.GetString(m_ID);
    }

    private void LocalizeWithBaseText(Text label)
    {
        label.text = LocalizationManager.Instance.GetString(m_ID);
    }
}
