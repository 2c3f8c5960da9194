/*
 * Checks unit combat and movement through their behavior trees: how often and how hard attacks
 * hit, volleys, leaps, knock-ups, minions following their commander, and aimed hero skills. Most
 * tests spawn units with Game.Spawn, stun targets through stunSources, and step PlayerLoop, while
 * hero skills are driven through Host.Mouse and Game.Run.
 */
using System.Collections.Generic;
using System.Linq;
using Abilities;
using AI;
using AI.Actions;
using Cards;
using Cores;
using Entities;
using UnityEngine;
using Xunit;

public class UnitTests
{
    /// <summary>
    /// The action the entity's behavior tree is running now.
    /// </summary>
    static EntityAction Current(Entity e) => e.GetComponent<EntityBehaviorTree>().Current;

    [Fact]
    public void MonstersHitTheMainTowerAndDefendersSeekAndHitMonsters()
    {
        Game.Start();
        var tower = TDGame.Battle.MainTower;
        // Seeded with (0, 1000), so the first hit is measured from the tower's full 1000 HP.
        var hits = new List<(float time, float hp)> { (0, 1000) };
        tower.OnHealthChanged += t => hits.Add((Time.time, t.CurrentHP));
        Game.Spawn("enemy_slime", 0, -6); // from below, where the tower's box starts at its foot
        PlayerLoop.Seconds(11);
        Assert.True(hits.Count >= 4);
        // Each hit takes 8 to 12. Gaps are checked from the second pair on, because the seed's
        // time of 0 is not a hit.
        for (var i = 1; i < hits.Count; i++) Assert.InRange(hits[i - 1].hp - hits[i].hp, 8, 12);
        for (var i = 2; i < hits.Count; i++) Assert.InRange(hits[i].time - hits[i - 1].time, 1, 1.9f);

        // Each defender, placed beside a stunned slime, must have damaged it within 2 s.
        foreach (var (id, x) in new[] { ("hero_fish", 5.5f), ("tower_archer", 3f), ("minion_archer", 4.5f) })
        {
            Game.Start();
            var slime = Game.Spawn("enemy_slime", 0, -5);
            slime.stunSources.Add(this);
            Game.Spawn(id, x, -5);
            PlayerLoop.Seconds(2);
            Assert.True(slime.CurrentHP < 120, id);
        }
    }

    [Fact]
    public void HeroFishVolleyHitsDifferentTargetsAndArcherVolleyFollowsRates()
    {
        Game.Start();
        var slimes = new[] { (-2f, -6f), (2f, -6f), (0f, -7f), (1f, -7f) }.Select(p => Game.Spawn("enemy_slime", p.Item1, p.Item2)).ToList();
        slimes.ForEach(s => s.stunSources.Add(this));
        Game.Spawn("hero_fish", 0, -4);
        PlayerLoop.Seconds(1);
        // The fish's volley damages three of the four slimes within 1 s.
        Assert.Equal(3, slimes.Count(s => s.CurrentHP < 120));

        var customs = CardsConfig.GetCard("minion_archer").customs; // passive_rate_2, passive_rate_3
        // The custom values are kept, and restored in finally, because the config objects are
        // shared across starts.
        var rates = customs.Select(c => c.value).ToArray();
        try
        {
            // In 1.2 s, rate_3 at 1 gives 3 hits, rate_2 at 1 gives 2, and both at 0 give 1.
            foreach (var (rate2, rate3, arrows) in new[] { (0f, 1f, 3), (1f, 0f, 2), (0f, 0f, 1) })
            {
                Game.Start();
                customs[0].value = rate2;
                customs[1].value = rate3;
                var slime = Game.Spawn("enemy_slime", 3, -4);
                slime.stunSources.Add(this);
                var hits = 0;
                slime.OnHealthChanged += _ => hits++;
                Game.Spawn("minion_archer", 0, -4);
                PlayerLoop.Seconds(1.2f);
                Assert.Equal(arrows, hits);
            }
        }
        finally
        {
            for (var i = 0; i < rates.Length; i++) customs[i].value = rates[i];
        }
    }

