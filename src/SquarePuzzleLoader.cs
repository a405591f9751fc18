/*
 * Builds a plain grid puzzle. BuildPieces makes one quad per cell, rows going upward from the
 * bottom, each with a shared material and its own copy of the quad mesh whose UVs pick that cell
 * of the image. GenerateCollider adds a rectangular 2D collider from the unscaled quad bounds and
 * registers a PuzzlePiece, then GenerateSnapPoints adds four corner points with grid IDs before
 * the quad is scaled to cell size.
 */
using UnityEngine;

public class SquarePuzzleLoader : PuzzleLoader
{
	protected override void BuildPieces()
	{
		m_Material								= Resources.Load("Materials/PuzzleMat") as Material;
		m_Material.mainTexture					= m_Image;

		float pieceWidth						= IMAGE_WIDTH / m_NumberOfColumns;
		float pieceHeight						= IMAGE_HEIGHT / m_NumberOfRows;

		float textureHeight						= 0.125f;

		float uvWidth							= 1 / (float)m_NumberOfColumns;
		// Rows cover only the middle 75% of the texture height, starting at 0.125; with 4 rows
		// each spans 0.1875, so row 1 reads v from 0.3125 to 0.5.
		float uvHeight							= 1 / (float)m_NumberOfRows * 0.75f;

		Vector3 position						= Vector3.zero;
		// Starts at the center of the bottom left cell; x advances one cell per column and resets
		// for each row.
		position.x								= (-IMAGE_WIDTH + pieceWidth) / 2f;
		position.y								= (-IMAGE_HEIGHT + pieceHeight) / 2f;

		float xAux								= position.x;

		for (int row = 0; row < m_NumberOfRows; row++)
		{
			for (int col = 0; col < m_NumberOfColumns; col++)
			{
				GameObject pieceObject			= GameObject.CreatePrimitive(PrimitiveType.Quad);
				pieceObject.name				= "PuzzlePiece";
				pieceObject.transform.position	= position;
				pieceObject.GetComponent<Renderer>().material = m_Material;

				// The shared quad mesh is copied so changing UVs affects only this piece.
				Mesh modifiedMesh				= Object.Instantiate(pieceObject.GetComponent<MeshFilter>().sharedMesh);

				Vector2[] uv					= modifiedMesh.uv;
				uv[0]							= new Vector2(col * uvWidth, row * uvHeight + textureHeight);
				uv[3]							= new Vector2(col * uvWidth, (row + 1) * uvHeight + textureHeight);
				uv[1]							= new Vector2((col + 1) * uvWidth, (row + 1) * uvHeight + textureHeight);
				uv[2]							= new Vector2((col + 1) * uvWidth, row * uvHeight + textureHeight);
				modifiedMesh.uv					= uv;

				pieceObject.GetComponent<MeshFilter>().mesh = modifiedMesh;

				position.x						+= pieceWidth;

				// The collider and snap points are made while the quad is still unit size, so
				// their local points sit at plus or minus 0.5; the later scale stretches them
				// along with the mesh.
				GenerateCollider(pieceObject);
				GenerateSnapPoints(pieceObject, row, col);

				pieceObject.transform.localScale = new Vector3(pieceWidth * GLOBAL_PUZZLE_SCALE, pieceHeight * GLOBAL_PUZZLE_SCALE, 1);
			}

			position.y							+= pieceHeight;
			position.x							= xAux;
		}
	}

	protected override void GenerateSnapPoints(GameObject i_Piece, int i_RowNumber, int i_ColumnNumber)
	{
		PolygonCollider2D collider				= i_Piece.GetComponent<PolygonCollider2D>();

		SnapPoint spTopLeft						= CreateSnapPoint(i_Piece);
		// Rows run upward, so the top labelled IDs sit on the piece's lower edge and the bottom
		// labelled IDs on its upper edge. Row r's lower edge then shares IDs with row r-1's upper
		// edge; with 3 columns, row 1 column 0 lower left and row 0 column 0 upper left are both
		// 4.
		spTopLeft.transform.localPosition		= collider.points[3];
		spTopLeft.m_ID							= i_RowNumber * (m_NumberOfColumns + 1) + i_ColumnNumber;

		SnapPoint spTopRight					= CreateSnapPoint(i_Piece);
		spTopRight.transform.localPosition		= collider.points[2];
		spTopRight.m_ID							= spTopLeft.m_ID + 1;

		SnapPoint spBottomLeft					= CreateSnapPoint(i_Piece);
		spBottomLeft.transform.localPosition	= collider.points[0];
		spBottomLeft.m_ID						= spTopLeft.m_ID + (m_NumberOfColumns + 1);

		SnapPoint spBottomRight					= CreateSnapPoint(i_Piece);
		spBottomRight.transform.localPosition	= collider.points[1];
		spBottomRight.m_ID						= spBottomLeft.m_ID + 1;
	}

	protected override void GenerateCollider(GameObject i_Piece, int i_RowNumber = 0, int i_ColumnNumber = 0)
	{
		i_Piece.AddComponent<FingerInput>();

		Vector3 boundingBoxExtents				= i_Piece.GetComponent<Renderer>().bounds.extents;

		Object.DestroyImmediate(i_Piece.GetComponent<MeshCollider>());

		// Generate collider
		PolygonCollider2D collider				= i_Piece.AddComponent<PolygonCollider2D>();

		Vector2 topLeft							= new Vector2(-boundingBoxExtents.x	, boundingBoxExtents.y);
		Vector2 topRight						= new Vector2(boundingBoxExtents.x	, boundingBoxExtents.y);
		Vector2 bottomLeft						= new Vector2(-boundingBoxExtents.x	, -boundingBoxExtents.y);
		Vector2 bottomRight						= new Vector2(boundingBoxExtents.x	, -boundingBoxExtents.y);

		collider.SetPath(0, new Vector2[4] 
		{
			topLeft,
			topRight,
			bottomRight,
			bottomLeft
		});

		PuzzlePiece puzzlePiece					= i_Piece.AddComponent<PuzzlePiece>();
		m_PuzzlePieces.Add(puzzlePiece);
	}
}
