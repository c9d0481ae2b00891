/*
 * Declares a transition keyed by an integer signal and validated against an EventRegister.
 */
namespace bbHsmFrameworkInternals
{
    public interface IStateTransition
    {
        int Signal { get; }

        bool Validate(EventRegister handle);
    }
}
