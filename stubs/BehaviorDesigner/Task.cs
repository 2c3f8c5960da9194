// Stand-in for Behavior Designer: the task base classes the game's AI actions derive from.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        public GameObject gameObject;
        public Transform transform;
        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual void OnEnd() { }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Action : Task { }
}
