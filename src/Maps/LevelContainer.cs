using UnityEngine;

namespace Maps
{
    /// <summary>
    /// Root of a map instance; units and projectiles are created under its two folders.
    /// </summary>
    public class LevelContainer : MonoBehaviour
    {
        public static Transform Entities;
        public static Transform Projectiles;

        [SerializeField] Transform entities;
        [SerializeField] Transform projectiles;

        void Awake()
        {
            Entities = entities;
            Projectiles = projectiles;
        }
    }
}
