// Replacement for Rewired (not served by NuGet): the enums the game names.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1
    }

    /// <summary>How an element map reads an axis: None for buttons, Normal for a whole axis, Split for one half.</summary>
    public enum AxisType
    {
        None = 0,
        Normal = 1,
        Split = 2
    }

    public enum AxisRange
    {
        Full = 0,
        Positive = 1,
        Negative = 2
    }

    public enum Pole
    {
        Positive = 0,
        Negative = 1
    }

    public enum InputActionType
    {
        Axis = 0,
        Button = 1
    }
}
