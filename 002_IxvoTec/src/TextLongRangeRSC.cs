/*
 * Shows a RangeLongReactiveScriptable's value using the base prefix, value and suffix formatting.
 */
using UniRx;
using UnityEngine;

public class TextLongRangeRSC : TextToRSC<RangeLongReactiveScriptable, LongReactiveProperty, long>
{
}
