/*
 * Serializable sibling-order settings; SiblingIndex defaults to -1, GoAhead to true.
 */
using System;

[Serializable]
public class UIGroupLayerSiblingsConfig
{
    public bool GoBack;
    public bool GoAhead = true;
    public int SiblingIndex = -1;
}
