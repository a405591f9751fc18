/*
 * Reader for a paged comic described by a data dictionary with "src" and "pages" entries. Setup
 * stores the data, and UpdatePage downloads the current page image in a coroutine, cancelling any
 * earlier load, then fits it to the view's height. Buttons and vertical swipes move one page at a
 * time, and a swipe counts only once per touch. The close button stays visible for 2 seconds after
 * each release.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class ComicBookReaderWindow : DRAVATRO.BaseWindow
{
    [SerializeField]
    private RawImage m_Comic;
    [SerializeField]
    private DRAVATRO.UI.EventButton m_PreviousButton;
    [SerializeField]
    private DRAVATRO.UI.EventButton m_NextButton;
    [SerializeField]
    private DRAVATRO.UI.EventButton m_CloseButton;
    [SerializeField]
    private TextMeshProUGUI m_PageCountLabel;
    [SerializeField]
    private FingerInput m_Input;

    private Dictionary<string, object> m_Data;
    private int m_CurrentPage;
    private bool m_HasSwiped;
    private Coroutine m_LoadPageRoutine;
    private float m_SecondsUntilCloseButtonFade = 2f;

    public string SourceURL
    {
        get
        {
            return m_Data["src"].ToString();
        }
    }
    public List<object> Pages
    {
        get
        {
            return m_Data["pages"] as List<object>;
        }
    }
    public string CurrentPageURL
    {
        get
        {
            return Pages[m_CurrentPage].ToString();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        m_Comic.gameObject.SetActive(false);

        m_Input.Swipe_Evt += OnPointer_Swipe;
        m_Input.Up_Evt += OnPointer_Release;
    }

    protected override void Update()
    {
        base.Update();
        m_SecondsUntilCloseButtonFade -= Time.deltaTime;
        m_CloseButton.gameObject.SetActive(m_SecondsUntilCloseButtonFade > 0f);
    }

    public void Setup(Dictionary<string, object> i_Data)
    {
        m_Data = i_Data;
        UpdatePage();
    }

    public override bool OnBackButton()
    {
        Close(false);

        return true;
    }

    //Coroutines
    private IEnumerator LoadPageContent()
    {
        // The URL is the prefix, the "src" value and the page entry joined with no separator, so
        // any slashes must already be in the data.
        WWW www = new WWW(NewMediaExplorer.m_SelbevelURLPrefix + SourceURL + CurrentPageURL);
        yield return www;
        // If the download gives no texture, the previous page and label stay on screen.
        if (www.texture != null)
        {
            float ratio = (float)www.texture.width / (float)www.texture.height;
            m_Comic.texture = www.texture;
            //Resize
            m_Comic.rectTransform.sizeDelta = new Vector2(m_Comic.rectTransform.sizeDelta.y * ratio, m_Comic.rectTransform.sizeDelta.y);
            m_Comic.rectTransform.anchoredPosition = new Vector2(0, m_Comic.rectTransform.anchoredPosition.y);
            m_Comic.gameObject.SetActive(true);
            m_PageCountLabel.text = (m_CurrentPage + 1) + "/" + Pages.Count;
        }
    }

    //Methods
    private void UpdatePage()
    {
        // Out-of-range indices are ignored. With an empty page list nothing loads and the buttons
        // keep their state.
        if (m_CurrentPage >= 0 && m_CurrentPage < Pages.Count)
        {
            // Stopping the old load keeps a slower earlier page from overwriting the newer one
            // when it finishes.
            if (m_LoadPageRoutine != null)
            {
                StopCoroutine(m_LoadPageRoutine);
            }
            m_LoadPageRoutine = StartCoroutine(LoadPageContent());
            m_PreviousButton.disabled = m_CurrentPage == 0;
            m_NextButton.disabled = m_CurrentPage == (Pages.Count - 1);
        }
    }

    //Callbacks
    private void OnPointer_Swipe(PointerEventData i_Data, FingerInput.SwipeType i_Direction)
    {
        if (!m_HasSwiped)
        {
            // A down swipe goes forward and an up swipe goes back. m_HasSwiped blocks further
            // swipes until OnPointer_Release clears it.
            if (i_Direction == FingerInput.SwipeType.Down)
            {
                OnClick_Next();
                m_HasSwiped = true;
            }
            else if (i_Direction == FingerInput.SwipeType.Up)
            {
                OnClick_Previous();
                m_HasSwiped = true;
            }
        }
    }

    private void OnPointer_Release(PointerEventData i_Data)
    {
        // Each release shows the close button again for 2 seconds, and Update hides it once the
        // countdown passes zero.
        m_SecondsUntilCloseButtonFade = 2f;
        m_HasSwiped = false;
    }

    public void OnClick_Previous()
    {
        if (m_CurrentPage - 1 >= 0)
        {
            --m_CurrentPage;
            UpdatePage();
        }
    }
    public void OnClick_Next()
    {
        if (m_CurrentPage + 1 < Pages.Count)
        {
            ++m_CurrentPage;
            UpdatePage();
        }
    }
    public void OnClick_Close()
    {
        Close(false);
    }
}
