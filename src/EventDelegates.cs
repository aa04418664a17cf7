/*
 * Relays the EventSystem's begin-drag, drag and end-drag events for this UI object to three public
 * delegate fields, so other code can react to dragging by assigning callbacks instead of
 * implementing the interfaces.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 将NGUI中的拖动事件放到这里，通过IDragHandler来实现
/// </summary>
public class EventDelegates : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    public delegate void OnPointEvent(PointerEventData eventData);
    public OnPointEvent OnDragCallback;
    public OnPointEvent OnEndDragCallback;
    public OnPointEvent OnBeginDragCallback;
    #region MonoBehaviour function
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {

    }
    #endregion

    #region implement IDragHandler methods
    public void OnDrag(PointerEventData eventData)
    {
        // An unassigned callback makes its event a no-op; a field built with += runs every handler
        // in subscription order.
        if (OnDragCallback != null)
        {
            OnDragCallback(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnEndDragCallback != null)
        {
            OnEndDragCallback(eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (OnBeginDragCallback != null)
        {
            OnBeginDragCallback(eventData);
        }
    }
    #endregion
}
