/*
 * A floating score label. `Configure` moves it to the score event's x and y, writes the delta into
 * the text and its shadow, styles both from the first config whose range holds the value, and puts
 * both renderers on `_layer`. If the timer is on, it destroys itself after `_delay` seconds.
 * `Awake` must have run first, and `_shadow` must be assigned.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[RequireComponent(typeof(TextMesh))]    
public class ScoreTextEffect : MonoBehaviour
{
    [SerializeField]
    protected float _delay = 1f;
    [SerializeField]
    protected List<ScoreTextConfig> _configs = new List<ScoreTextConfig>();
    protected TextMesh _textMesh;
    [SerializeField]
    protected bool _useTimer;
    
    //Correction value for color//font size
    [SerializeField]
    private int _fontSizeCorretion = 5;
    [SerializeField]
    protected int _layer;
    protected Renderer _render;

    [SerializeField]
    protected TextMesh _shadow;
    protected Renderer _shadowRender;

    protected void Awake()
    {
        _textMesh = GetComponent<TextMesh>();
        _render = _textMesh.GetComponent<Renderer>();
        _shadowRender = _shadow.GetComponent<Renderer>();
    }

    public void Configure(ScoreChangeEvent scoreEvent)
    {
        var pos = transform.position;
        // A null position becomes (0, 0), while the current z is kept.
        var trigger = scoreEvent.Position.GetValueOrDefault();
        pos.x = trigger.x;
        pos.y = trigger.y;
        transform.position = pos;

        ConfigureText(scoreEvent.DeltaValue);

        _render.sortingLayerID = _layer;
        _shadowRender.sortingLayerID = _layer;

        if (_useTimer)
        {
            Invoke(nameof(DestroyAfterTime), _delay);
        }
    }

    private void ConfigureText(long value)
    {
        _textMesh.text = value.ToString();
        _shadow.text = value.ToString();

        // With no matching range, the text keeps its existing size and color.
        var config = GetConfig(value);
        if (config == null)
        {
            return;
        }
        // Config sizes are scaled, so a size of 32 with the default correction of 5 gives 160.
        _textMesh.fontSize = config.FontSize * _fontSizeCorretion;
        _textMesh.color = config.Color;

        _shadow.fontSize = config.FontSize * _fontSizeCorretion;
        _shadow.color = config.Color;
    }

    private ScoreTextConfig GetConfig(long value)
    {
        // Configs are checked in list order, so with overlapping ranges the earlier one wins.
        return _configs.FirstOrDefault(x => x.ValueRange.Inside(value));
    }

    public void DestroyAfterTime()
    {
        DestroyTrigger();
    }

    public void DestroyTrigger()
    {
        Destroy(gameObject);
    }
}

[System.Serializable]
public class ScoreTextConfig
{
    public RangeValue ValueRange;
    public Color Color = Color.green;
    public int FontSize = 32;
}
