/*
 * On start, attaches one empty handler to seven pointer events of the required FingerInput. As a
 * result, presses, taps, drags and releases on this object's collider trigger no action in this
 * component.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(FingerInput))]
[RequireComponent(typeof(Collider2D))]
public class TouchBlocker : MonoBehaviour
{
    private void Start()
    {
        // RequireComponent guarantees FingerInput exists, so fingerInput is never null here.
        FingerInput fingerInput = GetComponent<FingerInput>();

        // These subscriptions are never removed and last as long as the FingerInput instance does.
        fingerInput.Down_Evt += OnTouch;
        fingerInput.Tap_Evt += OnTouch;
        fingerInput.Up_Evt += OnTouch;
        fingerInput.BeginDrag_Evt += OnTouch;
        fingerInput.Drag_Evt += OnTouch;
        fingerInput.EndDrag_Evt += OnTouch;
        fingerInput.Press_Evt += OnTouch;
    }

    private void Update()
    {
    }
    
    private void OnTouch(PointerEventData i_EventData)
    {
    }
}
