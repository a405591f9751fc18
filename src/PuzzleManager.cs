/*
 * Runs the puzzle minigame as a state machine driven from Start and Update. The load state feeds
 * loaded pieces in through FeedPuzzlePieces and then calls Init, and the play state calls
 * StartGame, which puts the active pieces into the tray. Each piece reports drops through
 * OnPieceDropped, and the manager tests the dropped piece against every other active piece,
 * merging pairs whose shared snap points line up. OnWin runs once a single merged piece remains.
 * Only as many pieces as the tray has slots are active; the rest stay shelved and refill a slot
 * whenever a tray piece is dropped.
 */
using DRAVATRO.Audio;
using RenneVan;
using CutsceneSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TutorialSystem;
using DRAVATRO;

/// <summary>
/// Controls the minigame.
/// </summary>
public class PuzzleManager : Minigame, ITutoriable
{
    const float TUTORIAL_SNAP_DISTANCE = 100f;

    /// <summary>
    /// Loads a puzzle.
    /// </summary>
    [SerializeField]
    private PuzzleLoader m_PuzzleLoader;

    /// <summary>
    /// Holds the pieces.
    /// </summary>
    [SerializeField]
    private PuzzleTray m_PuzzleTray;

    /// <summary>
    /// Where to put the completed puzzle.
    /// </summary>
    [SerializeField]
    private Transform m_LowerLeftCornerAnchor;

    /// <summary>
    /// The particle effect when complete.
    /// </summary>
    [SerializeField]
    private ResourcesAsset m_PuzzleCompleteFX;

    /// <summary>
    /// Tracks the current state.
    /// </summary>
    private PuzzleGameState m_CurrentState = new PuzzleStartState();

    /// <summary>
    /// List of the pieces.
    /// </summary>
    private List<PuzzlePiece> m_Pieces = new List<PuzzlePiece>();

    /// <summary>
    /// List of the hidden pieces.
    /// </summary>
    private List<PuzzlePiece> m_ShelvedPieces = new List<PuzzlePiece>();

    /// <summary>
    /// Number of snapped pieces.
    /// </summary>
    private int m_SnappedPieces = 0;

    /// <summary>
    /// How close 2 points need to be before snapping.
    /// </summary>
    private float m_SnapDistance;

    /// <summary>
    /// First tutorial puzzle piece.
    /// </summary>
    private PuzzlePiece m_TutorialPiece1;

    /// <summary>
    /// Second tutorial puzzle piece.
    /// </summary>
    private PuzzlePiece m_TutorialPiece2;

    /// <summary>
    /// Gets the loader.
    /// </summary>
    public PuzzleLoader Loader
    {
        get
        {
            return m_PuzzleLoader;
        }
    }

    /// <summary>
    /// Gets the pieces.
    /// </summary>
    public List<PuzzlePiece> Pieces
    {
        get
        {
            return m_Pieces;
        }
    }

    protected override void Start()
    {
        base.Start();

        // The load state's OnEnter runs synchronously inside this call: it loads and feeds the
        // pieces, calls Init and then changes to the intro state, all before the next line runs.
        ChangeState(new PuzzleLoadState());

        // Cached here, once the loader has read the level's value, because the tutorial
        // temporarily overrides it; OnTutorial_Ended restores it from the loader.
        m_SnapDistance = Loader.SnapDistance;

        // Registers the completion effect with the pool so OnWin can later fetch an instance by
        // the asset's name.
        PoolManager.Instance.AddPrefabToPool(m_PuzzleCompleteFX);
    }

    protected override void Update()
    {
        base.Update();

        // Per-frame work belongs to the current state; of the shown states, only the outro state's
        // OnExecute does anything, counting down to its cutscene.
        m_CurrentState.OnExecute();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The HUD window is removed only when WindowManager.Exists() reports an instance.
        if (WindowManager.Exists())
        {
            WindowManager.Instance.RemoveWindow(WindowID.ID.PuzzleHUDWindow, false);
        }
    }

