/*
 * Links mouse hover to the EventSystem selection so mouse and keyboard or gamepad share one focus.
 * Hovering selects the element, losing selection clears its pointer-hover state, and submitting
 * clears its pressed state. It can also take focus on Start or on demand.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))]
public class UISelectableMouseChangeFocusFix : MonoBehaviour, IPointerEnterHandler, IDeselectHandler, ISubmitHandler
{
    private Selectable _selectable;
    [SerializeField]
    private bool _forceFocusOnStart;

    private void Start()
    {
        _selectable = GetComponent<Selectable>();
        
        if(_forceFocusOnStart)
            CustomEventSystem.EventSystem.SetSelectedGameObject(this.gameObject);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_selectable.IsActive() || !_selectable.IsInteractable() || EventSystem.current == null)
            return;

        // Hover does not start a new selection while another selection change is still in
        // progress.
        if (!CustomEventSystem.EventSystem.alreadySelecting)
            CustomEventSystem.EventSystem.SetSelectedGameObject(gameObject);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (!_selectable.IsActive() || !_selectable.IsInteractable())
            return;

        // Clears the Selectable's hover highlight when focus moves away, so two elements never
        // look highlighted at once.
        _selectable.OnPointerExit(null);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if (!_selectable.IsActive() || !_selectable.IsInteractable())
            return;

        // A pointer-up is sent after submit so the element leaves its pressed look.
        _selectable.OnPointerUp(new PointerEventData(EventSystem.current));
    }

    public void ForceFocus()
    {
        // Clearing first makes the reselect take effect even when this object is already selected,
        // since SetSelectedGameObject ignores the object already selected.
        CustomEventSystem.EventSystem.SetSelectedGameObject(null);
        CustomEventSystem.EventSystem.SetSelectedGameObject(this.gameObject);
    }
}
