/*
 * Static helpers that cut a Rect into stacked rows or side-by-side columns.
 */
using UnityEngine;

public class EditorWindowHelper
{
	public static Rect[] SplitVertical(Rect i_Rect, int i_NbLines, float i_LineHeight)
	{
		Rect[] returnRect = new Rect[i_NbLines];
		for (int i = 0; i < i_NbLines; i++)
		{
			// Rows are spaced by their height plus 2; for example, height 16 gives y, y+18, y+36.
			returnRect[i] = new Rect(i_Rect.x, i_Rect.y +i* (i_LineHeight+2), i_Rect.width, i_LineHeight);
		}
		return returnRect;
	}

	/// <summary>
	/// Negative sizes mark auto columns that share the width left over after the fixed ones.
	/// Example: width 300 and sizes {100, -1, -1} give three columns of 100.
	/// </summary>
	public static Rect[] SplitHorizontal(Rect i_Rect, float[] i_Sizes)
	{
		int nbAuto = 0;
		float blockWidth = 0;
		for (int i = 0; i < i_Sizes.Length; i++)
		{
			if (i_Sizes[i] < 0)
				nbAuto++;
			else
				blockWidth += i_Sizes[i];
		}

		float currentX = i_Rect.x;
		Rect[] returnRect = new Rect[i_Sizes.Length];
		for (int i = 0; i < i_Sizes.Length; i++)
		{
			returnRect[i] = new Rect(i_Rect);
			returnRect[i].x = currentX;

			if (i_Sizes[i] < 0)
				returnRect[i].width = (i_Rect.width-blockWidth)/ nbAuto;
			else
				returnRect[i].width = i_Sizes[i];
			currentX += returnRect[i].width;
		}

		return returnRect;
	}

	public static Rect[] SplitHorizontalProportional(Rect i_Rect, float[] i_Proportions)
	{
		// Proportions become absolute widths, so no column is auto unless a proportion is
		// negative.
		return SplitHorizontal(i_Rect, GetProportionRect(i_Rect, i_Proportions));
	}

	public static float[] GetProportionRect(Rect box, float[] proportions)
	{
		float[] sizes = new float[proportions.Length];
		for (int i = 0; i < sizes.Length; i++)
			sizes[i] = box.width * proportions[i];

		return sizes;
	}
}