    /// <summary>
    /// Transitions to a new state.
    /// </summary>
    /// <param name="i_NewState">New state.</param>
    public void ChangeState(PuzzleGameState i_NewState)
    {
        m_CurrentState.OnExit();

        // The field is assigned before OnEnter, so a state whose OnEnter calls ChangeState again,
        // as the load state does, is exited in turn and the nested state ends up current.
        m_CurrentState = i_NewState;

        m_CurrentState.OnEnter(this);
    }

    /// <summary>
    /// Loads pieces and initializes the manager.
    /// </summary>
    public void Init()
    {
        // The load state adds the HUD window just before calling Init, so the lookup normally
        // finds it; the null check covers a failed cast.
        PuzzleHUDWindow t_Window = WindowManager.Instance.GetWindow(WindowID.ID.PuzzleHUDWindow) as PuzzleHUDWindow;

        if (t_Window != null)
        {
            t_Window.SetManager(this);
        }

        // Tray notifications reach OnTray_Shown from here on; OnWin removes this subscription.
        m_PuzzleTray.OnTrayShown += OnTray_Shown;
    }

    public override void StartGame()
    {
        base.StartGame();

        // FeedPuzzlePieces keeps m_Pieces no longer than the tray's container count, so each
        // insert finds a free slot. Tutorial pieces are not in m_Pieces yet at this point, so they
        // stay on the board.
        for (int i = 0; i < m_Pieces.Count; ++i)
        {
            m_PuzzleTray.InsertItemIntoTray(m_Pieces[i].gameObject);
        }
    }

    /// <summary>
    /// Adds pieces as children and stores them in a list.
    /// </summary>
    /// <param name="i_PuzzlePieces">Pieces to handle.</param>
    public void FeedPuzzlePieces(List<PuzzlePiece> i_PuzzlePieces)
    {
        // With the tutorial done, the whole list is shuffled; otherwise the first two loaded
        // pieces are kept apart as tutorial pieces, which needs at least two pieces, and only the
        // rest are shuffled. Both Remove calls change the caller's list.
        if (TutorialManager.Instance.IsTutorialCompleted(TutorialType.PuzzleSnap))
        {
            GenericFunctions.Shuffle(i_PuzzlePieces);
        }
        else
        {
            m_TutorialPiece1 = i_PuzzlePieces[0];
            m_TutorialPiece2 = i_PuzzlePieces[1];

            i_PuzzlePieces.Remove(m_TutorialPiece1);
            i_PuzzlePieces.Remove(m_TutorialPiece2);

            GenericFunctions.Shuffle(i_PuzzlePieces);            
        }

        for (int i = 0; i < i_PuzzlePieces.Count; ++i)
        {
            i_PuzzlePieces[i].OnPieceDropped += OnPieceDropped;
            i_PuzzlePieces[i].transform.SetParent(transform);

            // The first NumberOfContainers pieces become active and the rest are shelved; both
            // kinds are parked at y = 1000 until the tray places them. For example, 12 pieces and
            // 8 containers give 8 active and 4 shelved pieces.
            if (i < m_PuzzleTray.NumberOfContainers)
            {
                m_Pieces.Add(i_PuzzlePieces[i]);
                i_PuzzlePieces[i].transform.position = Vector3.up * 1000f;
            }
            else
            {
                m_ShelvedPieces.Add(i_PuzzlePieces[i]);
                i_PuzzlePieces[i].transform.position = Vector3.up * 1000f;
            }
        }

        // The tutorial pieces go to x = -2 and x = 2 and hear drops, but they join m_Pieces only
        // in tutorial state 0.
        if (!TutorialManager.Instance.IsTutorialCompleted(TutorialType.PuzzleSnap))
        {
            m_TutorialPiece1.transform.SetParent(transform);
            m_TutorialPiece2.transform.SetParent(transform);
            m_TutorialPiece1.transform.position = new Vector3(-2f, 0f, 0f);
            m_TutorialPiece2.transform.position = new Vector3(2f, 0f, 0f);

            m_TutorialPiece1.OnPieceDropped += OnPieceDropped;
            m_TutorialPiece2.OnPieceDropped += OnPieceDropped;
        }

        ReLayerPieces();
    }

