using System.Linq;
using Cores;
using Entities;
using Maps;
using UnityEngine;

/// <summary>Shared steps of the tests: a fresh scene with level 1 loaded, and units put on the field.</summary>
static class Game
{
    public static void Start(bool load = true)
    {
        Scene.Build();
        if (load) Host.Run("load 1");
    }

    public static string Run(params string[] lines) => string.Concat(lines.Select(Host.Run));

    /// <summary>Spawns a unit as the spawn system does and lets it start.</summary>
    public static Entity Spawn(string id, float x, float y)
    {
        var entity = SpawnSystem.Main.Spawn(id, new Vector2(x, y)).GetAwaiter().GetResult();
        PlayerLoop.Frame();
        return entity;
    }

    public static Entity[] Units(string id) =>
        LevelContainer.Entities.GetComponentsInChildren<Entity>().Where(e => e.ID == id).ToArray();
}
