/*
 * Builds a masked grid puzzle. FetchAttributes takes the cutout texture and flip flags for the
 * current difficulty from the active puzzle data. BuildPieces flips the cutout if asked, then
 * makes one quad per cell under a scaled parent, showing the whole image through the cutout with a
 * mask color keyed to that cell. GenerateCollider adds a rectangular 2D collider and a
 * PuzzlePiece, RelocateImage centers that rectangle on the parent, and GenerateSnapPoints adds
 * corner points whose IDs neighbouring pieces share. ScramblePieces then scatters the pieces at
 * random.
 */
using UnityEngine;
using DRAVATRO.Audio;

public class RipPuzzleLoader : PuzzleLoader
{
		[SerializeField]
		Texture2D	m_Cutout;
		[SerializeField]
		bool		m_FlipX;
		[SerializeField]
		bool		m_FlipY;

		/// <summary>
		/// Per cell step of the mask color channels; column 3 gives red 0.1992.
		/// </summary>
		const float COLOR_INCREMENT = 0.0664f;

	protected override void FetchAttributes()
	{
			base.FetchAttributes ();
		
			// Nothing changes unless the current minigame data is puzzle data, and a difficulty
			// other than the three listed also keeps the serialized cutout and flags.
			if (DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery != null && DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null && 
				DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData is PuzzleMinigameData)
			{
					PuzzleMinigameData curPuzzleMinigameData = (PuzzleMinigameData)DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData;
		
						if (m_CurrentDifficulty == MysteryUtility.eMinigameDifficulty.EASY)
						{
							m_Cutout = Object.Instantiate(Resources.Load("Puzzle/Masks/" + curPuzzleMinigameData.Mask) as Texture2D);
							m_FlipX = curPuzzleMinigameData.FlipX;
							m_FlipY = curPuzzleMinigameData.FlipY;
						}
						else if (m_CurrentDifficulty == MysteryUtility.eMinigameDifficulty.MEDIUM)
						{
							m_Cutout = Object.Instantiate(Resources.Load("Puzzle/Masks/" + curPuzzleMinigameData.Mask_Medium) as Texture2D);
							m_FlipX = curPuzzleMinigameData.FlipX_Medium;
							m_FlipY = curPuzzleMinigameData.FlipY_Medium;
						}
						else if (m_CurrentDifficulty == MysteryUtility.eMinigameDifficulty.HARD)
						{
							m_Cutout = Object.Instantiate(Resources.Load("Puzzle/Masks/" + curPuzzleMinigameData.Mask_Hard) as Texture2D);
							m_FlipX = curPuzzleMinigameData.FlipX_Hard;
							m_FlipY = curPuzzleMinigameData.FlipY_Hard;
						}
			}
	}

		/// <summary>
		/// Returns a new texture mirrored left to right, pixel by pixel, and uploads it with Apply;
		/// the source texture is not written.
		/// </summary>
		Texture2D FlipTextureHorizontal(Texture2D i_Texture)
		{
        		Texture2D flippedTexture = new Texture2D(i_Texture.width, i_Texture.height);

        		int width = i_Texture.width;
        		int height = i_Texture.height;

        		for (int x = 0; x < width; x++)
				{
              			for (int y = 0; y < height; y++)
						{
                    			flippedTexture.SetPixel(width - x - 1, y, i_Texture.GetPixel(x, y));
        				}
				}

        		flippedTexture.Apply();

        		return flippedTexture;
		}

		/// <summary>
		/// Same as the horizontal flip but mirrors rows: pixel (x, y) goes to (x, height - y - 1).
		/// </summary>
		Texture2D FlipTextureVertical(Texture2D i_Texture)
		{
        		Texture2D flippedTexture = new Texture2D(i_Texture.width, i_Texture.height);

        		int width = i_Texture.width;
        		int height = i_Texture.height;

        		for (int x = 0; x < width; x++)
				{
              			for (int y = 0; y < height; y++)
						{
                   	 			flippedTexture.SetPixel(x, height - y - 1, i_Texture.GetPixel(x, y));
                		}
				}

        		flippedTexture.Apply();

        		return flippedTexture;
		}