    /// <summary>
    /// Sets throwback limits for all pieces.
    /// </summary>
    /// <param name="i_MaxWidth">Horizontal maximum value.</param>
    /// <param name="i_MaxHeight">Vertical maximum value.</param>
    public void SetPiecesLimits(float i_MaxWidth, float i_MaxHeight)
    {
        // Covers active, shelved and tutorial pieces, since the tutorial pieces may be in neither
        // list when this runs.
        for (int i = 0; i < m_Pieces.Count; ++i)
        {
            m_Pieces[i].SetLimits(i_MaxWidth, i_MaxHeight);
        }

        for (int i = 0; i < m_ShelvedPieces.Count; ++i)
        {
            m_ShelvedPieces[i].SetLimits(i_MaxWidth, i_MaxHeight);
        }

        if (m_TutorialPiece1 != null)
        {
            m_TutorialPiece1.SetLimits(i_MaxWidth, i_MaxHeight);
        }

        if (m_TutorialPiece2 != null)
        {
            m_TutorialPiece2.SetLimits(i_MaxWidth, i_MaxHeight);
        }
    }

    protected override void PlayIdleVO()
    {
        VOManager.Instance.Play(AudioID_Global.vo_velma_puzzle_idle, VOManager.PlayMode.Ignorable);
    }

    public override void OnWin()
    {
        base.OnWin();

        // Later tray notifications no longer start the tutorial or re-enable input.
        m_PuzzleTray.OnTrayShown -= OnTray_Shown;

        // GameEnded guards the rest, so a second call after EndGame does nothing more.
        if (!GameEnded)
        {
            EndGame();

            // m_Pieces[0] is the fully merged piece. The offset runs from its snap point with ID 0
            // to its origin, so that point lands on the anchor: origin (1,1,0) with point
            // (-3,-2,0) gives offset (4,3,0) and goal anchor + (4,3,0).
            SnapPoint t_FirstPiecePoint = m_Pieces[0].GetSnapPointById(0);
            Vector3 t_Offset = m_Pieces[0].transform.position - t_FirstPiecePoint.transform.position;

            MoveTo t_MoveTo = m_Pieces[0].GetComponent<MoveTo>();
            t_MoveTo.GoalPosition = m_LowerLeftCornerAnchor.position + t_Offset;
            t_MoveTo.Begin();

            // At most one branch matches, so only the star for the current difficulty is tried.
            if (Loader.CurrentDifficulty == MysteryUtility.eMinigameDifficulty.EASY)
                StarManager.TryComplete(StarType.CompleteEasy);
            if (Loader.CurrentDifficulty == MysteryUtility.eMinigameDifficulty.MEDIUM)
                StarManager.TryComplete(StarType.CompleteMedium);
            if (Loader.CurrentDifficulty == MysteryUtility.eMinigameDifficulty.HARD)
                StarManager.TryComplete(StarType.CompleteHard);

            // In SelbevelSnackMode the snack box is revealed in place of the outro state and the
            // completion effect.
            if (SelbevelSnackMode)
            {
                RevealSelbevelSnackBox();
            }
            else
            {
                ChangeState(new PuzzleOutroState());
                PoolManager.Instance.GetObjectForType(m_PuzzleCompleteFX.GetName(), Vector3.zero, Quaternion.identity, false);
            }
        }
    }

    /// <summary>
    /// Informs the tray of the relevant changes.
    /// </summary>
    /// <param name="i_OldPiece">Piece to remove.</param>
    private void ChangeTrayPiece(PuzzlePiece i_OldPiece)
    {
        // The swap happens only when the dropped piece was in a tray slot and a shelved piece is
        // waiting. The freed slot takes the oldest shelved piece, which becomes active: with 4
        // shelved pieces, shelved piece 0 moves to m_Pieces and 3 stay shelved.
        if (m_PuzzleTray.Contains(i_OldPiece.gameObject) && m_ShelvedPieces.Count > 0)
        {
            m_PuzzleTray.RemoveFromTray(i_OldPiece.gameObject);

            m_PuzzleTray.InsertItemIntoTray(m_ShelvedPieces[0].gameObject);

            m_Pieces.Add(m_ShelvedPieces[0]);

            m_ShelvedPieces.RemoveAt(0);
        }
    }

