/*
 * Deep history marker for a target state. Activating it first restores the target's deep history,
 * then activates the target within its parent regions. It takes its depth and scope context from
 * the target, and its qualified name is the target's name followed by H*, as in Game.Play.H*.
 */
namespace bbHsmFrameworkInternals
{
    public class StateDeepHistory : PseudoState
    {
        private State _targetState;

        public StateDeepHistory(State targetState)
            : base()
        {
            Active = false;
            Name = "H*";
            QualifiedName = Name;
            _targetState = targetState;
            if (_targetState != null)
            {
                QualifiedName = _targetState.QualifiedName + '.' + QualifiedName;
            }
        }

        public override int Depth
        {
            get
            {
                return _targetState.Depth;
            }
        }

        public override State ScopeTargetContext
        {
            get
            {
                return _targetState;
            }
        }

        public override void ApplyActivation(EventRegister eventRegister)
        {
            _targetState.ActivateDeepHistory(eventRegister);
            _targetState.ActivateInParentRegions(eventRegister);
        }
    }
}