		protected override void BuildPieces()
		{
				// The cutout is flipped once here, before any piece material is made, so every
				// piece receives the flipped mask.
				if (m_FlipX)
				{
						m_Cutout = FlipTextureHorizontal(m_Cutout);
				}
				if (m_FlipY)
				{
						m_Cutout = FlipTextureVertical(m_Cutout);
				}

				for (int row = 0; row < m_NumberOfRows; row++)
				{
						for (int col = 0; col < m_NumberOfColumns; col++)
						{								
								// Instantiate 3D mesh
								GameObject pieceObject				= GameObject.CreatePrimitive(PrimitiveType.Quad);
								// Each piece gets its own material instance so that its mask color
								// does not change the others.
								Material material					= Object.Instantiate(Resources.Load("Materials/PuzzleMask") as Material);
								material.mainTexture				= m_Image;
								material.SetTexture("_MaskTex", m_Cutout);

								float colCoord = col;
								float rowCoord = row;

								// When the mask is mirrored, the cell coordinate used for the
								// color is mirrored too, so the piece still matches its cell in
								// the flipped mask; with 4 columns and FlipX, column 0 takes the
								// color of column 3.
								if (m_FlipX)
								{
                						colCoord = m_NumberOfColumns - col - 1;
								}
								if (m_FlipY)
								{
                						rowCoord = m_NumberOfRows - row - 1;
								}

								material.SetColor	("_MaskColor", new Color(COLOR_INCREMENT * colCoord, COLOR_INCREMENT * rowCoord, 0f));
								pieceObject.GetComponent<Renderer>().material = material;

								// Instantiate setup parent
								GameObject pieceSetupParent			= new GameObject();
								pieceSetupParent.name					= "PuzzlePiece";
								pieceSetupParent.transform.localScale = new Vector3(6.656f, 6.656f, 1);

								// Parent 3D mesh
								pieceObject.transform.SetParent(pieceSetupParent.transform);
								pieceObject.transform.localScale	= Vector3.one;

								// setup animations
								Animator animator = pieceSetupParent.AddComponent<Animator>();
								animator.runtimeAnimatorController = Resources.Load("Puzzle/PuzzlePiece") as RuntimeAnimatorController;

								// Order matters: the collider must exist before RelocateImage
								// reads its bounds, and GenerateSnapPoints uses the offset that
								// RelocateImage sets.
								GenerateCollider(pieceSetupParent, row, col);

								// Relocate 2D image to center of bounding box
								RelocateImage(pieceSetupParent, pieceObject);

								GenerateSnapPoints(pieceSetupParent, row, col);
								pieceSetupParent.AddComponent<MoveTo>();
						}
				}
		}

