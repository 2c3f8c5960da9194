using System.Collections.Generic;
using UnityEngine;

namespace Spawns
{
    public enum RegionID
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// A box on the map where monsters of a wave appear.
    /// </summary>
    public class SpawnRegion : MonoBehaviour
    {
        public static readonly Dictionary<RegionID, SpawnRegion> Regions = new();

        public RegionID RegionID;
        [SerializeField] Vector2 size = new(3, 3);

        void Awake()
        {
            Regions[RegionID] = this;
        }

        void OnDestroy()
        {
            if (Regions.TryGetValue(RegionID, out var region) && region == this) Regions.Remove(RegionID);
        }

        /// <summary>
        /// Random points inside the box, one for each monster.
        /// </summary>
        public List<Vector2> GenPoints(int amount)
        {
            var points = new List<Vector2>();
            for (var i = 0; i < amount; i++)
            {
                var x = Random.Range(-size.x / 2, size.x / 2);
                var y = Random.Range(-size.y / 2, size.y / 2);
                points.Add((Vector2)transform.position + new Vector2(x, y));
            }
            return points;
        }
    }
}
