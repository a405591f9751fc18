/*
 * Plays voice-over clips one at a time through AudioManager and tracks the current clip. Update
 * polls whether that clip has stopped, then clears it and raises OnVOEnded, and starts the next
 * queued clip when nothing is playing. Play picks a mode: ignorable requests are dropped while a
 * clip plays, queued ones wait their turn, and interrupts stop the current clip and play at once.
 */
using DRAVATRO;
using System.Collections.Generic;
using UnityEngine;

public class VOManager : Singleton<VOManager>
{
    #region Enums
    public enum PlayMode
    {
        Ignorable,
        Queued,
        Interrupt
    }
    #endregion


    #region Variables

    /// <summary>
    /// NONE means idle, and every play mode and the queue check test against it.
    /// </summary>
    RenneVan.AudioID_Global m_CurrentVO = RenneVan.AudioID_Global.NONE;
    public System.Action<RenneVan.AudioID_Global> OnVOEnded;
    bool m_VOEnabled = true;

    Queue<RenneVan.AudioID_Global> m_PlayingQueue = new Queue<RenneVan.AudioID_Global>();

    #endregion


    #region Unity

    void Start()
    {
        m_VOEnabled = true;
    }

    void Update()
    {
        if (m_CurrentVO != RenneVan.AudioID_Global.NONE)
        {
            if (!Singleton<DRAVATRO.Audio.AudioManager>.Instance.IsPlaying(m_CurrentVO))
            {
                RenneVan.AudioID_Global lastAudio = m_CurrentVO;

                // Cleared before OnVOEnded is raised, so a handler that calls Play sees the
                // manager idle.
                m_CurrentVO = RenneVan.AudioID_Global.NONE;

                if(OnVOEnded != null)
                {
                    OnVOEnded(lastAudio);
                }
            }
        }

        // Runs in the same frame as the end check, so a queued clip starts in the frame its
        // predecessor is detected as finished.
        if(m_VOEnabled && m_CurrentVO == RenneVan.AudioID_Global.NONE && m_PlayingQueue.Count > 0)
        {
            PlayNextInQueue();
        }
    }
    #endregion


    #region Public methods

    public void Play(RenneVan.AudioID_Global i_VOSound, PlayMode i_PlayMode = PlayMode.Interrupt)
    {
        if (m_VOEnabled)
        {
            if(i_PlayMode == PlayMode.Ignorable)
            {
                PlayIgnorable(i_VOSound);
            }
            if (i_PlayMode == PlayMode.Queued)
            {
                PlayQueued(i_VOSound);
            }
            if (i_PlayMode == PlayMode.Interrupt)
            {
                PlayInterrupt(i_VOSound);
            }
        }
    }

    public void Stop()
    {
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Stop(m_CurrentVO);
    }

    #endregion


    #region Private methods
    private void PlayVO(RenneVan.AudioID_Global i_VOSound)
    {
        m_CurrentVO = i_VOSound;
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(i_VOSound);
    }

    private void PlayIgnorable(RenneVan.AudioID_Global i_VOSound)
    {
        if(m_CurrentVO == RenneVan.AudioID_Global.NONE)
            PlayVO(i_VOSound);
    }

    private void PlayQueued(RenneVan.AudioID_Global i_VOSound)
    {
        m_PlayingQueue.Enqueue(i_VOSound);
        if (m_CurrentVO == RenneVan.AudioID_Global.NONE)
        {
            PlayNextInQueue();
        }
    }

    private void PlayInterrupt(RenneVan.AudioID_Global i_VOSound)
    {
        // m_CurrentVO is overwritten right after, so Update never raises OnVOEnded for the
        // interrupted clip. The queue is kept and resumes afterwards.
        Stop();
        PlayVO(i_VOSound);
    }

    private void PlayNextInQueue()
    {
        PlayVO(m_PlayingQueue.Dequeue());
    }

    #endregion
}
