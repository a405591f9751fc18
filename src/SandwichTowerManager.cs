/*
 * Runs the sandwich tower minigame, where ingredients drop onto a draggable platform and the
 * player stacks them before the timer ends. Start saves the base camera and enters the load state,
 * which calls Init and moves through the SandwichTowerState chain; FixedUpdate drives the current
 * state, and the play state calls PlayUpdate to spawn ingredients on a timer. Ingredients report
 * landings through SnapIngredient, and collisions or fast drags remove or break off parts of
 * m_StackedIngredients, which holds the platform's base ingredient plus everything resting on the
 * tower. Each change to the stack recomputes a camera goal that LateUpdate eases toward. When the
 * timer ends, OnWin scores the stack, plays the eating animation, waits for it in Update, then
 * runs the end cutscene and shows the result or snack box.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CutsceneSystem;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using TutorialSystem;
using UnityEngine;

public class SandwichTowerManager : Minigame, ITutoriable
{
    /// <summary>
    /// Height of one stacked ingredient in world units, used both for camera framing and for
    /// placing objective lines.
    /// </summary>
    public const float INGREDIENT_THICKNESS = 0.45f;

    [SerializeField]
    private List<SandwichTowerObjective> m_Objectives = new List<SandwichTowerObjective>();

    [SerializeField]
    private float m_ObstacleTutorialTime = 3f;

    [SerializeField]
    private SandwichTowerLoader m_Loader;

    [SerializeField]
    private SandwichPlatform m_Platform;

    [Header("FX")]
    [SerializeField]
    private ResourcesAsset m_StackFX;

    [SerializeField]
    private ResourcesAsset m_DisappearFX;

    /// <summary>
    /// Starts as the no-op start state so the first ChangeState can call OnExit without a null
    /// check.
    /// </summary>
    private SandwichTowerState m_CurrentState = new SandwichTowerStartState();
    private SandwichTowerHUDWindow m_HUDWindow;
    private Ingredient m_CurrentTopIngredient;
    /// <summary>
    /// The most recently spawned ingredient until it snaps onto the top or hits this object's
    /// collider.
    /// </summary>
    private Ingredient m_FallingIngredient;
    /// <summary>
    /// Element 0 is the base ingredient under the platform; every spawned ingredient that lands on
    /// the current top is appended, and FindTopIngredient treats the last element as the top.
    /// </summary>
    private List<Ingredient> m_StackedIngredients = new List<Ingredient>();
    /// <summary>
    /// Every spawned ingredient still alive, stacked or not, so pause and resume can toggle gravity
    /// on each one.
    /// </summary>
    private List<Ingredient> m_AllIngredients = new List<Ingredient>();
    /// <summary>
    /// Spawn counter used as IngredientIndex; the base ingredient is 0 and the first spawned one is
    /// 1.
    /// </summary>
    private int m_NextIngredientIndex;
    private Timer m_Timer;
    private float m_ElapsedTimeSinceLastSpawn;

    private float m_BaseCameraSize = 3.84f;
    private Vector3 m_BaseCameraPosition = Vector3.zero;
    private float m_CameraSizeGoal = 3.84f;
    private Vector3 m_CameraPositionGoal = Vector3.zero;
    /// <summary>
    /// Ingredient count the camera goal was last computed for, always rounded down to a multiple of
    /// Loader.CameraIngredientsStep.
    /// </summary>
    private int m_CurrentCameraIngredients = 0;

    /// <summary>
    /// Set once the win animation is triggered; Update then polls the animator until that animation
    /// finishes.
    /// </summary>
    private bool m_CheckForAnimationEnding = false;

    public Timer Timer
    {
        get { return m_Timer; }
    }

    public int NumberOfStackedIngredients
    {
        get
        {
            return m_StackedIngredients.Count;
        }
    }

    public Ingredient CurrentTopIngredient
    {
        get
        {
            return m_CurrentTopIngredient;
        }
    }

    public SandwichTowerLoader Loader
    {
        get
        {
            return m_Loader;
        }
    }

    public SandwichTowerHUDWindow HUD
    {
        get
        {
            return m_HUDWindow;
        }
    }

    protected override void Start()
    {
        // The camera is read before Init runs, because Init computes the starting camera goal from
        // these saved values.
        base.Start();

        //Saving base camera size and position
        m_BaseCameraSize = Camera.main.orthographicSize;
        m_BaseCameraPosition = Camera.main.transform.position;

        //Changing to load state as the first state
        ChangeState(new SandwichTowerLoadState());

        //Add fx to pool
        DRAVATRO.Singleton<PoolManager>.Instance.AddPrefabToPool(m_StackFX, null, 5);
        DRAVATRO.Singleton<PoolManager>.Instance.AddPrefabToPool(m_DisappearFX, null, 5);
    }

    void FixedUpdate()
    {
        // Skipping here freezes the state machine, and with it ingredient spawning, while the flow
        // is paused.
        if (DRAVATRO.Singleton<FlowManager>.Instance.CurrentPlayState == FlowManager.PlayState.Paused)
        {
            return;
        }

        //Updating current state
        if (m_CurrentState != null)
        {
            // In the play state this calls PlayUpdate, so spawning advances once per physics step.
            m_CurrentState.OnExecute();
        }
    }

    /// <summary>
    /// Updating the ingredient spawn on play state
    /// </summary>
    public void PlayUpdate()
    {
        if (DRAVATRO.Singleton<FlowManager>.Instance.CurrentPlayState == FlowManager.PlayState.Paused)
        {
            return;
        }

        // Time is scaled by FlowManager.FlowTime, so a slowed flow also slows the spawn rate.
        m_ElapsedTimeSinceLastSpawn += Time.fixedDeltaTime * DRAVATRO.Singleton<FlowManager>.Instance.FlowTime;

        // Only a strict excess triggers a spawn; the counter is then reset to zero rather than
        // reduced, so overshoot is dropped.
        if (m_ElapsedTimeSinceLastSpawn > Loader.TimeBetweenSpawns)
        {
            m_ElapsedTimeSinceLastSpawn = 0f;
            SpawnIngredient();
        }
    }

    /// <summary>
    /// Updating Camera Panning
    /// </summary>
    void LateUpdate()
    {
        if (DRAVATRO.Singleton<FlowManager>.Instance.CurrentPlayState == FlowManager.PlayState.Paused)
        {
            return;
        }

        PanCamera();
    }

    protected override void Update()
    {
        if (DRAVATRO.Singleton<FlowManager>.Instance.CurrentPlayState == FlowManager.PlayState.Paused)
        {
            return;
        }

        base.Update();
        if (m_CheckForAnimationEnding)
        {
            // A normalizedTime of at least 1 means the current state on layer 0 has played through
            // once, and the transition check keeps an animation that is blending out from counting
            // as finished.
            if (m_Platform.SelbevelAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f &&
                !m_Platform.SelbevelAnimator.IsInTransition(0))
            {
                OnEndAnimationEnded();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Exists checks keep teardown from touching singletons that may already be gone.
        if (DRAVATRO.Singleton<WindowManager>.Exists())
        {
            DRAVATRO.Singleton<WindowManager>.Instance.RemoveWindow(WindowID.ID.SandwichTowerHUDWindow, false);
        }

        if (DRAVATRO.Singleton<FlowManager>.Exists())
        {
            DRAVATRO.Singleton<FlowManager>.Instance.OnPause -= OnPause;
            DRAVATRO.Singleton<FlowManager>.Instance.OnResume -= OnResume;
        }

        // The platform is destroyed explicitly here, because PrepareWinAnimation may have moved it
        // under the animator's hierarchy.
        if (m_Platform != null)
        {
            Destroy(m_Platform.gameObject);
        }
    }

    /// <summary>
    /// Changing to new state
    /// </summary>
    /// <param name="i_NewState"></param>
    public void ChangeState(SandwichTowerState i_NewState)
    {
        //Making sure that the current state is also closed
        m_CurrentState.OnExit();

        // ChangeState can re-enter from inside OnEnter, as the load state does; the inner call
        // then exits the new state and replaces it, so the last state entered stays current.
        m_CurrentState = i_NewState;

        m_CurrentState.OnEnter(this);
    }

    /// <summary>
    /// If the ingredient is destroyed or broken
    /// </summary>
    /// <param name="i_Ingredient"></param>
    public void DestroyIngredient(Ingredient i_Ingredient)
    {
        // A pooled disappear effect is placed where the ingredient was, before the ingredient is
        // destroyed.
        GameObject disappearFX = DRAVATRO.Singleton<PoolManager>.Instance.GetObjectForType(m_DisappearFX.GetName(), false);
        disappearFX.transform.position = i_Ingredient.transform.position;
        disappearFX.transform.localScale = Vector3.one;

        m_StackedIngredients.Remove(i_Ingredient);
        m_AllIngredients.Remove(i_Ingredient);
        // Every stacked ingredient with a higher spawn index than the removed one breaks off, so
        // the tower cannot float above a gap.
        BreakOffIngredientsAboveIndex(i_Ingredient.IngredientIndex);

        Destroy(i_Ingredient.gameObject);

        //Finding next top ingredient
        if (m_CurrentTopIngredient == i_Ingredient)
        {
            FindTopIngredient();
        }

        //Updating camera goal
        m_CurrentCameraIngredients = Loader.CameraIngredientsStep * ((m_StackedIngredients.Count - 1) / Loader.CameraIngredientsStep);
        SetCameraGoalForIngredients(m_CurrentCameraIngredients);
    }

    /// <summary>
    /// Initializing the state
    /// </summary>
    public void Init()
    {
        //Fetching attributes from the mystery
        FetchAttributes();

        //Setting the window
        m_HUDWindow = (SandwichTowerHUDWindow)DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.SandwichTowerHUDWindow);
        m_HUDWindow.SandwichTowerManager = this;
        m_Timer = m_HUDWindow.Timer;
        // The countdown is started and paused at once, so it only runs after StartGame calls
        // Resume.
        m_Timer.StartTimer(Loader.TimeInSeconds);
        m_Timer.Pause();
        m_Timer.OnTimerEnded += OnTimerEnded;

        //Initializing platform
        m_Platform.Init();
        m_Platform.OnPlatformDrag += DragTower;
        m_Platform.OnStopPlatformDrag += StopDragTower;

        // The ingredient already under the platform becomes the base of the stack, with spawn
        // index 0.
        Ingredient firstIngredient = m_Platform.GetComponentInChildren<Ingredient>();
        m_CurrentTopIngredient = firstIngredient;
        m_StackedIngredients.Add(firstIngredient);
        firstIngredient.Init(this, 0, 0f);

        // Hiding the platform for the cutscene
        m_Platform.Show(i_Show: false);

        // With zero ingredients the goal equals the saved base size and position, and the camera
        // is snapped there instead of panned.
        SetCameraGoalForIngredients(0);
        Camera.main.orthographicSize = m_CameraSizeGoal;
        Camera.main.transform.position = m_CameraPositionGoal;
    }

    public override void StartGame()
    {
        base.StartGame();

        // Starting halfway through the interval makes the first ingredient arrive after half the
        // usual delay.
        m_ElapsedTimeSinceLastSpawn = Loader.TimeBetweenSpawns / 2f;
        Timer.Resume();

        DRAVATRO.Singleton<TutorialManager>.Instance.TryStartTutorial(this, TutorialType.SandwichTowerSwipe);
    }

    public void ShowPlatform()
    {
        if (m_Platform != null)
        {
            m_Platform.Show(i_Show: true);
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        // This object's own collider works as a catch zone: any ingredient that touches it is
        // destroyed, stacked or not.
        Ingredient ingredient = collision.collider.gameObject.GetComponent<Ingredient>();
        if (ingredient != null)
        {
            DestroyIngredient(ingredient);
        }

        // Clears the falling reference when the destroyed ingredient was the one still in the air.
        if (m_FallingIngredient == ingredient)
        {
            m_FallingIngredient = null;
        }
    }

    protected override void FetchAttributes()
    {
        base.FetchAttributes();

        // Assigning manually the values to the objectives
        if (DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery != null && DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null && DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData is SandwichTowerMinigameData)
        {
            SandwichTowerMinigameData MinigameData = (SandwichTowerMinigameData)DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData;

            // Enum.Parse throws if the type string is not a StarType name; star slots of other
            // types leave that objective's threshold unchanged.
            StarType ObjReq01Type = (StarType)System.Enum.Parse(typeof(StarType), DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameDataWrapper.m_Star1.m_Type);
            if (ObjReq01Type == StarType.CollectSnacks)
            {
                m_Objectives[0].RequiredNumberOfIngredients = System.Convert.ToInt32(DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameDataWrapper.m_Star1.m_Argument);
            }
            StarType ObjReq02Type = (StarType)System.Enum.Parse(typeof(StarType), DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameDataWrapper.m_Star2.m_Type);
            if (ObjReq02Type == StarType.CollectSnacks)
            {
                m_Objectives[1].RequiredNumberOfIngredients = System.Convert.ToInt32(DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameDataWrapper.m_Star2.m_Argument);
            }
            StarType ObjReq03Type = (StarType)System.Enum.Parse(typeof(StarType), DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameDataWrapper.m_Star3.m_Type);
            if (ObjReq03Type == StarType.CollectSnacks)
            {
                m_Objectives[2].RequiredNumberOfIngredients = System.Convert.ToInt32(DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameDataWrapper.m_Star3.m_Argument);
            }
        }
        else
        {
            m_Objectives[0].RequiredNumberOfIngredients = 6;
            m_Objectives[1].RequiredNumberOfIngredients = 10;
            m_Objectives[2].RequiredNumberOfIngredients = 14;
        }
    }

    private void SpawnIngredient()
    {
        // The Count - 1 rounding matches the camera goal, plus one; with a step of 3 and 5 stacked
        // items, 3 * (4 / 3) + 1 = 4 is passed to the loader.
        int cameraIngredient = Loader.CameraIngredientsStep * ((m_StackedIngredients.Count - 1) / Loader.CameraIngredientsStep) + 1;
        Ingredient ingre = m_Loader.SpawnIngredient(cameraIngredient);
        m_AllIngredients.Add(ingre);
        // The last argument is the square of the camera zoom ratio; for example a size of 3.84
        // against a maximum of 7.68 gives 0.5 * 0.5 = 0.25.
        ingre.Init(this, ++m_NextIngredientIndex, Camera.main.orthographicSize / Loader.CameraMaxSize * (Camera.main.orthographicSize / Loader.CameraMaxSize));
        // Landings come back through SnapIngredient, which decides whether the ingredient joins
        // the stack.
        ingre.OnIngredientSnap += SnapIngredient;
        m_FallingIngredient = ingre;

        if (ingre is ObstacleIngredient)
        {
            var obs = ingre as ObstacleIngredient;
            ingre.transform.position += Vector3.up;
            // The obstacle starts one unit higher and takes the loader's destroy count, which its
            // own code applies.
            obs.IngredientsToBreak = Loader.NumberOfIngredientsDestroyedByObstacle;

            m_HUDWindow.StartDanger();

            DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_sandwichtower_danger, null);

            DRAVATRO.Singleton<TutorialManager>.Instance.TryStartTutorial(this, TutorialType.SandwichTowerObstacle);

            // A negative counter adds 0.75 seconds to the next interval, giving the player time
            // after an obstacle appears.
            m_ElapsedTimeSinceLastSpawn = -0.75f;
        }
    }

    private void DragTower(float i_DragAmount)
    {
        // Starting at 1 leaves the base ingredient in place, and the stacked ingredients move by
        // 75% of the drag.
        for (int i = 1; i < m_StackedIngredients.Count; i++)
        {
            m_StackedIngredients[i].transform.position += new Vector3(i_DragAmount * 0.75f, 0f, 0f);

        }

        //If there is no audio playing -> play the slide audio
        if (!DRAVATRO.Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mg_sandwichtower_move))
        {
            DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_sandwichtower_move, null);
        }

        //Check drag amount, yes -> destroy all ingredients above
        if (Mathf.Abs(i_DragAmount) > Loader.CollapseVelocity)
        {

            //Breaking all the ingredient off above 0
            BreakOffIngredientsAboveIndex(0);

            //If there is no collapse play, play the collapse audio
            if (!DRAVATRO.Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mg_sandwichtower_collapse) &&
                m_StackedIngredients.Count > 0)
            {
                DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_sandwichtower_collapse, null);
            }

            //Finding the next top ingredient
            FindTopIngredient();
        }
    }

    private void StopDragTower()
    {
        // Ends the looping slide sound started in DragTower once the drag stops.
        if (DRAVATRO.Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mg_sandwichtower_move))
        {
            DRAVATRO.Singleton<AudioManager>.Instance.Stop(AudioID_Global.mg_sandwichtower_move);
        }
    }

    private void SnapIngredient(Ingredient i_SnappedIngredient, Ingredient i_SnapTo)
    {
        //If snap to is null or the snap is not the top ingredient
        if (i_SnapTo == null || i_SnapTo != m_CurrentTopIngredient)
        {
            DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_sandwichtower_gooditem_bounce, null);
        }
        else
        {
            //Snap new ingredient and add to list
            m_StackedIngredients.Add(i_SnappedIngredient);
            m_FallingIngredient = null;
            FindTopIngredient();

            // Objectives are checked after the new top is added, so reaching a threshold completes
            // on the landing that reaches it.
            CheckTowerHeight();

            //Adding fx as child
            GameObject StackFX = DRAVATRO.Singleton<PoolManager>.Instance.GetObjectForType(m_StackFX.GetName(), false);
            // The stack effect is parented to the ingredient so it follows the tower while it is
            // dragged.
            StackFX.transform.SetParent(i_SnappedIngredient.transform);
            StackFX.transform.localPosition = Vector3.zero;
            StackFX.transform.localScale = Vector3.one;

            //Play audio
            DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_sandwichtower_gooditem, null);
        }

        //Checking if the camera goes up for the next number of ingredients
        m_CurrentCameraIngredients = Loader.CameraIngredientsStep * ((m_StackedIngredients.Count - 1) / Loader.CameraIngredientsStep);
        SetCameraGoalForIngredients(m_CurrentCameraIngredients);
    }

    private void BreakOffIngredientsAboveIndex(int i_IngredientIndex)
    {
        // Once the game has ended the stack is frozen, so the win animation keeps every
        // ingredient.
        if (!GameEnded)
        {
            //Breaking off all the ingredients above a certain amount
            for (int i = m_StackedIngredients.Count - 1; i >= 0; i--)
            {
                // The comparison uses spawn order, not list position; for example removing index 3
                // breaks off indices 4, 7 and 9 if they are stacked.
                if (m_StackedIngredients[i].IngredientIndex > i_IngredientIndex)
                {
                    m_StackedIngredients[i].ProvokeBreakOff();
                    m_StackedIngredients.Remove(m_StackedIngredients[i]);
                }
            }

            //Getting a new top ingredient
            FindTopIngredient();
        }
    }

    /// <summary>
    /// Setting the camera goal for ingredients
    /// </summary>
    /// <param name="i_NumberOfIngredients"></param>
    private void SetCameraGoalForIngredients(int i_NumberOfIngredients)
    {
        // After the game ends only the zero-ingredient goal is accepted, which PrepareWinAnimation
        // uses to reframe the base.
        if (i_NumberOfIngredients > 0 && GameEnded)
        {
            return;
        }

        float MAX_SIZE = Loader.CameraMaxSize;

        //Setting the new size
        float newCameraSize = Mathf.Min(m_BaseCameraSize + i_NumberOfIngredients * Loader.CameraSizeFactor, MAX_SIZE);

        //Setting the new position
        Vector3 newPosition = m_BaseCameraPosition;
        // The camera rises by the same amount it grows, so the bottom of an orthographic view
        // stays at the base position.
        newPosition.y = m_BaseCameraPosition.y + newCameraSize - m_BaseCameraSize;

        // Once the size is capped, growth alone no longer follows the tower, so the camera also
        // pans up by a term that grows with the ingredient count.
        if (newCameraSize == MAX_SIZE)
        {
            // For example at a capped size of 4.5 the factor is 0.45 / 4.5 * 2 = 0.2 per
            // ingredient, then scaled by Loader.CameraHeightFactor.
            float cameraHeightFactor = INGREDIENT_THICKNESS / newCameraSize * 2;
            newPosition.y += i_NumberOfIngredients * cameraHeightFactor * Loader.CameraHeightFactor;//Pan a little bit further
        }

        SetCameraGoal(newCameraSize, newPosition);
    }

    private void SetCameraGoal(float i_Size, Vector3 i_Position)
    {
        m_CameraSizeGoal = i_Size;
        m_CameraPositionGoal = i_Position;
    }

    private void PanCamera()
    {
        // After the game ends the speed scales with the stack, for example 10 ingredients give
        // 4.5, so a taller tower settles back faster.
        float speed = (GameEnded) ? m_StackedIngredients.Count * INGREDIENT_THICKNESS : Loader.CameraSpeed;

        //As close as possible in he camera bounds
        Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize,
            m_CameraSizeGoal,
            speed * Time.deltaTime);

        Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position,
            m_CameraPositionGoal,
            speed * Time.deltaTime);
    }

    private void FindTopIngredient()
    {
        // An empty stack leaves the top null, so SnapIngredient's top check rejects every landing.
        m_CurrentTopIngredient = null;

        //Getting a new top ingredient
        if (m_StackedIngredients.Count > 0)
        {
            m_StackedIngredients.OrderBy(o => o.IngredientIndex);
            // The last list element is taken as the top, which relies on ingredients being
            // appended in landing order.
            m_CurrentTopIngredient = m_StackedIngredients[m_StackedIngredients.Count - 1];
        }
    }

    /// <summary>
    /// Checking the tower indicator
    /// Based on that indicate which goal hit
    /// Also updating the item has goal signs
    /// </summary>
    private void CheckTowerHeight()
    {
        //Updating the flags depending on the current tower height
        for (int i = 0; i < m_Objectives.Count; i++)
        {
            // Count includes the base ingredient, so the strict comparison completes an objective
            // of 6 once 6 ingredients sit above the base; deactivated objectives are skipped.
            if (!m_Objectives[i].m_IsObjectiveCompleted && m_Objectives[i].gameObject.activeSelf && m_StackedIngredients.Count > m_Objectives[i].RequiredNumberOfIngredients)
            {
                m_Objectives[i].CompleteObjective();
                DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_sandwichtower_objectivereached, null);
            }
        }
    }

    /// <summary>
    /// Parenting all ingredients into the selbevel's belly
    /// </summary>
    private IEnumerator PrepareWinAnimation()
    {
        //Locking the camera
        SetCameraGoalForIngredients(0);

        //Parenting
        m_Platform.SelbevelAnimator.transform.SetParent(this.transform);
        // Platform and ingredients are moved under this named bone so they follow the eating
        // animation.
        Transform bowlParent = m_Platform.SelbevelAnimator.transform.Find("rootNODE/HSFire");
        m_Platform.transform.SetParent(bowlParent);
        //Setting all ingredients
        for (int i = 0; i < m_StackedIngredients.Count; i++)
        {
            m_StackedIngredients[i].transform.SetParent(bowlParent);
            // Each ingredient gets its own win handling after it is reparented.
            m_StackedIngredients[i].OnWin();
        }

        //Delay
        yield return new WaitForSeconds(1.0f);

        //Triggering animation
        m_Platform.SelbevelAnimator.SetTrigger("SandwichTower.Win");
        DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_sandwichtower_eatsandwich, null);

        // Update polls the animator from now on and calls OnEndAnimationEnded when the animation
        // finishes.
        m_CheckForAnimationEnding = true;
    }

    /// <summary>
    /// On the timer ended
    /// </summary>
    private void OnTimerEnded()
    {
        // The GameEnded guard makes the win path run at most once.
        if (!GameEnded)
        {
            //Wining the game
            OnWin();

            //Ending the game
            EndGame();
        }
    }

    public override void OnWin()
    {
        base.OnWin();

        // The base ingredient is excluded, so the star check receives only the stacked
        // ingredients, as a string.
        int numIngredients = m_StackedIngredients.Count - 1;
        this.StarManager.TryComplete(StarType.CollectSnacks, numIngredients.ToString());

        //Disabling all fingers animation
        m_Platform.OnEndGame();

        //Changing state to outro
        ChangeState(new SandwichTowerOutroState());

        //Making ingredients pieces children of sandwich
        StartCoroutine(PrepareWinAnimation());
    }

    protected override void OnPause()
    {
        base.OnPause();

        // Before Init has run there is no timer, so pausing and resuming do nothing.
        if (m_Timer != null && m_Platform != null)
        {
            m_Timer.Pause();
            // Global 2D gravity is zeroed and each ingredient's gravity is disabled, so nothing
            // falls while paused; OnResume restores -9.81.
            Physics2D.gravity = Vector2.zero;
            m_Platform.EnableDrag(false);

            foreach (Ingredient ingre in m_AllIngredients)
            {
                ingre.EnableGravity(false);
            }
        }
    }

    protected override void OnResume()
    {
        base.OnResume();

        if (m_Timer != null && m_Platform != null)
        {
            m_Timer.Resume();
            Physics2D.gravity = new Vector2(0f, -9.81f);
            m_Platform.EnableDrag(true);

            foreach (Ingredient ingre in m_AllIngredients)
            {
                ingre.EnableGravity(true);
            }
        }
    }

    /// <summary>
    /// Ending the minigame
    /// </summary>
    private void OnEndAnimationEnded()
    {
        // Clearing the flag first stops Update from calling this again on the next frame.
        m_CheckForAnimationEnding = false;
        m_Platform.SelbevelAnimator.gameObject.SetActive(false);
        TriggerCutscene(CutsceneTriggerType.MinigameEnds, OnEndCutsceneCompleted);
    }

    /// <summary>
    /// End cutscene completed
    /// </summary>
    private void OnEndCutsceneCompleted()
    {
        // The handler unsubscribes itself so it runs only once.
        DRAVATRO.Singleton<CutsceneManager>.Instance.OnCutsceneComplete -= OnEndCutsceneCompleted;

        // In snack mode the snack box reveal takes the place of the result state.
        if (SelbevelSnackMode)
        {
            RevealSelbevelSnackBox();
        }
        else
        {
            ChangeState(new SandwichTowerResultState());
        }
    }

    // TUTORIAL SECTION----------------
    public void OnTutorial_Started(TutorialType i_Type)
    {
        //Pausing the mg
        DRAVATRO.Singleton<FlowManager>.Instance.Pause();

        // Enable drag
        if (i_Type == TutorialType.SandwichTowerSwipe)
        {
            // Drag is enabled explicitly so the player can perform the swipe while the minigame is
            // paused.
            m_Platform.EnableDrag(true);
        }
    }

    //Here we setup all the states of the tutorial
    public void OnTutorial_NextState(TutorialType i_Type, TutorialState i_State)
    {
        if (i_Type == TutorialType.SandwichTowerSwipe)
        {
            if (i_State.State == 0)
            {
                // Each tutorial has a single step, so state 0 is also the final one.
                i_State.m_FinalState = true;

                //Center piece
                TutorialInteractiveItem selbevelWin = new TutorialInteractiveItem(m_Platform.gameObject);
                i_State.m_InteractiveItems.Add(selbevelWin);
                i_State.m_BlockInputs = false;
                i_State.m_UseAlternateFade = true;

                //Render this over everything
                TutorialWindow tutoWindow = (TutorialWindow)DRAVATRO.Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.TutorialWindow);
                if (tutoWindow)
                {
                    Vector3 fadePosition = tutoWindow.AlternateFade.transform.localPosition;
                    // The alternate fade is pushed to z = 500, which by its comment renders it
                    // over everything.
                    tutoWindow.AlternateFade.transform.localPosition = new Vector3(fadePosition.x, fadePosition.y, 500);
                }

                i_State.m_Text = LocID.id_Tutorial_SandwichTower_Avoid.ToString();

                selbevelWin.m_AnimationTrigger = "Swipe";

                selbevelWin.m_Convert = true;

                StartCoroutine(DelayTutoSelbevelAnim());

                // Completion comes from the first platform drag, through OnTutorial_Swipe.
                m_Platform.OnPlatformDrag += OnTutorial_Swipe;
            }
        }

        if (i_Type == TutorialType.SandwichTowerObstacle)
        {
            if (i_State.State == 0)
            {
                i_State.m_FinalState = true;

                //Center piece
                TutorialInteractiveItem timerItem = new TutorialInteractiveItem(this.Timer.gameObject);
                i_State.m_InteractiveItems.Add(timerItem);
                
                i_State.m_Text = LocID.id_Tutorial_SandwichTower_Obstacles.ToString();
                // This step does not fade the screen and ends by itself after
                // m_ObstacleTutorialTime seconds.
                i_State.m_Fading = false;

                timerItem.m_FingerType = TutorialInteractiveItem.FingerType.Arrow;

                timerItem.m_AnimationTrigger = "Pointing";

                StartCoroutine(OnTutorialDanger_End());
            }
        }
    }

    public void OnTutorial_Ended(TutorialType i_Type)
    {
        //Playing the mg
        DRAVATRO.Singleton<FlowManager>.Instance.Resume();
    }

    private IEnumerator DelayTutoSelbevelAnim()
    {
        // Yielding delays the animator trigger and resize until the coroutine resumes, after this
        // method has returned.
        yield return new WaitForSeconds(0f);
        RectTransform platformRect = this.m_Platform.GetComponent<RectTransform>();
        m_Platform.SelbevelAnimator.SetTrigger("SandwichTower");
        if (platformRect)
        {
            this.m_Platform.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
        }
    }

    private void OnTutorial_Swipe(float i_DragValue)
    {
        //Remove the callback
        m_Platform.OnPlatformDrag -= OnTutorial_Swipe;

        DRAVATRO.Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.SandwichTowerSwipe, 0);
    }

    private IEnumerator OnTutorialDanger_End()
    {
        yield return new WaitForSeconds(m_ObstacleTutorialTime);
        DRAVATRO.Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.SandwichTowerObstacle, 0);
    }
}
