/*
 * Static helpers used across the game: layer assignment and node search over transform
 * hierarchies, projection of screen points onto the z = 0 plane, in-place shuffling and weighted
 * picks with UnityEngine.Random, angle and range math, touch raycaster toggling, a localized
 * no-internet popup, and language-code to web-tag mapping. Apart from the recursive ones calling
 * themselves, the methods are independent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Localization;
using DRAVATRO.UI;

public static class GenericFunctions
{
	// Languages BCP Tags
	// https://tools.ietf.org/html/bcp47
	// https://en.wikipedia.org/wiki/IETF_language_tag
	private static readonly Dictionary<LanguageCode, string> WEB_LANGUAGES = new Dictionary<LanguageCode, string>
    {
        { LanguageCode.EN, "en-US" },
        { LanguageCode.FR, "fr-FR" },
        { LanguageCode.IT, "it-IT" },
        { LanguageCode.ES, "es-MX" },
        { LanguageCode.CA, "es-ES" },
        { LanguageCode.DE, "de-DE" },
        { LanguageCode.PT, "pt-BR" },
        { LanguageCode.RU, "ru-RU" },
        { LanguageCode.PL, "pl-PL" },
        { LanguageCode.NL, "nl-NL" },
        { LanguageCode.JA, "ja-JP" }, 
        { LanguageCode.ZH, "zh-CN" }
    };

    /// <summary>
    /// Depth-first: sets this object's layer, then each child's subtree in child order.
    /// </summary>
    public static void SetLayerRecursively(this GameObject objectToLayerize, string layerName)
    {
        objectToLayerize.layer = LayerMask.NameToLayer(layerName);
        for (int i = 0; i < objectToLayerize.transform.childCount; i++)
        {
            SetLayerRecursively(objectToLayerize.transform.GetChild(i).gameObject, layerName);
        }
    }

    public static void SetLayerRecursively(GameObject objectToLayerize, int layer)
    {
        objectToLayerize.layer = layer;
        for (int i = 0; i < objectToLayerize.transform.childCount; i++)
        {
            SetLayerRecursively(objectToLayerize.transform.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Transforms a screen position into a world position
    /// </summary>
    /// <param name="i_ScreenPosition">Position in screen space</param>
    /// <returns>Position converison in world space</returns>
    public static Vector3 ScreenPosToWorldPos(Vector3 i_ScreenPosition)
    {
        Vector3 worldPos = Vector3.zero;
        float distance = 0;

        // Meets the main camera's ray with the plane z = 0 and returns the point at the distance
        // Raycast reports.
        Ray ray = Camera.main.ScreenPointToRay(i_ScreenPosition);
		Plane zPlane = new Plane(Vector3.back, Vector3.zero);
		zPlane.Raycast(ray, out distance);
		worldPos = ray.GetPoint(distance);

        return worldPos;
    }

    /// <summary>
    /// Shuffles the items of a list.
    /// </summary>
	/// <param name="list">List.</param>
    public static void Shuffle<T>(this IList<T> list)
    {
        // Fisher–Yates from the back: slot n swaps with a random index in [0, n], since the int
        // Random.Range excludes its maximum. For three items, n = 2 draws from 0..2, then n = 1
        // from 0..1.
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// Gets an element based on a probability from an input list.
    /// </summary>
    /// <returns>The element from an input list.</returns>
    /// <param name="i_List">Input list.</param>
    public static int GetRandomElementInProbabilityList(float[] i_List)
    {
        // Picks an index with chance proportional to its weight. For {1, 3} the total is 4; a draw
        // of 2.5 passes index 0 (running total 1) and stops at index 1 (running total 4). An empty
        // array gives -1.
        float total = i_List.Sum();

        float randomPoint = Random.Range(0f, total);

        float currentTotal = 0;
        for (int i = 0; i < i_List.Length; i++)
        {
            currentTotal += i_List[i];

            if (randomPoint <= currentTotal)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Inclusive at both ends: 4.5 is in range of goal 5 with range 0.5.
    /// </summary>
    public static bool InRange(this float i_Value, float i_Goal, float i_Range)
    {
        if (i_Value >= i_Goal - i_Range && i_Value <= i_Goal + i_Range)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Wraps by whole turns into [-180, 180]: 190 becomes -170, 540 becomes 180, and 180 and -180
    /// stay as they are.
    /// </summary>
    public static float ClampAngle(float i_Angle)
    {
        var finalAngle = i_Angle;

        while (finalAngle > 180)
        {
            finalAngle -= 360;
        }

        while (finalAngle < -180)
        {
            finalAngle += 360;
        }

        return finalAngle;
    }

    public static void ActivateAllTouches(bool i_Activate)
    {
        // Cameras without a Physics2DRaycaster are skipped.
        var cameras = Camera.allCameras;

        for (int i = 0; i < cameras.Length; ++i)
        {
            var raycast = cameras[i].GetComponent<UnityEngine.EventSystems.Physics2DRaycaster>();
            if (raycast != null)
            {
                raycast.enabled = i_Activate;
            }
        }
    }

    /// <summary>
    /// Returns the node itself on a name match, else the first match among descendants in child
    /// order, or null; once found, later siblings are not searched.
    /// </summary>
    public static Transform FindNode(Transform parentNode, string nodeName)
    {
        if (parentNode.name == nodeName) return parentNode;

        Transform ret = null;

        for (int i = 0; i < parentNode.childCount; i++)
        {
            if (ret == null)
            {
                ret = FindNode(parentNode.GetChild(i), nodeName);
            }
        }

        return ret;
    }

    public static void ShowNoInternetPopup()
    {
        // The window is added before it is fetched, and the texts are set only when the fetch
        // returns a popup.
        WindowManager.Instance.AddWindow(WindowID.ID.MessagePopup);
        var messagePopup = (MessagePopup)WindowManager.Instance.GetWindow(WindowID.ID.MessagePopup);
        if (messagePopup != null)
        {
            messagePopup.SetInfoPopup(LocalizationManager.Instance.GetString(LocID.id_NoInternet_Title), LocalizationManager.Instance.GetString(LocID.id_NoInternet_NotClosed));
        }
    }

	public static string GetWebLanguage(LanguageCode i_LanguageCode)
	{
        if (WEB_LANGUAGES.ContainsKey(i_LanguageCode))
            return WEB_LANGUAGES[i_LanguageCode];
        else
            return WEB_LANGUAGES[LanguageCode.EN];
	}
}
