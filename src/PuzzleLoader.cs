/*
 * Prepares a grid puzzle for a minigame. LoadPuzzlePieces first picks a difficulty from the
 * current location's unlocked stars. It then replaces the inspector defaults with that
 * difficulty's rows, columns, snap distance and image from the current minigame data. Next it lets
 * a subclass build the pieces, and finally places every piece at a random position.
 * FetchAttributes reads m_CurrentDifficulty, and ScramblePieces moves whatever BuildPieces put
 * into m_PuzzlePieces, so the four steps must run in this order. The base class builds no pieces,
 * colliders or snap points itself; subclasses override those hooks and can call CreateSnapPoint.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVATRO;

public class PuzzleLoader : ObjectLoader
{
    #region Constants
    protected const float IMAGE_WIDTH = 10.24f;
    protected const float IMAGE_HEIGHT = 7.68f;

    /// <summary>
    /// Scales the random scatter range in ScramblePieces; with 0.65 the x range runs from 1.664 to
    /// 3.328.
    /// </summary>
    protected const float GLOBAL_PUZZLE_SCALE = 0.65f;
    #endregion

    #region Inspector Variables

    [Header("Loader Attributes")]
    public float m_TimeInSeconds = 120;

    [SerializeField]
    protected float m_SnapDistance = 30;

    [SerializeField]
    protected int m_NumberOfRows = 3;

    [SerializeField]
    protected int m_NumberOfColumns = 3;

    [SerializeField]
    protected Texture2D m_Image;

    #endregion

    #region Public Variables
    /// <summary>
    /// Divides the stored value by 100, so the default 30 gives 0.3.
    /// </summary>
    public float SnapDistance { get { return m_SnapDistance / 100; } }

    #endregion

    #region Protected Variables
    protected Material m_Material;
    protected MysteryUtility.eMinigameDifficulty m_CurrentDifficulty;

    /// <summary>
    /// Filled by the subclass in BuildPieces and returned as this same list instance by
    /// LoadPuzzlePieces.
    /// </summary>
    protected List<PuzzlePiece> m_PuzzlePieces = new List<PuzzlePiece>();
    #endregion

    #region Public Methods
    public List<PuzzlePiece> LoadPuzzlePieces()
    {
        CheckForDifficulty();
        FetchAttributes();
        BuildPieces();
        ScramblePieces();
        return m_PuzzlePieces;
    }

    public MysteryUtility.eMinigameDifficulty CurrentDifficulty
    {
        get
        {
            return m_CurrentDifficulty;
        }
    }

    public int Rows
    {
        get
        {
            return m_NumberOfRows;
        }
    }

    public int Colums
    {
        get
        {
            return m_NumberOfColumns;
        }
    }

    public int NumberOfPieces
    {
        get
        {
            // Reflects the fetched grid only after LoadPuzzlePieces has run; for example 3 rows by
            // 3 columns gives 9 pieces.
            return m_NumberOfRows * m_NumberOfColumns;
        }
    }
    #endregion

    /// <summary>
    /// A locked first star gives EASY, an unlocked first star with a locked second star gives
    /// MEDIUM, and both unlocked keeps HARD. With no active mystery the previous value stays.
    /// </summary>
    void CheckForDifficulty()
    {
        if (Singleton<MysteryManager>.Instance.CurrentMystery != null)
        {
            m_CurrentDifficulty = MysteryUtility.eMinigameDifficulty.HARD;

            if (Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(0) == false)
            {
                m_CurrentDifficulty = MysteryUtility.eMinigameDifficulty.EASY;
            }
            else if (Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(1) == false)
            {
                m_CurrentDifficulty = MysteryUtility.eMinigameDifficulty.MEDIUM;
            }
        }
    }

    #region Protected Methods
    protected virtual void BuildPieces()
    {
        // To override
    }

    protected virtual void GenerateCollider(GameObject i_Piece, int i_RowNumber = 0, int i_ColumnNumber = 0)
    {
        // To override
    }

    protected virtual void GenerateSnapPoints(GameObject i_Piece, int i_RowNumber, int i_ColumnNumber)
    {
        // To override
    }

    protected SnapPoint CreateSnapPoint(GameObject i_Piece)
    {
        GameObject snapPoint = new GameObject();
        var sp = snapPoint.AddComponent<SnapPoint>();
        sp.gameObject.transform.SetParent(i_Piece.transform);
        sp.name = "SnapPoint";
        return sp;
    }

    /// <summary>
    /// Each position is drawn on its own, so pieces may overlap.
    /// </summary>
    protected virtual void ScramblePieces()
    {
        float xPos;
        float yPos;

        for (int i = 0; i < m_PuzzlePieces.Count; i++)
        {
            // With the 0.65 scale, x falls between 1.664 and 3.328 and y between -1.248 and 2.496;
            // z is always 0.
            xPos = Random.Range(GLOBAL_PUZZLE_SCALE * 2.56f, GLOBAL_PUZZLE_SCALE * 5.12f);
            yPos = Random.Range(-GLOBAL_PUZZLE_SCALE * 1.92f, GLOBAL_PUZZLE_SCALE * 3.84f);
            m_PuzzlePieces[i].transform.position = new Vector3(xPos, yPos, 0f);
        }
    }

    /// <summary>
    /// Runs the base attribute loading first. It changes values only when the current minigame data
    /// is a PuzzleMinigameData; otherwise the inspector values stay. Each difficulty reads its own
    /// group of fields and loads its image from the puzzle levels folder by the name stored in the
    /// data.
    /// </summary>
    protected override void FetchAttributes()
    {
        base.FetchAttributes();

        if (Singleton<MysteryManager>.Instance.CurrentMystery != null)
        {
            if (Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null &&
                Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData is PuzzleMinigameData)
            {
                PuzzleMinigameData data = (PuzzleMinigameData)Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData;

                if (m_CurrentDifficulty == MysteryUtility.eMinigameDifficulty.EASY)
                {
                    m_SnapDistance = data.SnapDistanceInPixels;
                    m_NumberOfRows = data.Rows;
                    m_NumberOfColumns = data.Columns;
                    m_Image = LoadTexture("Assets/Prefabs/Puzzle/Levels/" + data.Puzzle);
                }
                else if (m_CurrentDifficulty == MysteryUtility.eMinigameDifficulty.MEDIUM)
                {
                    m_SnapDistance = data.SnapDistanceInPixels_Medium;
                    m_NumberOfRows = data.Rows_Medium;
                    m_NumberOfColumns = data.Columns_Medium;
                    m_Image = LoadTexture("Assets/Prefabs/Puzzle/Levels/" + data.Puzzle_Medium);
                }
                else if (m_CurrentDifficulty == MysteryUtility.eMinigameDifficulty.HARD)
                {
                    m_SnapDistance = data.SnapDistanceInPixels_Hard;
                    m_NumberOfRows = data.Rows_Hard;
                    m_NumberOfColumns = data.Columns_Hard;
                    m_Image = LoadTexture("Assets/Prefabs/Puzzle/Levels/" + data.Puzzle_Hard);
                }

                StarInfo starInfo = Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocation.GetStarByType(StarType.TimeLimit);
                if (starInfo != null)
                {
                    // The star's argument is read as the limit in seconds; for example "90" gives
                    // 90.
                    m_TimeInSeconds = (float)System.Convert.ToDouble(starInfo.m_Argument);
                }
            }
        }
    }
    #endregion

}
