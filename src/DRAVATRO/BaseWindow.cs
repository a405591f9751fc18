/*
 * A Unity UI window component that runs its lifecycle through a state machine with Intro, Idle,
 * Outro and None states. Awake reads the CanvasGroup and Animator, builds the machine and starts
 * it in Intro. Intro either fires the intro trigger and waits for the animator to call
 * OnFadeInComplete, or, with no animation, moves straight to Idle. Close forces Outro, which
 * likewise waits for OnFadeOutComplete or goes straight to None. Leaving Outro tells the window
 * manager and destroys the GameObject, while subclasses hook in through WindowOpened, WindowIdle
 * and WindowClosed.
 */
using System ;
using UnityEngine ;
using UnityEngine.UI ;

using RenneVan ;
using DRAVATRO.Audio ;
using DRAVATRO.Window ;
using DRAVATRO.Attribute ;

namespace DRAVATRO
{
  public class BaseWindow : MonoBehaviour
  {
    public enum WindowState
    {
      None = 0,
      Intro,
      Idle,
      Outro,
    }

    public event Action OnIntroEnter ;
    public event Action OnOutroEnter ;

    [ SerializeField, Header( "Window" ) ] public Layer m_Layer ;

    public UI.EventButton [ ] m_ButtonsToDisable ;

    [ AnimatorParameter ] public string m_AnimIn ;
    [ AnimatorParameter ] public string m_AnimOut ;

    protected StateMachine       m_WindowSM ;
    protected CanvasGroup        m_CanvasGroup ;
    
    private Animator m_Animator ;

    private bool m_Disabled ;
   
    public Action OnIdle ;

    protected virtual void Awake()
    {
      // A parameter set to "None" is turned into an empty string, so the intro and outro code
      // treats it as having no animation and skips the animator path.
      if( m_AnimIn == "None" ) { m_AnimIn = string.Empty ; }
      if( m_AnimOut == "None" ) { m_AnimOut = string.Empty ; }

      m_CanvasGroup = GetComponent< CanvasGroup >() ;
      m_Animator    = GetComponent< Animator    >() ;

      InitStateMachine() ;
    }

    protected virtual void InitStateMachine()
    {
      m_WindowSM = new StateMachine() ;

      // None state.
      m_WindowSM.AddState        ( (int)WindowState.None ) ;

      // Intro state.
      m_WindowSM.AddState        ( (int)WindowState.Intro ) ;
      // Leaving Intro re-enables the buttons and calls WindowOpened, so the open completes whether
      // the fade finished or was skipped.
      m_WindowSM.AddCallback     ( (int)WindowState.Intro , StateMachine.CallbackType.LOAD   , StateIntro_Enter ) ;
      m_WindowSM.AddCallback     ( (int)WindowState.Intro , StateMachine.CallbackType.UNLOAD , StateIntro_Exit  ) ;

      // Idle state.
      m_WindowSM.AddState        ( (int)WindowState.Idle ) ;
      m_WindowSM.AddCallback     ( (int)WindowState.Idle , StateMachine.CallbackType.LOAD   , StateIdle_Enter  ) ;
      m_WindowSM.AddCallback     ( (int)WindowState.Idle , StateMachine.CallbackType.UPDATE , StateIdle_Update ) ;
      
      // Outro state.
      m_WindowSM.AddState        ( (int)WindowState.Outro ) ;
      m_WindowSM.AddCallback     ( (int)WindowState.Outro , StateMachine.CallbackType.LOAD   , StateOutro_Enter ) ;
      m_WindowSM.AddCallback     ( (int)WindowState.Outro , StateMachine.CallbackType.UNLOAD , StateOutro_Exit  ) ;

      // Set initial state.
      m_WindowSM.SetState        ( (int)WindowState.Intro ) ;
    }

    protected virtual void Update()
    { 
      // The state machine is only stepped here, so Idle's UPDATE callback, and with it WindowIdle,
      // runs once per frame from this Update; an override should call the base.
      m_WindowSM.OnUpdate() ;    

    }


    public void EnableButtons( bool i_Enable )
    {
      for( int i = 0 ; i < m_ButtonsToDisable.Length ; i ++ )
      {
        // The disabled flag is the inverse of i_Enable, so EnableButtons(false) marks every listed
        // button disabled.
        m_ButtonsToDisable[i].disabled = ! i_Enable ;
      }
    }

    public void OnEnable()
    {
      // Gambiarra :/
      if( m_Animator != null && m_Disabled )
      {
        // Once OnDisable has set the flag, the next enable sends the animator to its Idle trigger
        // and clears the flag, so later enables don't repeat it.
        m_Animator.SetTrigger( "Idle" ) ;
        m_Disabled = false ;
      }
   
    }

