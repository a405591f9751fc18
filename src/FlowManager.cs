/*
 * Keeps global play and game state as a singleton. Pause and Resume flip between Playing and
 * Paused, fire their events and set FlowTime to 0 or 1, a multiplier that other code applies to
 * elapsed time. ChangeGameState records one previous state so that ReturnToPreviousGameState can
 * step back. CalculateLoadTime starts a stopwatch that Update advances, and the stopwatch stops
 * the first time LoadTime is read.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class FlowManager : DRAVATRO.Singleton<FlowManager>
{
    public enum PlayState
    {
        Playing,
        Paused,
    }
    public enum GameState
    {
        None,
        Menu,
        Cutscene,
        HiddenObject,
        FlashlightSearch,
        SnackTime,
        CupsShuffle,
        SandwichTower,
    }

    private float m_FlowTime = 1.0f;
    private float m_LoadTime;
    private bool m_CalculatingLoadTime;
    private GameState m_GameState = GameState.Menu;
    /// <summary>
    /// Defaults to Playing, the first enum member.
    /// </summary>
    private FlowManager.PlayState m_PlayState;
    /// <summary>
    /// Defaults to None until the first state change, so returning before any change goes to None.
    /// </summary>
    private FlowManager.GameState m_PreviousGameState;
    public System.Action OnResume;
    public System.Action OnPause;
    public System.Action OnGameStateChanged;

    public float FlowTime
    {
        get { return m_FlowTime; }
    }

    public float LoadTime
    {
        get
        {
            // Reading the value stops the count, and later reads return the same frozen total.
            m_CalculatingLoadTime = false;
            return m_LoadTime;
        }
    }

    public FlowManager.PlayState CurrentPlayState
    {
        get { return this.m_PlayState; }
    }

    public FlowManager.GameState CurrentGameState
    {
        get { return this.m_GameState; }
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (m_CalculatingLoadTime)
            this.m_LoadTime += Time.deltaTime;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void Resume()
    {
        if (FlowManager.PlayState.Paused == this.CurrentPlayState)
        {
            this.m_PlayState = FlowManager.PlayState.Playing;
            // OnResume runs before FlowTime becomes 1, so its handlers still read 0. Pause
            // likewise fires OnPause while FlowTime is still 1.
            if (this.OnResume != null)
                this.OnResume();
            m_FlowTime = 1.0f;
        }
    }
    public void Pause()
    {
        if (FlowManager.PlayState.Playing == this.CurrentPlayState)
        {
            this.m_PlayState = FlowManager.PlayState.Paused;
            if (this.OnPause != null)
                this.OnPause();
            m_FlowTime = 0.0f;
        }
    }
    public void ChangeGameState(FlowManager.GameState i_GameState)
    {
        // Setting the current state again changes nothing and fires no event.
        if (i_GameState != this.CurrentGameState)
        {
            this.m_PreviousGameState = this.m_GameState;
            this.m_GameState = i_GameState;
            if (this.OnGameStateChanged != null)
                this.OnGameStateChanged();
        }
    }
    public void ReturnToPreviousGameState()
    {
        // Only one level is stored. After Menu changes to HiddenObject, returning gives Menu and
        // makes HiddenObject the previous state, so a second call toggles back.
        this.ChangeGameState(this.m_PreviousGameState);
    }

    public void CalculateLoadTime()
    {
        m_LoadTime = 0.0f;
        m_CalculatingLoadTime = true;
    }
}
