using DRAVATRO.Audio;
using RenneVan;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Holds points on the piece that it can connect with other pieces.
/// </summary>
public class PuzzlePiece : MonoBehaviour
{
    /// <summary>
    /// Delegate for puzzle piece interactions.
    /// </summary>
    /// <param name="piece">Puzzle piece.</param>
    public delegate void PieceDropped(PuzzlePiece piece);

    /// <summary>
    /// Piece interaction behaviour.
    /// </summary>
    public PieceDropped OnPieceDropped;

    /// <summary>
    /// List of snaping points.
    /// </summary>
    private List<SnapPoint> m_SnapPoints = new List<SnapPoint>();

    /// <summary>
    /// Last time the piece was touched.
    /// </summary>
    private float m_LastTouched;

    /// <summary>
    /// Maximum draggable horizontal value.
    /// </summary>
    private float m_MaxWidth;

    /// <summary>
    /// Maximum draggable vertical value.
    /// </summary>
    private float m_MaxHeight;

    /// <summary>
    /// Input behaviours.
    /// </summary>
    private List<FingerInput> m_TouchHandlers = new List<FingerInput>();

    /// <summary>
    /// Animators.
    /// </summary>
    private List<Animator> m_Animators = new List<Animator>();

    private FingerInput m_FingerInput;

    /// <summary>
    /// Gets list of snap points.
    /// </summary>
    public List<SnapPoint> SnapPoints
    {
        get
        {
            return m_SnapPoints;
        }
    }

    /// <summary>
    /// Gets puzzle piece handlers.
    /// </summary>
    public List<FingerInput> TouchHandlers
    {
        get
        {
            return m_TouchHandlers;
        }
    }

    /// <summary>
    /// Gets last touched time.
    /// </summary>
    public float LastTouched
    {
        get
        {
            return m_LastTouched;
        }
    }

    /// <summary>
    /// Gets animators.
    /// </summary>
    public List<Animator> Animators
    {
        get
        {
            return m_Animators;
        }
    }

    /// <summary>
    /// Initializes the snapping points.
    /// </summary>
	void Start()
    {
        // Requires a FingerInput on the same object. That handler is also the one SnapPieces
        // passes on to pieces that join this one.
        m_FingerInput = GetComponent<FingerInput>();
        m_FingerInput.Down_Evt += new FingerInput.CallbackEvent(OnPointerDown);
        m_FingerInput.Up_Evt += new FingerInput.CallbackEvent(OnPointerUp);
        m_FingerInput.Drag_Evt += new FingerInput.CallbackEvent(OnDrag);

        m_TouchHandlers.Add(m_FingerInput);
        // The piece's own Animator goes into the list. Pieces that join later append theirs in
        // SnapPieces, so one trigger animates the whole group.
        m_Animators.Add(this.gameObject.GetComponent<Animator>());

        // Collects SnapPoint components from children. Once pieces join, this also picks up points
        // from pieces now parented under this one.
        RefreshSnapPoints();
    }

    void Update()
    {
    }

    /// <summary>
    /// Retrieves a context point given its ID.
    /// </summary>
    /// <param name="i_ID">Context point ID.</param>
    /// <returns>Context point.</returns>
    public SnapPoint GetSnapPointById(int i_ID)
    {
        for (int i = 0; i < m_SnapPoints.Count; ++i)
        {
            if (m_SnapPoints[i].m_ID == i_ID)
            {
                return m_SnapPoints[i];
            }
        }

        // Returns null when the ID is missing, including after the point was destroyed by a snap.
        return null;
    }

    /// <summary>
    /// Initialize the limits to drag the piece.
    /// </summary>
    /// <param name="i_MaxWidth">Horizontal limit.</param>
    /// <param name="i_MaxHeight">Vertival limit.</param>
    public void SetLimits(float i_MaxWidth, float i_MaxHeight)
    {
        m_MaxWidth = i_MaxWidth;
        m_MaxHeight = i_MaxHeight;
    }

