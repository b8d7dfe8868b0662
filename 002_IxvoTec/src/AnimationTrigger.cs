namespace IxvoTec
{
    /// <summary>
    /// Object that plays an animation and, when the animation event calls _Trigger, tells its
    /// listeners. The animation can remove it through DestroyThis.
    /// </summary>
    public class AnimationTrigger : WorldObject
    {
        private readonly EventSlot _onTrigger = new EventSlot();

        public IEventRegister OnTrigger => _onTrigger;

        public void _Trigger()
        {
            _onTrigger.Trigger();
        }
    }
}
