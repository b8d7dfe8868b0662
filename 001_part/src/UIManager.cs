using System.Collections.Generic;

/// <summary>
/// Entry point of the layered UI: each group is added to the UILayeredCanvas of its definition,
/// which is created from the definition's prefab the first time it is needed.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    private readonly Dictionary<UILayeredCanvasDefinition, UILayeredCanvas> _layeredCanvases =
        new Dictionary<UILayeredCanvasDefinition, UILayeredCanvas>();

    public void RegisterUIGroupOnLayer(UIGroup group)
    {
        UILayeredCanvas layeredCanvas;
        // A canvas destroyed with its scene is replaced by a new one.
        if (!_layeredCanvases.TryGetValue(group.LayeredCanvasDefinition, out layeredCanvas) || layeredCanvas == null)
        {
            layeredCanvas = Instantiate(group.LayeredCanvasDefinition.LayeredCanvasPrefab);
            layeredCanvas.name = group.LayeredCanvasDefinition.name;
            _layeredCanvases[group.LayeredCanvasDefinition] = layeredCanvas;
        }

        layeredCanvas.TryAddGroup(group);
    }
}
