/*
 * Checks the rules the jobs rest on by spawning entities directly and stepping PlayerLoop one
 * frame at a time. Adding the test object to stunSources holds units still, so detector contents
 * and damage can be read while nothing moves.
 */
using AI;
using AI.Actions;
using Entities;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: whom detectors keep, damage and death, and which branch of a unit's tree wins.</summary>
public class RulesTests
{
    [Fact]
    public void DetectorsKeepOnlyLivingEnemiesWithHealth()
    {
        Game.Start();
        var slime = Game.Spawn("enemy_slime", 0, -6);
        // A stunned slime stays put and acts as a fixed target for the detectors.
        slime.stunSources.Add(this);
        var bat = Game.Spawn("enemy_bat", 0.5f, -6);
        bat.stunSources.Add(this);
        var trap = Game.Spawn("trap_003", 1, -6);
        var hero = Game.Spawn("hero_fish", 2, -6);
        hero.stunSources.Add(this);
        PlayerLoop.Frame();
        // The slime's finding detector holds only the hero. The bat is on its side, and the trap
        // is kept out.
        Assert.Equal(new[] { hero }, slime.findingDetector.targets);
        Assert.DoesNotContain(trap, slime.findingDetector.targets);
        // The hero's attack detector holds both monsters.
        Assert.Equal(2, hero.attackDetector.targets.Count);
        slime.TakeDamage(1000);
        PlayerLoop.Frame();
        // The dead slime drops out of the detector within one frame.
        Assert.Equal(new[] { bat }, hero.attackDetector.targets);
    }

    [Fact]
    public void ShieldTakesDamageFirstAndTheDeadTakeNoMore()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", 0, -6);
        hero.Shield = 30;
        hero.TakeDamage(50);
        // The 30 points of shield absorb 30 of the 50 damage, and the other 20 come off 500 HP,
        // leaving 480.
        Assert.Equal((0f, 480f), (hero.Shield, hero.CurrentHP));
        // HealPercent(1) restores the full 500 HP.
        hero.HealPercent(1);
        Assert.Equal(500, hero.CurrentHP);
        hero.TakeDamage(600);
        Assert.False(hero.IsAlive);
        // A dead unit gets no heal, and the next frame its tree runs Die.
        hero.HealPercent(1);
        Assert.Equal(0, hero.CurrentHP);
        PlayerLoop.Frame();
        Assert.IsType<Die>(hero.GetComponent<EntityBehaviorTree>().Current);
    }

    [Fact]
    public void StunBeatsAttackAndARootedUnitDoesNotWalk()
    {
        Game.Start();
        var slime = Game.Spawn("enemy_slime", 0, -6);
        // Prevent-move is keyed by the source object, and RemovePreventMove takes it off with the
        // same key.
        slime.AddPreventMove(this);
        PlayerLoop.Frame();
        var rooted = slime.transform.position;
        PlayerLoop.Seconds(1);
        Assert.Equal(rooted, slime.transform.position);
        // While rooted, the slime's tree picks Idle. Once freed, it picks MoveToMainTower.
        Assert.IsType<Idle>(slime.GetComponent<EntityBehaviorTree>().Current);
        slime.RemovePreventMove(this);
        PlayerLoop.Frame();
        Assert.IsType<MoveToMainTower>(slime.GetComponent<EntityBehaviorTree>().Current);

        var hero = Game.Spawn("hero_fish", 0, -3);
        // Three frames are enough for the hero to start attacking the slime.
        PlayerLoop.Frames(3);
        Assert.True(hero.IsAttacking);
        hero.stunSources.Add(this);
        PlayerLoop.Frame();
        Assert.IsType<Stunned>(hero.GetComponent<EntityBehaviorTree>().Current);
        Assert.False(hero.IsAttacking);
        // The stun ends the attack but keeps the attack cooldown running.
        Assert.True(hero.IsAttackCooldown);
    }
}