	protected override void GenerateCollider(GameObject i_Piece, int i_RowNumber = 0, int i_ColumnNumber = 0)
	{
		i_Piece.AddComponent<FingerInput>();

		// Sizes are in the parent's local space: one image cell divided by the parent scale, times
		// the global puzzle scale. Row 0 sits at the top because the bottom edge counts rows from
		// the last one.
		float pieceWidth		= IMAGE_WIDTH / m_NumberOfColumns / i_Piece.transform.localScale.x * GLOBAL_PUZZLE_SCALE;
		float pieceHeight		= IMAGE_HEIGHT / m_NumberOfRows / i_Piece.transform.localScale.y * GLOBAL_PUZZLE_SCALE;
		float leftXCoord		= -IMAGE_WIDTH / 2f / i_Piece.transform.localScale.x * GLOBAL_PUZZLE_SCALE + i_ColumnNumber * pieceWidth;
		float bottomYCoord		= -IMAGE_HEIGHT / 2f / i_Piece.transform.localScale.y * GLOBAL_PUZZLE_SCALE + (m_NumberOfRows - 1 - i_RowNumber) * pieceHeight;

		// The primitive's 3D collider is removed so only the 2D polygon takes input.
		Object.DestroyImmediate(i_Piece.GetComponentInChildren<MeshCollider>());

		// Generate collider
		PolygonCollider2D collider		= i_Piece.AddComponent<PolygonCollider2D>();

		Vector2 topLeft					= new Vector2(leftXCoord, bottomYCoord + pieceHeight);
		Vector2 topRight				= new Vector2(leftXCoord + pieceWidth, bottomYCoord + pieceHeight);
		Vector2 bottomLeft				= new Vector2(leftXCoord, bottomYCoord);
		Vector2 bottomRight				= new Vector2(leftXCoord + pieceWidth, bottomYCoord);

		collider.SetPath(0, new Vector2[4] 
		{
			topLeft,
			topRight,
			bottomRight,
			bottomLeft
		});

		PuzzlePiece puzzlePiece	= i_Piece.AddComponent<PuzzlePiece>();
		m_PuzzlePieces.Add(puzzlePiece);
	}

	protected override void GenerateSnapPoints(GameObject i_Piece, int i_RowNumber, int i_ColumnNumber)
	{
		PolygonCollider2D collider = i_Piece.GetComponent<PolygonCollider2D>();

		SnapPoint spTopLeft				= CreateSnapPoint(i_Piece);
		// Each collider point is shifted by collider.offset, set in RelocateImage, so snap points
		// sit on the moved rectangle.
		spTopLeft.transform.localPosition = collider.points[0] + collider.offset;
		// Corner IDs number a (rows+1) by (columns+1) grid, so pieces that share a corner share an
		// ID; with 3 columns, row 1 column 2 gets 6, 7, 10 and 11, and its left neighbour's top
		// right is also 6.
		spTopLeft.m_ID					= i_RowNumber * (m_NumberOfColumns + 1) + i_ColumnNumber;

		SnapPoint spTopRight			= CreateSnapPoint(i_Piece);
		spTopRight.transform.localPosition = collider.points[1] + collider.offset;
		spTopRight.m_ID					= spTopLeft.m_ID + 1;

		SnapPoint spBottomLeft			= CreateSnapPoint(i_Piece);
		spBottomLeft.transform.localPosition = collider.points[3] + collider.offset;
		spBottomLeft.m_ID				= (i_RowNumber + 1) * (m_NumberOfColumns + 1) + i_ColumnNumber;

		SnapPoint spBottomRight			= CreateSnapPoint(i_Piece);
		spBottomRight.transform.localPosition = collider.points[2] + collider.offset;
		spBottomRight.m_ID				= spBottomLeft.m_ID + 1;
	}

	protected override void ScramblePieces()
	{
		for(int i = 0; i < m_PuzzlePieces.Count; ++i)
		{
				// Each piece goes to a random world spot with x from 1.664 to 3.328 and y from
				// -1.248 to 2.496, regardless of its cell.
				float posX = Random.Range(1.664f, 3.328f);
				float posY = Random.Range(-1.248f, 2.496f);

			m_PuzzlePieces[i].transform.position = new Vector3(posX, posY, 0);
		}
	}

	/// <summary>
	/// Moves the quad and the collider by the same offset so the piece's rectangle is centered on
	/// the parent's position; the world space difference is divided by the parent's x scale to turn
	/// it into local units.
	/// </summary>
	void RelocateImage(GameObject i_PuzzlePiece, GameObject i_Image)
	{
		PolygonCollider2D collider	= i_PuzzlePiece.GetComponent<PolygonCollider2D>();
		Vector3 offset				= i_PuzzlePiece.transform.position - collider.bounds.center;
		offset						/= i_PuzzlePiece.transform.localScale.x;

		i_Image.transform.localPosition = offset;
		collider.offset					= offset;
	}
}
