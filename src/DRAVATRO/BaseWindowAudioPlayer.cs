/*
 * Plays one global audio clip when the window on the same object enters its intro, and another
 * when it enters its outro.
 */
using UnityEngine;
using DRAVATRO.Attribute;
using DRAVATRO.Audio;

namespace DRAVATRO
{
  [AddComponentMenu("BaseWindow/AudioPlayer")]
  [RequireComponent(typeof(BaseWindow))]
  public sealed class BaseWindowAudioPlayer : MonoBehaviour
  {
    [SortedEnum(true)]
    public RenneVan.AudioID_Global m_AudioIn;
    [SortedEnum(true)]
    public RenneVan.AudioID_Global m_AudioOut;

    private void Awake()
    {
      BaseWindow baseWindow = this.GetComponent<BaseWindow>();

      // A field left at NULL is never subscribed, so its handler never runs.
      if (m_AudioIn != RenneVan.AudioID_Global.NULL)
        baseWindow.OnIntroEnter += OnIntroEnter;

      if (m_AudioOut != RenneVan.AudioID_Global.NULL)
        baseWindow.OnOutroEnter += OnOutroEnter;
    }

    private void OnIntroEnter()
    {
      AudioManager.Instance.Play(m_AudioIn);
    }

    private void OnOutroEnter()
    {
      AudioManager.Instance.Play(m_AudioOut);
    }
  }
}
