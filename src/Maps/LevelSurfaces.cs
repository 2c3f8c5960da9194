using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace Maps
{
    /// <summary>
    /// The walkable surfaces of a map; Load bakes them once the map is in place.
    /// </summary>
    public class LevelSurfaces : MonoBehaviour
    {
        static LevelSurfaces Current;

        [SerializeField] NavMeshSurface surface;

        void Awake()
        {
            Current = this;
        }

        public static UniTask Load()
        {
            if (Current) Current.surface.BuildNavMesh();
            return UniTask.CompletedTask;
        }
    }
}
