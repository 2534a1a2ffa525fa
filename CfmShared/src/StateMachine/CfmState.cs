/*
 * Wraps a state tag so a controller can look states up by it.
 */
namespace CfmShared.StateMachine
{
    public class CfmState<TStateTag>
    {
        public CfmState(TStateTag stateTag)
        {
            StateTag = stateTag;
        }

        public TStateTag StateTag { get; private set; }
    }
}
