/*
 * Serializable record tying a layer definition to its canvas group, rect transform and groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UILayerInstance
{
    public UILayerDefinition LayerDefinition;
    public CanvasGroup CanvasGroup;
    public RectTransform RectTransform;
    public List<UIGroup> Groups = new List<UIGroup>();
}
