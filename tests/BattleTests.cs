using System.Collections.Generic;
using System.Linq;
using Cores;
using Entities;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class BattleTests
{
    static BattleProgress Battle => TDGame.Battle;

    static void KillMonsters(int keep = 0)
    {
        foreach (var monster in Battle.Monsters.Skip(keep).ToArray()) monster.TakeDamage(9999);
        PlayerLoop.Frames(2);
    }

    static void ClearNight()
    {
        Host.Run("ui night");
        Host.Run("seconds 7");
        KillMonsters();
    }

    [Fact]
    public void DayGivesGoldAndLightNightFadesAndEventsFollow()
    {
        Game.Start();
        var light = Scene.Root.GetComponentInChildren<Light2D>();
        var (days, nights) = (0, 0);
        Battle.OnDay += () => days++;
        Battle.OnNight += () => nights++;
        Assert.Equal((1, false, 400), (Battle.Day, Battle.IsNight, Battle.Gold));
        Host.Run("ui night");
        Host.Run("seconds 1.5");
        Assert.True(Battle.IsNight);
        Assert.Equal(0.625f, light.color.r, 2);
        Host.Run("seconds 1.5");
        Assert.Equal(new Color(0.25f, 0.3f, 0.55f), light.color);
        Host.Run("seconds 5");
        KillMonsters();
        Assert.Equal((2, false, 700, 1, 1), (Battle.Day, Battle.IsNight, Battle.Gold, days, nights));
        Host.Run("seconds 1.5");
        Assert.Equal(Color.white, light.color);
    }

    [Fact]
    public void WavesSpawnInTheirRegionsAfterTheirTime()
    {
        Game.Start();
        Host.Run("ui night");
        var start = Time.time;
        Assert.Equal(4, Battle.TotalMonstersThisTurn);
        var seen = new Dictionary<Entity, (Vector2 at, float time)>();
        for (var i = 0; i < 420; i++)
        {
            PlayerLoop.Frame();
            foreach (var m in Battle.Monsters) seen.TryAdd(m, (m.transform.position, Time.time - start));
        }
        var s = seen.Values.OrderBy(v => v.time).ToArray();
        Assert.Equal(4, s.Length);
        bool In(Vector2 at, float x) => Mathf.Abs(at.x - x) <= 1.55f && Mathf.Abs(at.y) <= 1.55f;
        Assert.True(In(s[0].at, -15) && In(s[1].at, -15) && In(s[2].at, 15) && In(s[3].at, 15));
        Assert.InRange(s[0].time, 2.15f, 2.4f);
        Assert.InRange(s[2].time, 2.3f, 3.1f);
        Assert.InRange(s[3].time, 6.15f, 6.4f);
    }

    [Fact]
    public void ClearedNightBringsNextDayLastDayOrLostTowerEndsBattle()
    {
        Game.Start();
        Host.Run("ui night");
        Host.Run("seconds 7");
        KillMonsters(1);
        Assert.True(Battle.IsNight);
        KillMonsters();
        Assert.Equal((2, false, true), (Battle.Day, Battle.IsNight, TDGame.InBattle));
        ClearNight();
        Assert.False(TDGame.InBattle);
        Game.Start();
        Battle.MainTower.TakeDamage(9999);
        PlayerLoop.Frames(2);
        Assert.False(TDGame.InBattle);
    }

    [Fact]
    public void ConfigChangesSyncLivingUnitsOfThatId()
    {
        Game.Start();
        var slime = Game.Spawn("enemy_slime", -8, 0);
        var bat = Game.Spawn("enemy_bat", 8, 0);
        try
        {
            Game.Run("config enemy_slime moveSpeed 3", "config enemy_slime atkRange 0,2.5", "config enemy_slime seekRange 7");
            Assert.Equal((3f, 1.5f), (slime.Agent.speed, bat.Agent.speed));
            Assert.Equal((2.5f, 7f), (slime.attackDetector.GetComponent<CircleCollider2D>().radius, slime.findingDetector.GetComponent<CircleCollider2D>().radius));
            Assert.Equal(4f, bat.findingDetector.GetComponent<CircleCollider2D>().radius);
        }
        finally { Game.Run("config enemy_slime moveSpeed 1", "config enemy_slime atkRange 0,1.2", "config enemy_slime seekRange 3"); }
    }
}
