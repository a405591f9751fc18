using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(FingerInput))]
[RequireComponent(typeof(Collider2D))]
public class TouchBlocker : MonoBehaviour
{
    private void Start()
    {
        // RequireComponent guarantees FingerInput exists, so fi is never null here.
        FingerInput fi = GetComponent<FingerInput>();

        // Subscribing an empty handler to every gesture makes this collider consume touches so
        // they do not reach what lies behind it.
        fi.Down_Evt += OnTouch;
        fi.Tap_Evt += OnTouch;
        fi.Up_Evt += OnTouch;
        fi.BeginDrag_Evt += OnTouch;
        fi.Drag_Evt += OnTouch;
        fi.EndDrag_Evt += OnTouch;
        fi.Press_Evt += OnTouch;
    }

    private void Update()
    {
    }
    
    private void OnTouch(PointerEventData i_EventData)
    {
    }
}
