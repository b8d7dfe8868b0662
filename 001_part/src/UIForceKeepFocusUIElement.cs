/*
 * Keeps a UI element selected when the EventSystem's selection turns null, for example after a
 * click on empty space. It remembers the last non-null selection each frame and reselects it
 * whenever the current selection is null.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIForceKeepFocusUIElement : MonoBehaviour
{
    [SerializeField]
    private bool _forceKeepFocusOnUIElement = true;

    private GameObject _lastSelectedGameObject;
    private EventSystem _uiEventSystem;

    /// <summary>
    /// Waits half a second before finding the EventSystem; until then Update does nothing, because
    /// _uiEventSystem is still null.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);

        _uiEventSystem = FindObjectOfType<EventSystem>();

        if (_uiEventSystem == null)
            yield break;

        _lastSelectedGameObject = _uiEventSystem.currentSelectedGameObject;
    }

    private void Update()
    {
        if (_uiEventSystem == null)
            return;

        // When the flag is off, the selection is neither tracked nor restored.
        if (_forceKeepFocusOnUIElement)
        {
            if (_uiEventSystem.currentSelectedGameObject != null && _lastSelectedGameObject != _uiEventSystem.currentSelectedGameObject)
                _lastSelectedGameObject = _uiEventSystem.currentSelectedGameObject;

            ForceKeepFocusOnUiElement();
        }
    }

    /// <summary>
    /// A newly selected object becomes the remembered one; a null selection is replaced by the
    /// remembered object.
    /// </summary>
    private void ForceKeepFocusOnUiElement()
    {
        if (_uiEventSystem == null)
            return;

        if (_uiEventSystem.currentSelectedGameObject != null && _uiEventSystem.currentSelectedGameObject != _lastSelectedGameObject)
        {
            _lastSelectedGameObject = _uiEventSystem.currentSelectedGameObject;
            return;
        }

        if (_uiEventSystem.currentSelectedGameObject == null)
            _uiEventSystem.SetSelectedGameObject(_lastSelectedGameObject);
    }
}
