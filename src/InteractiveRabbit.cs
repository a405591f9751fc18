using UnityEngine;

/// <summary>
/// Attaches the rabbit bomb to an empty inside the main object. keeps the position
/// of the empty in the final prefab instead of using the one in the source prefab.
/// </summary>
public class InteractiveRabbit : MonoBehaviour
{
	void Start () 
    {
        // Looks up the anchor by name in the scene; if none exists, SetParent throws. The object
        // is moved to the empty's position when the parent changes.
        GameObject rabbitObject = GameObject.Find("RabbitTransform");
        transform.SetParent(rabbitObject.transform);
        transform.localPosition = Vector3.zero;
	}

}
