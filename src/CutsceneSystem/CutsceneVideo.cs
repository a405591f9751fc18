/*
 * Plays a cutscene video through one VideoPlayer, either on a local renderer from a URL supplied
 * by VideoManager, or on a remote renderer loaded through the YoutubePlayer component. SetupVideo
 * hides the overlay, subscribes the matching prepare-completed handler and starts setup. That
 * handler removes itself, activates its renderer and starts video and audio, and Update then keeps
 * both running while m_Playing is set. The end of the clip, Stop and a playback error all go
 * through OnVideoEnded, which clears m_Playing and raises OnVideoEnd. Show and Hide set the
 * animator's IN and OUT triggers.
 */
using DRAVATRO;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace CutsceneSystem
{
    public class CutsceneVideo : MonoBehaviour
    {
        [SerializeField] private Image    m_Background;
        [SerializeField] private Animator m_Animator;

        [SerializeField] private VideoPlayer m_VideoPlayer;
        [SerializeField] private MeshRenderer m_LocalVideoRenderer;
        [SerializeField] private MeshRenderer m_RemoteVideoRenderer;
        [SerializeField] private AudioSource m_AudioSource;

        [SerializeField] private YoutubePlayer m_YoutubePlayback;

        private bool m_Playing;

        public bool Shown
        {
            // True while either renderer's object is active, whatever the background's state.
            get { return m_LocalVideoRenderer.gameObject.activeSelf || m_RemoteVideoRenderer.gameObject.activeSelf; }
        }

        public Action OnVideoShown;
        public Action OnVideoHidden;
        public Action OnVideoEnd;

        private void Awake()
        {
            // Everything starts hidden; only the prepare-completed handlers turn a renderer on.
            m_Background.gameObject.SetActive(false);
            m_LocalVideoRenderer.gameObject.SetActive(false);
            m_RemoteVideoRenderer.gameObject.SetActive(false);

            m_VideoPlayer.loopPointReached += OnVideoEnded;
            m_VideoPlayer.errorReceived += OnVideo_Error;
        }

        private void Update()
        {
            // While m_Playing is set, a stopped player or audio source is restarted on the next
            // Update, so only OnVideoEnded, which clears the flag, lets playback stay stopped.
            if (m_Playing)
            {
                if (!m_VideoPlayer.isPlaying)
                    m_VideoPlayer.Play();

                if (!m_AudioSource.isPlaying)
                    m_AudioSource.Play();
            }
        }

        public void Show()
        {
            m_Background.gameObject.SetActive(true);
            m_Animator.SetTrigger("IN");
        }

        public void Hide()
        {
            // OUT is set only when the background is active, so Hide before any Show does nothing.
            if (m_Background.gameObject.activeSelf)
                m_Animator.SetTrigger("OUT");
        }

        public void OnVideo_Shown()
        {
            if (OnVideoShown != null)
                OnVideoShown();
        }

        public void OnVideo_Hidden()
        {
            // Both renderers are also turned off here, so Shown becomes false.
            m_Background.gameObject.SetActive(false);
            m_LocalVideoRenderer.gameObject.SetActive(false);
            m_RemoteVideoRenderer.gameObject.SetActive(false);

            if (OnVideoHidden != null)
                OnVideoHidden();
        }


        public void SetupVideo(string i_Name, bool i_IsRemote)
        {
            Hide();

            if (i_IsRemote)
            {
                // The handler is subscribed before setup so the ready callback cannot be missed,
                // and each handler removes itself, so one SetupVideo leads to one start.
                m_VideoPlayer.prepareCompleted += OnRemoteVideoReady;
                SetupRemoteVideo(i_Name);
            }
            else
            {
                m_VideoPlayer.prepareCompleted += OnLocalVideoReady;
                SetupLocalVideo(i_Name);
            }
        }

        private void SetupLocalVideo(string i_Name)
        {
            m_VideoPlayer.source = VideoSource.Url;
            m_VideoPlayer.targetMaterialRenderer = m_LocalVideoRenderer;

            m_VideoPlayer.url = VideoManager.Instance.GetVideoUrl(i_Name);

            // With music off, a local video's audio is not routed to m_AudioSource, while the
            // remote path always routes it.
            if (OptionsManager.Instance.MusicActive)
                SetupAudio();

            // Preparation runs asynchronously, and playback starts in OnLocalVideoReady.
            m_VideoPlayer.Prepare();
        }

        private void SetupRemoteVideo(string i_Name)
        {
            m_VideoPlayer.source = VideoSource.Url;
            m_VideoPlayer.targetMaterialRenderer = m_RemoteVideoRenderer;

            ResizeVideoRenderer();

            // No Prepare call is made on this path, so OnRemoteVideoReady relies on the player
            // being prepared after LoadYoutubeVideo.
            m_YoutubePlayback.LoadYoutubeVideo(i_Name);

            SetupAudio();
        }

        private void SetupAudio()
        {
            m_VideoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            m_VideoPlayer.controlledAudioTrackCount = 1;
            m_VideoPlayer.EnableAudioTrack(0, true);
            m_VideoPlayer.SetTargetAudioSource(0, m_AudioSource);
        }

        public void Stop()
        {
            m_VideoPlayer.Pause();
            // Passes null because OnVideoEnded ignores its argument, so Stop reports an end just
            // like a finished clip.
            OnVideoEnded(null);
        }

        private void ResizeVideoRenderer()
        {
            // 1920×1080 gives 1.78, above 1.6, so the scale is 1366×768; 1024×768 gives 1.33 and
            // gets 1024×576. Both sizes are 16:9.
            float screen_aspect = (float)Screen.width / (float)Screen.height;

            if (screen_aspect > 1.6f)
                m_RemoteVideoRenderer.transform.localScale = new Vector3(1366f, 768f, 1f);
            else
                m_RemoteVideoRenderer.transform.localScale = new Vector3(1024f, 576f, 1f);
        }

        private void OnLocalVideoReady(VideoPlayer source)
        {
            m_VideoPlayer.prepareCompleted -= OnLocalVideoReady;
            m_LocalVideoRenderer.gameObject.SetActive(true);

            // Only the local path calls Show; the remote path turns its renderer on without the IN
            // trigger.
            Show();

            m_VideoPlayer.Play();
            m_AudioSource.Play();
            m_Playing = true;
        }

        private void OnRemoteVideoReady(VideoPlayer source)
        {
            m_VideoPlayer.prepareCompleted -= OnRemoteVideoReady;
            m_RemoteVideoRenderer.gameObject.SetActive(true);

            m_VideoPlayer.Play();
            m_AudioSource.Play();
            m_Playing = true;
        }

        private void OnVideoEnded(VideoPlayer source)
        {
            m_Playing = false;
            if (OnVideoEnd != null)
                OnVideoEnd();
        }

        private void OnApplicationFocus(bool i_HasFocus)
        {
            // Regaining focus resumes only a playing video; losing focus, or focus with nothing
            // playing, pauses the player.
            if (i_HasFocus && m_Playing) {
                m_VideoPlayer.Play();
            } else {
                m_VideoPlayer.Pause();
            }
        }

        private void OnVideo_Error(VideoPlayer i_Source, string i_Message)
        {
            // Both ready handlers are removed because the failed setup could be of either kind,
            // and removing one that was never added has no effect.
            m_VideoPlayer.prepareCompleted -= OnLocalVideoReady;
            m_VideoPlayer.prepareCompleted -= OnRemoteVideoReady;
            // Reports the end first, then hides the background and renderers and raises
            // OnVideoHidden directly, without the OUT animation.
            OnVideoEnded(null);
            OnVideo_Hidden();
        }

        #region UI Actions

        private void OnPlayError()
        {
            // Closes the cutscene window and shows a popup with the localized download-error title
            // and no-internet message.
            WindowManager.Instance.RemoveWindow(WindowID.ID.CutsceneWindow, false);
            WindowManager.Instance.AddWindow(WindowID.ID.MessagePopup);

            MessagePopup messagePopup = (MessagePopup)WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup);
            messagePopup.SetInfoPopup(LocalizationManager.Instance.GetString(LocID.id_DownloadError_Title),
                                      LocalizationManager.Instance.GetString(LocID.id_NoInternet_NotClosed));
        }
        #endregion
    }
}
