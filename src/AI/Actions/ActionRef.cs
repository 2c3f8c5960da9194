using BehaviorDesigner.Runtime.Tasks;

namespace AI.Actions
{
    /// <summary>
    /// Runs the action that LoadRef gives in its place; with none it fails.
    /// </summary>
    public abstract class ActionRef : EntityAction
    {
        EntityAction _ref;

        protected abstract EntityAction LoadRef();

        public override void OnAwake()
        {
            base.OnAwake();
            _ref = LoadRef();
            if (_ref == null) return;
            _ref.Self = Self;
            _ref.gameObject = gameObject;
            _ref.transform = transform;
            _ref.OnAwake();
        }

        public override void OnStart() => _ref?.OnStart();

        public override TaskStatus OnUpdate() => _ref?.OnUpdate() ?? TaskStatus.Failure;

        public override void OnEnd() => _ref?.OnEnd();
    }
}