    /// <summary>
    /// Performs actions whenever a piece is dropped.
    /// </summary>
    /// <param name="i_PuzzlePiece">Piece that was dropped.</param>
    protected void OnPieceDropped(PuzzlePiece i_PuzzlePiece)
    {
        // While the snap tutorial plays, tray slots are left unchanged.
        if (!TutorialManager.Instance.IsTutorialPlaying(TutorialType.PuzzleSnap))
        {
            ChangeTrayPiece(i_PuzzlePiece);
        }

        // The first successful snap ends the method at once. That return also skips ReLayerPieces
        // and any further use of m_Pieces, which SnapPieces has just shortened.
        for (int i = 0; i < m_Pieces.Count; ++i)
        {
            if (m_Pieces[i] != null && m_Pieces[i] != i_PuzzlePiece)
            {
                bool t_Snapped = CheckSnap(i_PuzzlePiece, m_Pieces[i]);

                if (t_Snapped)
                {
                    m_SnappedPieces++;

                    // Integer division sets the midpoint, for example 9 pieces give 4. The counter
                    // only rises, so the mid-game cutscene fires at most once.
                    if (m_SnappedPieces == Loader.NumberOfPieces / 2)
                    {
                        TriggerCutscene(CutsceneTriggerType.MidGame, "");
                    }

                    // CheckSnap may already have called OnWin for this snap; the GameEnded guard
                    // in OnWin makes the second call do nothing.
                    if (m_Pieces.Count == 1)
                    {
                        OnWin();
                    }

                    return;
                }
            }
        }

        ReLayerPieces();
    }

