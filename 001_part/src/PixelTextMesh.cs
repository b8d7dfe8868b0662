using UnityEngine;

/// <summary>
/// A pop-up number or word in a pixel font, drawn by the text meshes of the object, such as a text
/// and its shadow.
/// </summary>
public class PixelTextMesh : MonoBehaviour
{
    [SerializeField] private TextMesh[] _textMeshes;

    private void Awake()
    {
        if (_textMeshes == null || _textMeshes.Length == 0)
            _textMeshes = GetComponentsInChildren<TextMesh>(true);
    }

    public void SetText(string text)
    {
        foreach (var textMesh in _textMeshes)
        {
            textMesh.text = text;
        }
    }

    public void SetFont(Font font)
    {
        foreach (var textMesh in _textMeshes)
        {
            textMesh.font = font;
        }
    }
}
