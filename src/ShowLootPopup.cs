/*
 * Shows a loot popup with a title and an anchor for loot visuals. It hands the new instance to its
 * caller through a static one-shot callback: LoadPopup stores the callback and asks WindowManager
 * for the window, and Start invokes it once and clears it. Accept, or the back button, runs
 * callback_Accept and then removes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DRAVATRO;

public class ShowLootPopup : BaseWindow
{
    // Variables
    [SerializeField] Transform m_LootAnchor = null;

    [Header("Confirmation")]
    public TextMeshProUGUI m_TitleLabel = null;

	// Methods
	public ShowLootPopup.m_CallbackEnd callbackEnd, callback_Accept;
    public delegate void m_CallbackEnd();

    /// <summary>
    /// Static so it lasts until the new window's Start. While it is set, LoadPopup refuses further
    /// requests, so only one load can be pending at a time.
    /// </summary>
    private static  LoadedCallback m_LoadedCallback = null;
    public delegate void LoadedCallback(ShowLootPopup ao_Popup);


    public Transform LootAnchor
    {
        get
        {
            return m_LootAnchor;
        }
    }

	#region Private Methods
	// Use this for initialization
	void Start () 
	{
        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            m_LoadedCallback = null;
        }
	}
	
    public void OnClick_Accept()
    {
        if (callback_Accept != null)
        {
            callback_Accept();
        }

        Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.ShowLootPopup, false);
    }

    public override bool OnBackButton()
    {
        OnClick_Accept();
        return true;
    }

    public void SetInfoPopup(string _Title)
    {
        m_TitleLabel.text = _Title;
    }
    #endregion

    #region Public Methods
    public static bool LoadPopup(LoadedCallback ao_Callback)
    {
        // Also refuses when the window manager is already destroyed, returning false without
        // storing the callback.
        if (m_LoadedCallback == null && !WindowManager.IsDestroyed())
        {
            m_LoadedCallback = ao_Callback;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ShowLootPopup);
            return true;
        }
        return false;
    }
    #endregion

}
