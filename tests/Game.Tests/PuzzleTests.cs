using System.Linq;
using DRAVATRO;
using TMPro;
using TutorialSystem;
using UnityEngine;
using Xunit;

public class PuzzleTests : GameTest
{

	PuzzleManager m_Game;

	// From the hub, the puzzle location through the game's own calls (as the level map makes
	// them), until the countdown has run and the pieces are in the tray. The snap tutorial of the
	// first puzzle can be marked done first, as the game's HUDs do with theirs.
	void Play(bool i_TutorialDone = false)
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		if (i_TutorialDone)
			TutorialManager.Instance.ForceCompleteTutorial(TutorialType.PuzzleSnap);
		PlayLocation("PUZZLE");
		Started();
	}

	// Until the level's scene is loaded and its countdown has run.
	void Started()
	{
		PuzzleManager _old = m_Game;
		Assert.True(Until(() => (m_Game = Object.FindObjectsOfType<PuzzleManager>().FirstOrDefault(g => g != _old)) != null && m_Game.GameStarted, 15f), Launcher.Show());
		Host.Step(Launcher.FRAME);
	}

	string Shown(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TextMeshProUGUI>().text;
	}

	// The player drags the piece by a world offset: one drag step whose pointer delta, through the
	// piece's viewport mapping, gives that offset.
	static void DragBy(GameObject i_Piece, Vector3 i_Offset)
	{
		Camera _camera = Camera.main;
		float _height = _camera.orthographicSize * 2f;
		Vector2 _from = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Vector2 _delta = new Vector2(i_Offset.x * Screen.width / (_height * _camera.aspect), i_Offset.y * Screen.height / _height);
		Host.Drag(i_Piece, _from, _from + _delta, 1);
		Host.Step(Launcher.FRAME);
	}

	static int Shared(PuzzlePiece i_A, PuzzlePiece i_B)
	{
		return i_A.SnapPoints.Select(p => p.m_ID).Intersect(i_B.SnapPoints.Select(p => p.m_ID)).Count();
	}

	// How far the piece is from having a corner it shares with its neighbour on the neighbour's.
	static Vector3 Gap(PuzzlePiece i_Piece, PuzzlePiece i_Neighbour)
	{
		int _id = i_Piece.SnapPoints.Select(p => p.m_ID).First(id => i_Neighbour.GetSnapPointById(id) != null);
		return i_Neighbour.GetSnapPointById(_id).Position - i_Piece.GetSnapPointById(_id).Position;
	}

	// Drags the piece to its neighbour, missing the corners by i_Miss to the right.
	static void Place(PuzzlePiece i_Piece, PuzzlePiece i_Neighbour, float i_Miss = 0f)
	{
		DragBy(i_Piece.gameObject, Gap(i_Piece, i_Neighbour) + new Vector3(i_Miss, 0f, 0f));
	}

	// Two neighbouring pieces (or groups) on the board, the first one able to join the other
	// without leaving it; till there are, the player takes the next tray piece (or else a group)
	// to the middle of the board.
	(PuzzlePiece, PuzzlePiece) Neighbours()
	{
		for (int i = 0; i < 30; ++i)
		{
			var _pair = (from p in m_Game.Pieces from q in m_Game.Pieces
						 where p != q && OnBoard(q.transform.position) && Shared(p, q) > 1 && OnBoard(p.transform.position + Gap(p, q))
						 select (p, q)).FirstOrDefault();
			if (_pair.p != null)
				return _pair;
			PuzzlePiece _next = m_Game.Pieces.FirstOrDefault(p => !OnBoard(p.transform.position)) ?? m_Game.Pieces[i % m_Game.Pieces.Count];
			DragBy(_next.gameObject, -_next.transform.position);
		}
		throw new System.Exception("no neighbours");
	}

	static bool OnBoard(Vector3 i_Position)
	{
		return Mathf.Abs(i_Position.x) <= 5.5f && Mathf.Abs(i_Position.y) <= 4.5f;
	}

	PuzzlePiece InTray(string i_Slot)
	{
		return m_Game.Pieces.First(p => p.transform.parent != null && Launcher.Path(p.transform.parent) == i_Slot);
	}

	// Joins pieces by their neighbours till the picture is whole.
	void Solve()
	{
		while (m_Game.Pieces.Count > 1)
		{
			(PuzzlePiece _piece, PuzzlePiece _neighbour) = Neighbours();
			Place(_piece, _neighbour);
			Assert.DoesNotContain(_piece, m_Game.Pieces);
		}
	}

	void AssertStars(string i_Info, params bool[] i_Earned)
	{
		Assert.True(Until(() => IsOpen(WindowID.ID.ResultPopup), 10f), Launcher.Show());
		Assert.Equal("Level completed!", Shown("ResultPopup/Title"));
		for (int i = 0; i < 3; ++i)
			Assert.Equal(i_Earned[i], Launcher.Find("Windows/ResultPopup/Stars/Star" + i + "/Earned").activeSelf);
		Assert.Equal(i_Info, Shown("ResultPopup/Stars/Star" + (i_Earned.Count(e => e) - 1) + "/Info"));
	}

	// The first puzzle teaches the snap on two pieces, then the player fills the board from the
	// tray: a piece dropped away from its neighbours stays apart, each one set by its neighbour
	// joins it, and the finished picture wins the easy star.
	[Fact]
	public void PiecesPlacedByTheirNeighboursSnapAndTheFinishedPictureWinsTheEasyStar()
	{
		Play();
		Assert.Equal(6, m_Game.Loader.NumberOfPieces);
		Assert.True(Until(() => IsOpen(WindowID.ID.TutorialWindow), 5f));
		Assert.Equal("Drag the piece next to its neighbour!", Shown("TutorialWindow/TextPanel/Text"));
		// The finger shows which of the two pieces to drag onto the other.
		Vector3 _finger = Launcher.Find("TutorialWindow/Finger").transform.position;
		PuzzlePiece[] _two = Launcher.Find("TutorialWindow/Interactive").GetComponentsInChildren<PuzzlePiece>();
		PuzzlePiece _dragged = _two.First(p => p.transform.position == _finger);
		Place(_dragged, _two.First(p => p != _dragged));
		Assert.Equal(4, m_Game.Pieces.Count);
		Assert.True(Until(() => Launcher.Find("Windows/TutorialWindow/AlternateFade").activeInHierarchy, 2f));
		Assert.Equal("Take the next pieces from the tray!", Shown("TutorialWindow/TextPanel/Text"));
		Tap("TutorialWindow/AlternateFade");
		Assert.True(Until(() => !IsOpen(WindowID.ID.TutorialWindow), 2f));

		// Dropped far from any neighbour: no snap; the tray takes the next piece from the shelf.
		PuzzlePiece _first = InTray("PuzzleTray");
		DragBy(_first.gameObject, new Vector3(-12f, -5f, 0f));
		Assert.True(Vector3.Distance(new Vector3(-5f, -2f, 0f), _first.transform.position) < 0.01f);
		Assert.Contains(_first, m_Game.Pieces);
		Assert.Equal(5, m_Game.Pieces.Count);
		Assert.NotEqual(_first, InTray("PuzzleTray"));

		int _snacks = ProgressionManager.Instance.SelbevelSnacks;
		Solve();
		Assert.True(m_Game.GameEnded);
		AssertStars("Complete the easy puzzle", true, false, false);
		Assert.True(MysteryManager.Instance.CurrentMystery.CurrentLocation.IsStarUnlocked(0));
		// The finished picture has moved to its place: its top-left corner on the anchor.
		Assert.True(Vector2.Distance(new Vector2(-3.328f, 2.496f), m_Game.Pieces[0].GetSnapPointById(0).Position) < 0.01f);
		// A puzzle finds no snacks of its own: the result shows the total unchanged.
		Assert.Equal(_snacks.ToString(), Shown("ResultPopup/SnackPanel/Snacks"));
	}

	// Each replay after a win is the next difficulty, with more pieces; once the three stars are
	// won, the next finished picture reveals the snack box, which adds snacks.
	[Fact]
	public void EachReplayAfterAWinIsHarderAndWithAllStarsTheSnackBoxAddsSnacks()
	{
		Play(true);
		Solve();
		AssertStars("Complete the easy puzzle", true, false, false);
		Tap("ResultPopup/RestartButton");
		Started();
		Assert.Equal(MysteryUtility.eMinigameDifficulty.MEDIUM, m_Game.Loader.CurrentDifficulty);
		Assert.Equal(12, m_Game.Loader.NumberOfPieces);
		Solve();
		AssertStars("Complete the medium puzzle", true, true, false);
		Tap("ResultPopup/RestartButton");
		Started();
		Assert.Equal(MysteryUtility.eMinigameDifficulty.HARD, m_Game.Loader.CurrentDifficulty);
		Assert.Equal(20, m_Game.Loader.NumberOfPieces);
		Solve();
		AssertStars("Complete the hard puzzle", true, true, true);

		int _snacks = ProgressionManager.Instance.SelbevelSnacks;
		Tap("ResultPopup/RestartButton");
		Started();
		Solve();
		Assert.True(Until(() => IsOpen(WindowID.ID.SelbevelSnackBoxPopup), 5f), Launcher.Show());
		Tap("SelbevelSnackBoxPopup/BoxButton");
		Assert.Contains(ProgressionManager.Instance.SelbevelSnacks - _snacks, new[] { 25, 30, 35 });
	}

	// A piece joins its neighbour only with the corners closer than the snap distance (70 pixels:
	// 0.7 units); a piece dropped past the board's edge is put back on its edge.
	[Fact]
	public void APieceSnapsWithinTheSnapDistanceAndStaysOnTheBoard()
	{
		Play(true);
		Assert.Equal(0.7f, m_Game.Loader.SnapDistance, 3);
		(PuzzlePiece _piece, PuzzlePiece _neighbour) = Neighbours();
		GameObject _go = _piece.gameObject;
		Place(_piece, _neighbour, 0.75f);
		Assert.Contains(_piece, m_Game.Pieces);
		Place(_piece, _neighbour, 0.65f);
		Assert.DoesNotContain(_piece, m_Game.Pieces);
		Assert.Equal(_neighbour.transform, _go.transform.parent);

		DragBy(_neighbour.gameObject, new Vector3(20f, -20f, 0f));
		Assert.True(Vector2.Distance(new Vector2(5.5f, -4.5f), _neighbour.transform.position) < 0.01f);
	}

	// Easy until its star is won, then medium until the medium star is, then hard.
	[Fact]
	public void TheDifficultyFollowsTheStarsWonSoFar()
	{
		Play(true);
		Location _location = MysteryManager.Instance.CurrentMystery.CurrentLocation;
		foreach ((int[] _stars, MysteryUtility.eMinigameDifficulty _difficulty, int _rows) in new[] {
			(new[] { 0, 1, 1 }, MysteryUtility.eMinigameDifficulty.EASY, 2),
			(new[] { 1, 0, 1 }, MysteryUtility.eMinigameDifficulty.MEDIUM, 3),
			(new[] { 1, 1, 0 }, MysteryUtility.eMinigameDifficulty.HARD, 4) })
		{
			_stars.CopyTo(_location.m_Stars, 0);
			m_Game.Loader.LoadPuzzlePieces();
			Assert.Equal(_difficulty, m_Game.Loader.CurrentDifficulty);
			Assert.Equal(_rows, m_Game.Loader.Rows);
		}
	}
}