    public virtual void OnDisable()
    {
      StopAllCoroutines() ;
      m_Disabled = true ;      
    }

    public virtual bool OnBackButton()
    {
      // Only popup-group windows close on back and return true. Every other window returns false
      // and leaves the back press unhandled.
      if( m_Layer.m_Group == Layer.Group.Popup )
      {
        Close( false ) ;
        return true ;
      }
      return false ;
    }

    private void StateIntro_Enter()
    {
      OnIntroEnter?.Invoke() ;

      // The window is not interactable during the intro. StateIdle_Enter turns interaction back
      // on.
      EnabledCanvasGroup( false ) ;

      if( m_Animator != null && ! string.IsNullOrEmpty( m_AnimIn ) )
      {
        m_Animator.SetTrigger( m_AnimIn ) ;
        if( m_Layer.m_Group == Layer.Group.Popup )
        {
          Singleton< AudioManager >.Instance.Play( AudioID_Global.ui_popup_in, null ) ;
        }
      }
      else
      {
        if( m_Animator != null )
        {
          m_Animator.SetTrigger( "Idle" ) ;
        }
        // With no fade-in to wait for, the window switches to Idle here instead of through
        // OnFadeInComplete, so OnIdle is not invoked on this path.
        m_WindowSM.SetState( (int)WindowState.Idle ) ;
        EnableButtons( false ) ;
      }
    }

    private void StateIntro_Exit()
    {
      EnableButtons( true ) ;
      WindowOpened() ;
    }

    private void StateIdle_Enter()
    {
      EnabledCanvasGroup( true );
    }

    private void StateIdle_Update()
    {
      WindowIdle() ;
    }

    private void StateOutro_Enter()
    {
      OnOutroEnter?.Invoke() ;
      
      if( m_Animator != null && ! string.IsNullOrEmpty( m_AnimOut ) )
      {
        m_Animator.SetTrigger( m_AnimOut ) ;
        if( m_Layer.m_Group == Layer.Group.Popup )
        {
          Singleton< AudioManager >.Instance.Play( AudioID_Global.ui_popup_out, null ) ;
        }
      }
      else
      {
        // With no fade-out, the window moves on to None at once instead of waiting for
        // OnFadeOutComplete.
        m_WindowSM.SetState( (int)WindowState.None ) ;
      }
    }

    private void StateOutro_Exit()
    {
      StopAllCoroutines() ;
      WindowClosed() ;
      // The manager is told first; Unity's Destroy then removes the GameObject at the end of the
      // frame.
      Singleton< WindowManager >.Instance.FinalizeRemoveWindow( this ) ;
      Destroy( gameObject ) ;
    }


    public int GetLayer()
    {
      return m_Layer.Value ;
    }

    public void Close( bool i_Instant = false)
    {
      if( i_Instant )
      {
        // Clearing the animator sends StateOutro_Enter down its no-animation branch, so the window
        // goes straight to None. The reference stays null afterwards.
        m_Animator = null ;
      }

      // Buttons and canvas input are cut before entering Outro, so nothing can be clicked during
      // the fade-out.
      EnableButtons( false ) ;
      EnabledCanvasGroup( false ) ;
      m_WindowSM.ForceSetState( (int)WindowState.Outro ) ;
    }

    public WindowState CurrentState
    {
      get { return (WindowState) m_WindowSM.CurrentState ; }
    }

    protected void EnabledCanvasGroup( bool i_Enable )
    {
      if( m_CanvasGroup != null )
      {
        m_CanvasGroup.interactable = i_Enable ;
      }
    }

    protected virtual void WindowOpened() { }
    protected virtual void WindowIdle() { }
    protected virtual void WindowClosed() { }

    // Called from animator when the fadeIn is completed.
    public virtual void OnFadeInComplete()
    {
      // The state check makes an animator event that arrives outside Intro do nothing.
      if( m_WindowSM.CurrentState == (int)WindowState.Intro )
      {
        m_WindowSM.SetState( (int)WindowState.Idle ) ;
        OnIdle?.Invoke() ;
      }
    }

    // Called from animator when the fadeOut is completed.
    public virtual void OnFadeOutComplete()
    {
      // An animator event that arrives outside Outro does nothing.
      if( m_WindowSM.CurrentState == (int)WindowState.Outro )
      {
        m_WindowSM.SetState( (int)WindowState.None ) ;
      }
    }
  }
}
