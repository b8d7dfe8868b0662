/*
 * Stacks UI groups in ordered layers and controls which groups accept input and which element
 * holds focus. Awake builds one layer instance per definition, in list order. TryAddGroup files a
 * group under its layer and hooks its show and close events. Showing re-parents the group, blocks
 * input on the layers behind it or on sibling groups, then moves focus; closing undoes the
 * blocking and restores the focus that was active when the group opened. While
 * _forceKeepFocusOnUIElement is set, Update reselects the last element whenever the selection is
 * lost.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UILayeredCanvas : MonoBehaviour
{
    [SerializeField]
    private List<UILayerDefinition> _layers;

    private List<UILayerInstance> _layersInstances;
    private List<ChangeFocusElementsInfo> _changedFocusElements;

    private GameObject _lastSelectedGameObject;
    private UIGroup _lastShowedGroup;
    /// <summary>
    /// Count of open groups: it goes up when a show finishes and down when a close starts, and
    /// focus records are keyed by it.
    /// </summary>
    private int _openGroupOrder;
    private bool _forceKeepFocusOnUIElement;

    private void Awake()
    {
        _layersInstances = new List<UILayerInstance>();
        _changedFocusElements = new List<ChangeFocusElementsInfo>();
        CreateLayersInstances();
    }

    private void Update()
    {
        if (_forceKeepFocusOnUIElement)
            ForceKeepFocusOnUiElement();
    }

    private void CreateLayersInstances()
    {
        for (int i = 0; i < _layers.Count; i++)
        {
            UILayerDefinition layerDefinition = _layers[i];

            // An existing child named after the definition is reused and moved to the definition's
            // index, so hierarchy order matches list order and later layers draw over earlier
            // ones.
            Transform layerInstance = transform.Find(_layers[i].name);
            GameObject uiLayerRectTransformGameObject;
            if (layerInstance != null)
            {
                uiLayerRectTransformGameObject = layerInstance.gameObject;
                layerInstance.SetSiblingIndex(i);
            }
            else
            {
                // Otherwise the prefab is instantiated and named after the definition, so a later
                // lookup by name finds it.
                uiLayerRectTransformGameObject = Instantiate(layerDefinition.LayerPrefab);
                uiLayerRectTransformGameObject.name = layerDefinition.name;
                uiLayerRectTransformGameObject.transform.SetParent(transform, false);
            }

            UILayerInstance uiLayerInstance = new UILayerInstance();
            uiLayerInstance.LayerDefinition = layerDefinition;
            uiLayerInstance.Groups = new List<UIGroup>();
            uiLayerInstance.RectTransform = uiLayerRectTransformGameObject.GetComponent<RectTransform>();
            // Later code sets CanvasGroup.interactable on layers, so each layer object needs a
            // CanvasGroup.
            uiLayerInstance.CanvasGroup = uiLayerRectTransformGameObject.GetComponent<CanvasGroup>();

            _layersInstances.Add(uiLayerInstance);
        }
    }

    public void TryAddGroup(UIGroup group)
    {
        UILayerInstance layerInstance;
        // A group whose layer is not among the definitions is logged as an error and left
        // unregistered.
        if (!TryGetLayerInstance(group.LayerDefinition, out layerInstance))
        {
            return;
        }
        layerInstance.Groups.Add(group);
        // Re-sorted by sibling index so that list position follows hierarchy order, which the
        // same-layer unblocking on close relies on.
        layerInstance.Groups = layerInstance.Groups.OrderBy(x => x.transform.GetSiblingIndex()).ToList();

        // Each set of three handlers shares one captured flag, which is set when its finish event
        // has run; the condition passed with each handler therefore turns true after one complete
        // show or close.
        bool finishedShow = false;

        group.OnStartShow.Register(uiGroup =>
        {
            OnStartShowGroup(uiGroup, layerInstance);
        }, () => finishedShow);

        group.BeforeOnFinishShow.Register(uiGroup =>
        {
            BeforeOnFinishShowGroup(uiGroup, layerInstance);
        }, () => finishedShow);

        group.OnFinishShow.Register(uiGroup =>
        {
            OnFinishShowGroup(uiGroup, layerInstance);
            finishedShow = true;
        }, () => finishedShow);

        bool finishedClose = false;

        group.OnStartClose.Register(uiGroup =>
        {
            OnStartCloseGroup(uiGroup, layerInstance);
        }, () => finishedClose);

        group.BeforeOnFinishClose.Register(uiGroup =>
        {
            BeforeFinishCloseGroup(uiGroup, layerInstance);
        }, () => finishedClose);

        group.OnFinishClose.Register(uiGroup =>
        {
            OnFinishCloseGroup(uiGroup, layerInstance);
            finishedClose = true;
        }, () => finishedClose);
    }

    #region ShowLogic

    private void OnStartShowGroup(UIGroup group, UILayerInstance layerInstance)
    {
        // Focus forcing is paused while the group transitions and resumes when the show finishes.
        _forceKeepFocusOnUIElement = false;

        InternalGroupLogic(group, layerInstance);

        ChangeGroupParentLogic(group, layerInstance);
        BlockInteractOnBackLayersLogic(group);
        BlockInteractOnOtherGroupsInSameLayerLogic(group, layerInstance);
    }

    private void BeforeOnFinishShowGroup(UIGroup group, UILayerInstance layerInstance)
    {
    }

    private void OnFinishShowGroup(UIGroup group, UILayerInstance layerInstance)
    {
        // Focus is handled before the counter and last group change, so the stored record pairs
        // the previous group and its focus with the count at that moment. Example: group A opens
        // and the count goes from 0 to 1; when B opens, A's focus is saved with order 1 and the
        // count becomes 2; closing B drops the count to 1, which finds A's record again.
        FocusElementLogic(group);

        _lastShowedGroup = group;
        _openGroupOrder++;
        _forceKeepFocusOnUIElement = true;
    }

    private bool TryGetLayerInstance(UILayerDefinition layerDefinition, out UILayerInstance layerInstance)
    {
        layerInstance = null;
        UILayerInstance result = _layersInstances.Find(x => x.LayerDefinition.Equals(layerDefinition));

        if (result == null)
        {
            Debug.LogError("Don't can find Layer info " + layerDefinition.name);
            return false;
        }

        layerInstance = result;
        return true;
    }

    private void InternalGroupLogic(UIGroup group, UILayerInstance uiLayerInstance)
    {
        if (group.ParentGroup == null)
        {
            return;
        }

        // The parent only takes the group if the parent is registered in the same layer.
        UIGroup parentGroup = uiLayerInstance.Groups.Find(x => x.Equals(group.ParentGroup));
        if (parentGroup == null)
        {
            return;
        }

        parentGroup.AddInternalGroup(group);
    }

    private void ChangeGroupParentLogic(UIGroup group, UILayerInstance uiLayerInstance)
    {
        RectTransform parent = group.ParentGroup == null ? uiLayerInstance.RectTransform : group.ParentGroup.RectTransform;

        // GoBack makes the group the first child, behind its siblings. Otherwise a non-negative
        // SiblingIndex applies unless GoAhead is set, and the remaining case only re-parents.
        if (group.UiSiblingConfig.GoBack)
        {
            group.transform.SetParent(parent, false);
            group.RectTransform.SetSiblingIndex(0);
            return;
        }

        if (!group.UiSiblingConfig.GoAhead && group.UiSiblingConfig.SiblingIndex > -1)
        {
            group.transform.SetParent(parent, false);
            group.RectTransform.SetSiblingIndex(group.UiSiblingConfig.SiblingIndex);
            return;
        }

        group.transform.SetParent(parent, false);
    }

    private void FocusElementLogic(UIGroup group)
    {
        if (!Application.isPlaying)
            return;

        if (_lastSelectedGameObject != null && _lastShowedGroup != null)
        {
            _changedFocusElements.Add(new ChangeFocusElementsInfo
            {
                Group = _lastShowedGroup,
                OpenGroupOrder = _openGroupOrder,
                FocusElement = _lastSelectedGameObject
            });
        }

        if (group.ChangeFocusOnShow)
        {
            // Clearing first forces the event system to select the target anew, even if it is
            // already selected.
            CustomEventSystem.EventSystem.SetSelectedGameObject(null);

            // With ChangeFocusOnShow off or no FocusComponent, _lastSelectedGameObject keeps its
            // old value, and forcing keeps that element selected.
            if (group.FocusComponent != null)
            {
                CustomEventSystem.EventSystem.SetSelectedGameObject(group.FocusComponent.gameObject);
                _lastSelectedGameObject = CustomEventSystem.EventSystem.currentSelectedGameObject;
            }
        }

        _forceKeepFocusOnUIElement = true;
    }

    private void BlockInteractOnBackLayersLogic(UIGroup group)
    {
        if (!group.BlockInteractOnBackLayers)
        {
            return;
        }

        int layerIndex = _layersInstances.FindIndex(x => x.LayerDefinition.Equals(group.LayerDefinition));

        if (layerIndex < 0)
        {
            Debug.LogError("Don't can find Layer info " + group.LayerDefinition.name);
            return;
        }

        // Index 0 is the backmost layer, so nothing lies behind it.
        if (layerIndex == 0)
            return;

        // Every layer below the group's layer becomes non-interactive, whatever groups those
        // layers hold.
        for (int i = 0; i < layerIndex; i++)
        {
            _layersInstances[i].CanvasGroup.interactable = false;
        }
    }

    private void BlockInteractOnOtherGroupsInSameLayerLogic(UIGroup group, UILayerInstance uiLayerInstance)
    {
        if (!group.BlockInteractOtherGroupsInSameLayer)
        {
            return;
        }

        for (int i = 0; i < uiLayerInstance.Groups.Count; i++)
        {
            UIGroup uiGroup = uiLayerInstance.Groups[i];
            // Groups are matched by Id; groups without a CanvasGroup are skipped.
            if (!group.Id.Equals(uiGroup.Id) && uiGroup.CanvasGroup != null)
            {
                uiGroup.CanvasGroup.interactable = false;
            }
        }
    }

    #endregion ShowLogic

    #region CloseLogic

    private void OnStartCloseGroup(UIGroup group, UILayerInstance layerInstance)
    {
        _forceKeepFocusOnUIElement = false;

        // Clearing the closing group here keeps a later show from recording it as the group to
        // return focus to.
        if (_lastShowedGroup != null && _lastShowedGroup.Id.Equals(group.Id))
        {
            _lastShowedGroup = null;
        }

        if (group.ChangeFocusOnShow && _lastSelectedGameObject != null)
        {
            _lastSelectedGameObject = null;
            CustomEventSystem.EventSystem.SetSelectedGameObject(null);
        }

        // Decremented at the start of the close, so FocusElementRemoveLogic sees the count from
        // before this group opened.
        _openGroupOrder--;
    }

    private void BeforeFinishCloseGroup(UIGroup group, UILayerInstance layerInstance)
    {
    }

    private void OnFinishCloseGroup(UIGroup group, UILayerInstance layerInstance)
    {
        // The group leaves the layer list first, so it no longer counts as a blocker in the checks
        // that follow.
        RemoveGroupFromLists(group, layerInstance);

        BlockInteractBackLayersRemoveLogic(group);
        BlockInteractOnOtherGroupsInSameLayerRemoveLogic(group, layerInstance);
        FocusElementRemoveLogic(group);

        _forceKeepFocusOnUIElement = true;
    }

    private void RemoveGroupFromLists(UIGroup group, UILayerInstance layerInstance)
    {
        layerInstance.Groups.Remove(group);
    }

    private void BlockInteractBackLayersRemoveLogic(UIGroup group)
    {
        if (!group.BlockInteractOnBackLayers)
        {
            return;
        }

        // Walks from the frontmost layer backward, enabling each layer until it reaches one that
        // still holds a blocking group; that layer is enabled too, and those behind it stay
        // blocked. Example: with four layers and a blocker left in layer 2, layers 3 and 2 are
        // enabled while 0 and 1 stay off.
        for (int i = _layersInstances.Count - 1; i >= 0; i--)
        {
            _layersInstances[i].CanvasGroup.interactable = true;

            if (CheckHasGroupThatBlockInteractOnBackLayer(_layersInstances[i]))
            {
                break;
            }
        }
    }

    private bool CheckHasGroupThatBlockInteractOnBackLayer(UILayerInstance layer)
    {
        return layer.Groups.Exists(x => x.BlockInteractOnBackLayers);
    }

    private void BlockInteractOnOtherGroupsInSameLayerRemoveLogic(UIGroup group, UILayerInstance uiLayerInstance)
    {
        if (!group.BlockInteractOtherGroupsInSameLayer)
        {
            return;
        }

        int index = GetIndexOfLastGroupThatBlockInteractOnOtherGroupsInSameLayer(uiLayerInstance);
        // Groups from the last remaining blocker onward become interactable and earlier ones do
        // not. For example, with four groups and the last blocker at index 2, groups 0 and 1 are
        // off and 2 and 3 are on. With no blocker left, all groups are enabled.
        if (index > -1)
        {
            for (int i = 0; i < uiLayerInstance.Groups.Count; i++)
            {
                uiLayerInstance.Groups[i].CanvasGroup.interactable = i >= index;
            }
        }
        else
        {
            for (int i = 0; i < uiLayerInstance.Groups.Count; i++)
            {
                uiLayerInstance.Groups[i].CanvasGroup.interactable = true;
            }
        }
    }

    private int GetIndexOfLastGroupThatBlockInteractOnOtherGroupsInSameLayer(UILayerInstance layer)
    {
        return layer.Groups.FindLastIndex(x => x.BlockInteractOtherGroupsInSameLayer);
    }

    private void FocusElementRemoveLogic(UIGroup group)
    {
        if (!Application.isPlaying)
            return;

        if (_changedFocusElements.Count > 0)
        {
            // Verifica se o próprio grupo foi armazendado com foca
            int index = _changedFocusElements.FindIndex(x => x.Group.Id.Equals(group.Id));
            // This drops the record of the closing group itself, which was stored when another
            // group opened over it.
            if (index > -1)
            {
                _changedFocusElements.RemoveAt(index);
            }

            // The record whose order equals the decremented count holds the focus that was active
            // when the closing group opened; it is restored and then removed.
            index = _changedFocusElements.FindIndex(x => x.OpenGroupOrder.Equals(_openGroupOrder));
            if (index > -1)
            {
                CustomEventSystem.EventSystem.SetSelectedGameObject(null);
                CustomEventSystem.EventSystem.SetSelectedGameObject(_changedFocusElements[index].FocusElement);

                _lastSelectedGameObject = CustomEventSystem.EventSystem.currentSelectedGameObject;
                _lastShowedGroup = _changedFocusElements[index].Group;
                _changedFocusElements.RemoveAt(index);
            }
        }
        else
        {
            _forceKeepFocusOnUIElement = false;
        }
    }

    #endregion CloseLogic

    /// <summary>
    /// Re-enables every layer, regardless of which blocking groups remain open.
    /// </summary>
    public void EnableLayersInteract()
    {
        for (int i = 0; i < _layersInstances.Count; i++)
        {
            _layersInstances[i].CanvasGroup.interactable = true;
        }
    }

    private void ForceKeepFocusOnUiElement()
    {
        if (Singleton<CustomEventSystem>.Instance == null)
            return;

        // If the user moves the selection to another element, that element becomes the one to
        // keep; if the selection is lost, the last kept element is selected again.
        if (CustomEventSystem.EventSystem.currentSelectedGameObject != null &&
            CustomEventSystem.EventSystem.currentSelectedGameObject != _lastSelectedGameObject)
        {
            _lastSelectedGameObject = CustomEventSystem.EventSystem.currentSelectedGameObject;
        }
        else if (CustomEventSystem.EventSystem.currentSelectedGameObject == null)
        {
            CustomEventSystem.EventSystem.SetSelectedGameObject(null);
            CustomEventSystem.EventSystem.SetSelectedGameObject(_lastSelectedGameObject);
        }
    }

    /// <summary>
    /// Focus to restore once the open-group count returns to OpenGroupOrder.
    /// </summary>
    public class ChangeFocusElementsInfo
    {
        public UIGroup Group;
        public int OpenGroupOrder;
        public GameObject FocusElement;
    }
}