    [Fact]
    public void AssassinLeapsBehindOrInFrontNearItsCommanderAndAddsLostHealth()
    {
        // Behind the target when that lies within 5 of the commander, else in front; a stun that ends
        // the attack before the leap or the swing stops both.
        foreach (var (x, landing) in new (float, float?)[] { (3.5f, 4.5f), (4.2f, 3.2f), (3.5f, null), (2f, null) })
        {
            Game.Start();
            var hero = Game.Spawn("hero_fish", 0, -4);
            hero.stunSources.Add(this);
            SpawnSystem.Main.SpawnMinion("minion_assassin", 1, hero).Forget();
            var assassin = hero.minions[0];
            assassin.Teleport(new Vector2(1, -4));
            var slime = Game.Spawn("enemy_slime", x, -4);
            slime.stunSources.Add(this);
            // Leaves the slime at 70 HP, having lost 50.
            slime.TakeDamage(50);
            if (landing == null)
            {
                while (!assassin.IsAttacking) PlayerLoop.Frame();
                assassin.stunSources.Add(this);
            }
            // In the stunned cases, the expected x is where the assassin stood when it was
            // stunned.
            var at = landing ?? assassin.transform.position.x;
            PlayerLoop.Seconds(1.5f);
            Assert.InRange(assassin.transform.position.x, at - 0.1f, at + 0.1f);
            // A landed leap takes 20 to 25 from 70, leaving 45 to 50 HP. A stopped leap leaves 70.
            Assert.InRange(slime.CurrentHP, landing == null ? 70 : 70 - 20 - 5, landing == null ? 70 : 70 - 15 - 5);
        }
    }

    [Fact]
    public void MageKnocksUpWhenItsPassiveIsReadyThenCoolsDown()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", -6, -4);
        hero.stunSources.Add(this);
        SpawnSystem.Main.SpawnMinion("minion_mage", 1, hero).Forget();
        var mage = hero.minions[0];
        var passive = mage.GetComponent<MinionMage_Passive>();
        mage.Teleport(new Vector2(0, -4));
        var slime = Game.Spawn("enemy_slime", 3, -4);
        PlayerLoop.Seconds(0.6f);
        // Within 0.6 s the slime has lost 40 HP and is stunned.
        Assert.Equal(80, slime.CurrentHP);
        Assert.IsType<Stunned>(Current(slime));
        Assert.False(passive.KnockUpReady);
        // The passive is not ready again at 8.1 s but is ready by 8.6 s.
        PlayerLoop.Seconds(7.5f);
        Assert.False(passive.KnockUpReady);
        PlayerLoop.Seconds(0.5f);
        Assert.True(passive.KnockUpReady);
    }

    [Fact]
    public void MinionsFollowTheirCommanderAndADeadHeroFreesThemAndLeaves()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", 0, -4);
        SpawnSystem.Main.SpawnMinion("minion_archer", 2, hero).Forget();
        SpawnSystem.Main.SpawnMinion("minion_assassin", 1, hero).Forget();
        var minions = hero.minions.ToList();
        hero.Teleport(new Vector2(8, -4));
        PlayerLoop.Seconds(5);
        // Five seconds after the teleport, all minions are within 4.81 of the hero.
        Assert.All(minions, m => Assert.InRange(Vector2.Distance(m.transform.position, hero.transform.position), 0, 4.81f));

        var deaths = 0;
        hero.OnDeath += _ => deaths++;
        hero.TakeDamage(hero.MaxHP);
        // One frame after death, OnDeath has fired once, the hero is out of Heroes, and its
        // minions are Idle with no Commander. The object itself lasts about another second.
        PlayerLoop.Frame();
        Assert.Equal(1, deaths);
        Assert.DoesNotContain(hero, TDGame.Battle.Heroes);
        Assert.All(minions, m => Assert.Null(m.Commander));
        Assert.All(minions, m => Assert.IsType<Idle>(Current(m)));
        Assert.True(hero);
        PlayerLoop.Seconds(1.1f);
        Assert.False(hero);

        // A freed assassin leaps with nothing to bound it.
        minions[2].Teleport(new Vector2(-12, 4));
        var slime = Game.Spawn("enemy_slime", -9.5f, 4);
        slime.stunSources.Add(this);
        PlayerLoop.Seconds(1.5f);
        Assert.InRange(slime.CurrentHP, 100, 105);
    }

    [Fact]
    public void HeroSkillAimsACastThatHitsThePointOrIsCancelled()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", 0, -4);
        var slime = Game.Spawn("enemy_slime", 6, 4);
        Host.Mouse(new Vector2(0, -3.6f));
        // The click at (0, -3.6) selects the hero, and the skill button starts aiming with
        // CastSkill.
        Game.Run("click 0", "ui skill");
        Assert.True(hero.Skill.IsCasting);
        Assert.IsType<CastSkill>(Current(hero));
        Host.Mouse(slime.transform.position);
        Game.Run("click 0");
        Assert.False(hero.Skill.IsCasting);
        // The skill leaves the slime at 35% of 120, which is 42 HP.
        Assert.Equal(120 * 0.35f, slime.CurrentHP, 3);

        Host.Mouse(new Vector2(0, -3.6f));
        Game.Run("click 0", "ui skill");
        Assert.True(hero.Skill.IsCasting);
        Host.Mouse(slime.transform.position);
        // A right-click ends the aiming without a hit, so HP stays at 42.
        Game.Run("click 1");
        Assert.False(hero.Skill.IsCasting);
        Assert.Equal(120 * 0.35f, slime.CurrentHP, 3);
    }
}