    /// <summary>
    /// Checks whether 2 pieces have matching snap points.
    /// </summary>
    /// <param name="i_FirstPiece">First piece.</param>
    /// <param name="i_SecondPiece">Second piece.</param>
    /// <returns>True when a snap took place.</returns>
    protected bool CheckSnap(PuzzlePiece i_FirstPiece, PuzzlePiece i_SecondPiece)
    {
        // Each snap point of the first piece is paired with each snap point of the second. A pair
        // counts when the IDs are equal and the 2D distance, which ignores z, is below
        // m_SnapDistance.
        List<int> t_SnappedPointsIDs = new List<int>();

        for (int i = 0; i < i_FirstPiece.SnapPoints.Count; ++i)
        {
            for (int j = 0; j < i_SecondPiece.SnapPoints.Count; ++j)
            {
                if (i_FirstPiece.SnapPoints[i].m_ID == i_SecondPiece.SnapPoints[j].m_ID &&
                    Vector2.Distance(i_FirstPiece.SnapPoints[i].Position, i_SecondPiece.SnapPoints[j].Position) < m_SnapDistance)
                {
                    t_SnappedPointsIDs.Add(i_FirstPiece.SnapPoints[i].m_ID);
                }
            }
        }

        // A snap needs at least two matching pairs, so one coincident point is not enough.
        // Matching IDs 3 and 7 both within range would snap.
        if (t_SnappedPointsIDs.Count > 1)
        {
            SnapPieces(i_FirstPiece, i_SecondPiece, t_SnappedPointsIDs);

            if (m_Pieces.Count == 1)
            {
                OnWin();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Connects 2 pieces together.
    /// </summary>
    /// <param name="i_FirstPiece">First piece.</param>
    /// <param name="i_SecondPiece">Second piece.</param>
    /// <param name="i_IDs">Common snap point IDs.</param>
    protected void SnapPieces(PuzzlePiece i_FirstPiece, PuzzlePiece i_SecondPiece, List<int> i_IDs)
    {
        // While the snap tutorial plays, only the two tutorial pieces may merge, compared by
        // instance ID; any other pair returns here without merging.
        if (TutorialManager.Instance.IsTutorialPlaying(TutorialType.PuzzleSnap))
        {
            int t_FirstPieceID = i_FirstPiece.GetInstanceID();
            int t_SecondPieceID = i_SecondPiece.GetInstanceID();

            int t_TutorialPiece1ID = m_TutorialPiece1.GetInstanceID();
            int t_TutorialPiece2ID = m_TutorialPiece2.GetInstanceID();

            bool t_FirstPart = ((t_FirstPieceID == t_TutorialPiece1ID) || (t_FirstPieceID == t_TutorialPiece2ID));
            bool t_SecondPart = ((t_SecondPieceID == t_TutorialPiece1ID) || (t_SecondPieceID == t_TutorialPiece2ID));

            if (!t_FirstPart || !t_SecondPart)
            {
                return;
            }
        }

        // Asks the tutorial to complete its state 0.
        TutorialManager.Instance.TryCompleteState(TutorialType.PuzzleSnap, 0);

        // Moves the first piece so its first shared point sits on the second piece's matching
        // point. With the second piece's point at (5,2,0), the first piece's point at (4.8,2.1,0)
        // and its origin at (4,1,0), the offset is (-0.8,-1.1,0) and the new origin is
        // (4.2,0.9,0).
        Vector3 t_FirstPosition = i_SecondPiece.GetSnapPointById(i_IDs[0]).Position;
        Vector3 t_Offset = i_FirstPiece.transform.position - i_FirstPiece.GetSnapPointById(i_IDs[0]).Position;

        i_FirstPiece.transform.position = t_FirstPosition + t_Offset;

        for (int i = 0; i < i_IDs.Count; ++i)
        {
            // DestroyImmediate removes the matched points before RefreshOnSnap collects child snap
            // points, so those points are left out; a deferred Destroy would leave them until the
            // frame ends.
            DestroyImmediate(i_FirstPiece.GetSnapPointById(i_IDs[i]).gameObject);
        }

        // As a child, the first piece now moves with the second.
        i_FirstPiece.transform.SetParent(i_SecondPiece.transform);

        // Handle events and animators.
        i_FirstPiece.OnPieceDropped = i_SecondPiece.OnPieceDropped;

        // Each input handler of the first piece takes the events of the second piece's first
        // handler. Dragging any part then moves the whole group, and the second piece takes
        // ownership of the handlers.
        for (int i = 0; i < i_FirstPiece.TouchHandlers.Count; ++i)
        {
            i_FirstPiece.TouchHandlers[i].Drag_Evt = i_SecondPiece.TouchHandlers[0].Drag_Evt;
            i_FirstPiece.TouchHandlers[i].Up_Evt = i_SecondPiece.TouchHandlers[0].Up_Evt;
            i_FirstPiece.TouchHandlers[i].Down_Evt = i_SecondPiece.TouchHandlers[0].Down_Evt;

            i_SecondPiece.TouchHandlers.Add(i_FirstPiece.TouchHandlers[i]);
        }

        i_FirstPiece.TouchHandlers.Clear();

        // Merged animators let later Match, Selected and Completed triggers play on every part of
        // the group.
        i_SecondPiece.Animators.AddRange(i_FirstPiece.Animators);

        AudioManager.Instance.Play(AudioID_Global.mg_puzzle_piece_snap);

        i_FirstPiece.OnSnap();
        i_SecondPiece.OnSnap();
        RefreshOnSnap(i_SecondPiece);

        // Reparenting can change the child's scale, so it is set back to one.
        i_FirstPiece.transform.localScale = Vector3.one;

        m_Pieces.Remove(i_FirstPiece);
        // Only the PuzzlePiece component is destroyed; its GameObject stays as a child of the
        // second piece.
        GameObject.Destroy(i_FirstPiece);
    }

    /// <summary>
    /// Defines post actions after a puzzle piece has snapped.
    /// </summary>
    /// <param name="i_Piece">Piece.</param>
    protected virtual void RefreshOnSnap(PuzzlePiece i_Piece)
    {
        // z takes the number of snap points the piece held before the refresh below.
        i_Piece.transform.position = new Vector3(i_Piece.transform.position.x, i_Piece.transform.position.y, i_Piece.SnapPoints.Count);
        i_Piece.RefreshSnapPoints();
    }

    /// <summary>
    /// Sets the right piece layers in terms of draw.
    /// </summary>
    private void ReLayerPieces()
    {
        // Sorts by open snap-point count ascending, with ties going to the most recently touched
        // piece first, and uses each index as local z. A with 2 points, B with 4 touched at 10 s
        // and C with 4 touched at 12 s give z values 0, 1 and 2 for A, C and B.
        m_Pieces = m_Pieces.OrderBy(p => p.SnapPoints.Count).ThenByDescending(p => p.LastTouched).ToList();

        for (int i = 0; i < m_Pieces.Count; ++i)
        {
            Vector3 t_Position = m_Pieces[i].transform.localPosition;
            m_Pieces[i].transform.localPosition = new Vector3(t_Position.x, t_Position.y, i);
        }
    }

    public void OnTray_Shown()
    {
        // Notifications that come before StartGame are ignored; after it, input is enabled and the
        // snap tutorial is offered.
        if (GameStarted)
        {
            WindowManager.Instance.ActivateInput(true);
            TutorialManager.Instance.TryStartTutorial(this, TutorialType.PuzzleSnap);
        }
    }

    public void OnTutorial_Started(TutorialSystem.TutorialType i_Type)
    {
        // OnTutorial_Ended resumes the flow.
        FlowManager.Instance.Pause();
    }

    public void OnTutorial_NextState(TutorialSystem.TutorialType i_Type, TutorialSystem.TutorialState i_State)
    {
        if (i_Type != TutorialType.PuzzleSnap)
        {
            return;
        }

        switch (i_State.State)
        {
            case 0:
                {
                    // A 1-unit snap distance applies while the tutorial runs. Adding the tutorial
                    // pieces to m_Pieces makes drops test them against each other.
                    m_SnapDistance = 1f;

                    i_State.m_Text = LocID.id_Tutorial_Puzzle_1.ToString();

                    TutorialInteractiveItem t_Item = new TutorialInteractiveItem(m_TutorialPiece2.gameObject);
                    i_State.m_InteractiveItems.Add(t_Item);
                    t_Item.m_Convert = true;

                    m_Pieces.Add(m_TutorialPiece2);

                    TutorialInteractiveItem t_Item2 = new TutorialInteractiveItem(m_TutorialPiece1.gameObject);
                    i_State.m_InteractiveItems.Add(t_Item2);
                    t_Item2.m_Convert = true;
                    t_Item2.m_AnimationTrigger = "DragPuzzle";

                    m_Pieces.Add(m_TutorialPiece1);

                    break;
                }

            // The final step points an arrow at the tray. State 1 completes through OnTutoResume
            // when the tutorial window reports a resume.
            case 1:
                {
                    i_State.m_Delay = 1f;
                    i_State.m_DarkenDuringDelay = false;
                    i_State.m_DisableInputDuringDelay = true;
                    i_State.m_FinalState = true;
                    i_State.m_Text = LocID.id_Tutorial_Puzzle_2.ToString();
                    i_State.m_UseAlternateFade = true;

                    TutorialSystem.TutorialWindow t_Tutowindow = WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow) as TutorialSystem.TutorialWindow;

                    TutorialInteractiveItem t_Item = new TutorialInteractiveItem(m_PuzzleTray.gameObject);
                    i_State.m_InteractiveItems.Add(t_Item);
                    t_Item.m_FingerType = TutorialInteractiveItem.FingerType.Arrow;
                    t_Item.m_AnimationTrigger = "Pointing";
                    t_Item.m_HandYScale = -1;
                    t_Item.m_HandYOffset = 0.75f;

                    if (t_Tutowindow)
                    {
                        t_Tutowindow.OnResume += OnTutoResume;
                    }
                    break;
                }
        }
    }

    public void OnTutoResume()
    {
        TutorialManager.Instance.TryCompleteState(TutorialType.PuzzleSnap, 1);
    }

    public void OnTutorial_Ended(TutorialSystem.TutorialType i_Type)
    {
        // Restores the level's snap distance after the tutorial's 1-unit override.
        m_SnapDistance = Loader.SnapDistance;

        FlowManager.Instance.Resume();

        if (i_Type == TutorialType.PuzzleSnap)
        {
            // The play state plays this intro line only once the tutorial has been completed, so
            // on the tutorial path it plays here.
            VOManager.Instance.Play(AudioID_Global.vo_velma_puzzle_intro, VOManager.PlayMode.Interrupt);
        }
    }
}