    /// <summary>
    /// Fixes the list of snap points.
    /// </summary>
    public void RefreshSnapPoints()
    {
        m_SnapPoints.Clear();

        SnapPoint[] t_SnapPoints = GetComponentsInChildren<SnapPoint>();

        for (int i = 0; i < t_SnapPoints.Length; ++i)
        {
            m_SnapPoints.Add(t_SnapPoints[i]);
        }
    }

    /// <summary>
    /// Function called when the puzzle piece has snapped.
    /// </summary>
    public void OnSnap()
    {
        for (int i = 0; i < m_Animators.Count; ++i)
        {
            m_Animators[i].SetTrigger("Match");
        }
    }

    /// <summary>
    /// Function called when the puzzle has been completed.
    /// </summary>
    public void OnPuzzleComplete()
    {
        for (int i = 0; i < m_Animators.Count; ++i)
        {
            m_Animators[i].SetTrigger("Completed");
            m_Animators[i].ResetTrigger("Match");
        }
    }

    protected void OnPointerDown(PointerEventData i_EventData)
    {
        if (TutorialSystem.TutorialManager.Instance.IsTutorialPlaying(TutorialSystem.TutorialType.PuzzleSnap))
        {
            // While the tutorial runs, a snap check happens on every drag step as well as on
            // release, so the pieces join as soon as they touch.
            m_FingerInput.Drag_Evt += new FingerInput.CallbackEvent(OnTutorialDrag);
        }

        AudioManager.Instance.Play(AudioID_Global.mg_puzzle_piece_pickup);
        // A picked-up piece moves toward the camera by 30 units so it draws above the others while
        // held.
        transform.localPosition += Vector3.back * 30f;
        for (int i = 0; i < m_Animators.Count; ++i)
        {
            m_Animators[i].SetTrigger("Selected");
        }
        m_LastTouched = Time.time;
    }

    protected void OnPointerUp(PointerEventData i_EventData)
    {
        if (TutorialSystem.TutorialManager.Instance.IsTutorialPlaying(TutorialSystem.TutorialType.PuzzleSnap))
        {
            // A new delegate with the same target and method matches the one added on pointer
            // down, so this removes it.
            m_FingerInput.Drag_Evt -= new FingerInput.CallbackEvent(OnTutorialDrag);
        }

        AudioManager.Instance.Play(AudioID_Global.mg_puzzle_piece_drop);
        CheckForSnap();
    }

    protected void OnDrag(PointerEventData i_EventData)
    {
        // The pointer delta in pixels goes through the viewport mapping, less the mapping of the
        // origin, and is then divided by the screen size to give a world-space offset.
        Vector3 t_Delta = new Vector3(i_EventData.delta.x, i_EventData.delta.y, 0f);
        t_Delta = Camera.main.ViewportToWorldPoint(t_Delta) - Camera.main.ViewportToWorldPoint(Vector3.zero);
        t_Delta = new Vector3(t_Delta.x / Screen.width, t_Delta.y / Screen.height, 0f);
        transform.position += new Vector3(t_Delta.x, t_Delta.y, 0f);
    }

    protected void OnTutorialDrag(PointerEventData i_EventData)
    {
        if (TutorialSystem.TutorialManager.Instance.IsTutorialPlaying(TutorialSystem.TutorialType.PuzzleSnap))
        {
            CheckForSnap();
        }
    }

    private void CheckForSnap()
    {
        // The piece is clamped to ±max width and ±max height and z is reset to 0. This undoes the
        // pick-up lift before the drop is reported.
        float t_Width = Mathf.Clamp(transform.position.x, -m_MaxWidth, m_MaxWidth);
        float t_Height = Mathf.Clamp(transform.position.y, -m_MaxHeight, m_MaxHeight);

        transform.position = new Vector3(t_Width, t_Height, 0f);

        for (int i = 0; i < m_Animators.Count; ++i)
        {
            m_Animators[i].SetTrigger("Released");
        }

        if (OnPieceDropped != null)
        {
            OnPieceDropped(this);
        }
    }
}
