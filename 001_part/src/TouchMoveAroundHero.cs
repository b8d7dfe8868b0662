/*
 * Relays drags on a UI area to the hero once Configure links OnMove to the hero's TryMove. Each
 * drag sends the pointer's world position with z dropped, not a direction or an offset, and
 * nothing is sent while no hero is assigned.
 */
using IxvoTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class TouchMoveAroundHero : MonoBehaviour {

	private bool isInputPointerDown;
	private Vector2 _executeOffset;
	private Vector2 _currentDelta;

	[SerializeField]
	private HeroController _hero;

	#region EVENTS
	public EventSlot<Vector2> OnMove = new EventSlot<Vector2>();
	#endregion

	public void Configure() {
		OnMove.Register(speed => {
			_hero.TryMove.Trigger(speed);
		});
	}

	public void OnDrag(BaseEventData e) {
		if (_hero == null) {
			return;
		}
		var pointerEventData = (PointerEventData)e;
		Vector3 pos = Camera.main.ScreenToWorldPoint(pointerEventData.position);
		pos.z = 0;
		OnMove.Trigger((Vector2)pos);
	}

	public void OnUp(BaseEventData e) {
	}
}
