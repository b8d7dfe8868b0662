/*
 * Sends UI selection of a button to an event slot that other components register on. Pointer hover
 * selects the Button, so mouse hover and keyboard or gamepad navigation both end up in OnSelect.
 */
using IxvoTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSelectionController : MonoBehaviour, ISelectHandler, IPointerEnterHandler
{
	public IEventRegister<BaseEventData> OnSelectEvent => this._onSelectEvent;

	public void OnSelect(BaseEventData eventData)
	{
		this._onSelectEvent.Trigger(eventData);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Needs a Button on the same GameObject. Button.Select hands selection to the event
		// system, which then calls OnSelect on this object.
		base.gameObject.GetComponent<Button>().Select();
	}

	public EventSlot<BaseEventData> _onSelectEvent = new EventSlot<BaseEventData>();
}
