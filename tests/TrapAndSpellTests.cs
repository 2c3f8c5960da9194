/*
 * Checks each trap, spell and special by spawning it with Game.Spawn or playing it through
 * Game.Run, then stepping PlayerLoop by seconds and reading HP, flags and card amounts. Scene.Set
 * writes named fields on a trap component, so timing cases can use fixed values.
 */
using System.Linq;
using Cards;
using Cores;
using Entities;
using Maps;
using Projectiles;
using Traps;
using UnityEngine;
using Xunit;

public class TrapAndSpellTests
{
    /// <summary>
    /// Searches the trap, special and spell lists in that order. First throws if the id is in none
    /// of them.
    /// </summary>
    static int Amount(string id) => CardPanel.Main.TrapCards.Concat(CardPanel.Main.SpecialsCards).Concat(CardPanel.Main.SpellCards).First(c => c.id == id).amount;

    [Fact]
    public void ExplosionDamagesItsAreaAfterTheDelayThenDies()
    {
        Game.Start();
        var trap = Game.Spawn("trap_001", 0, 5);
        var near = Game.Spawn("enemy_slime", 0, 5);
        var edge = Game.Spawn("enemy_slime", 2.5f, 5);
        var far = Game.Spawn("enemy_slime", 4, 5);
        // At 1.4 s the slime still has 120 HP. By 1.6 s the slimes at 0 and at 2.5 have each lost
        // 60 to 90, and the slime at 4 is untouched.
        PlayerLoop.Seconds(1.4f);
        Assert.Equal(120, near.CurrentHP);
        PlayerLoop.Seconds(0.2f);
        Assert.InRange(120 - near.CurrentHP, 60, 90);
        Assert.InRange(120 - edge.CurrentHP, 60, 90);
        Assert.Equal(120, far.CurrentHP);
        // Two projectiles remain in the container after the trap is gone, and trap_001 shows an
        // amount of 2.
        Assert.Equal(2, LevelContainer.Projectiles.childCount);
        Assert.False(trap);
        Assert.Equal(2, Amount("trap_001"));
    }

    [Fact]
    public void FireworksSpendOnlyWhatKillsAndDieWithAnEmptyPool()
    {
        Game.Start();
        var trap = Game.Spawn("trap_002", 0, 5);
        int Pool() => trap.GetComponentsInChildren<Projectile>(true).Length;
        var first = Enumerable.Range(0, 3).Select(i => Game.Spawn("enemy_slime", i - 1, 6)).ToList();
        // The first wave of three dies within 3 s, and the pool still holds 3 projectiles.
        PlayerLoop.Seconds(3);
        Assert.All(first, s => Assert.False(s));
        Assert.Equal(3, Pool());
        for (var i = 0; i < 3; i++) Game.Spawn("enemy_slime", i - 1, 6);
        // A second wave of three is also killed, after which the trap is gone.
        PlayerLoop.Seconds(3);
        Assert.Empty(Game.Units("enemy_slime"));
        Assert.False(trap);
        Assert.Equal(2, Amount("trap_002"));
    }

    [Fact]
    public void FootBindingRootsAndRebindsUntilItsCountRunsOut()
    {
        Game.Start();
        var trap = Game.Spawn("trap_003", 0, 5);
        var slime = Game.Spawn("enemy_slime", 0, 6.5f);
        // The slime, 1.5 above the trap, is rooted by 2.1 s and the label shows 5.
        PlayerLoop.Seconds(2.1f);
        var rooted = slime.transform.position;
        Assert.True(slime.IsMovePrevent);
        Assert.Equal("5", trap.labelTest.text);
        PlayerLoop.Seconds(5);
        Assert.Equal(rooted, slime.transform.position);
        // After 5 more seconds in place, it is bound again by 8.6 s and the label drops to 4.
        PlayerLoop.Seconds(1.5f);
        Assert.True(slime.IsMovePrevent);
        Assert.Equal("4", trap.labelTest.text);
        // By then the count is used up: the trap is gone and the slime can move.
        PlayerLoop.Seconds(33);
        Assert.False(trap);
        Assert.False(slime.IsMovePrevent);
        Assert.Equal(2, Amount("trap_003"));

        // Two bound at once: the trap lives until the later binding, which spent the last charge, ends.
        Game.Start();
        trap = Game.Spawn("trap_003", 0, 5);
        // Sets useTime to 2, so two bindings use up the count.
        Scene.Set(trap.GetComponent<Trap_FootBinding>(), "useTime", 2);
        var slimes = new[] { Game.Spawn("enemy_slime", 0, 6.5f), Game.Spawn("enemy_slime", 1, 6.5f) };
        PlayerLoop.Seconds(2.5f);
        Assert.All(slimes, s => Assert.True(s.IsMovePrevent));
        while (slimes.All(s => s.IsMovePrevent)) PlayerLoop.Frame();
        Assert.True(trap.IsAlive);
        PlayerLoop.Seconds(2);
        Assert.False(trap.IsAlive);
    }

    [Fact]
    public void HypnotizeSleepsByDayAndSendsOneTargetBackAtNight()
    {
        Game.Start();
        var trap = Game.Spawn("trap_004", -10, 0);
        var ready = trap.GetComponentsInChildren<Transform>(true).First(t => t.name == "ready").gameObject;
        var early = Game.Spawn("enemy_slime", -9, 0);
        // The stunned early slime is killed before night, so it does not count at night.
        early.stunSources.Add(this);
        PlayerLoop.Seconds(2);
        Assert.False(ready.activeSelf);
        Assert.False(early.IsHypnotizing);
        early.TakeDamage(1000);
        TDGame.Battle.StartNight();
        // Nothing is hypnotized 3.5 s into the night. By 8 s exactly one slime is, and over the
        // next second it walks toward lower x.
        PlayerLoop.Seconds(3.5f);
        Assert.False(ready.activeSelf);
        Assert.DoesNotContain(Game.Units("enemy_slime"), s => s.IsHypnotized);
        PlayerLoop.Seconds(4.5f);
        var hypnotized = Game.Units("enemy_slime").Where(s => s.IsHypnotized).ToList();
        Assert.Single(hypnotized);
        var x = hypnotized[0].transform.position.x;
        PlayerLoop.Seconds(1);
        Assert.True(hypnotized[0].transform.position.x < x);

        // A night event during a cooldown starts no second one: 4 s, then a hit at 5.25 s and the next at 11 s.
        Game.Start();
        trap = Game.Spawn("trap_004", -10, 0);
        // Both ends of each vector are equal, so the cooldown is fixed at 4 s and the detection
        // delay at 0.5 s.
        Scene.Set(trap.GetComponent<Trap_Hypnotize>(), "cooldown", new Vector2(4, 4));
        Scene.Set(trap.GetComponent<Trap_Hypnotize>(), "delayDetect", new Vector2(0.5f, 0.5f));
        foreach (var y in new[] { 0f, 1f }) Game.Spawn("enemy_slime", -9, y).stunSources.Add(this);
        TDGame.Battle.StartNight();
        PlayerLoop.Seconds(2.5f);
        // A second night event arrives during the cooldown, and after 6 s only one slime is
        // hypnotizing.
        TDGame.Battle.OnNight();
        PlayerLoop.Seconds(6);
        Assert.Single(Game.Units("enemy_slime"), s => s.IsHypnotizing);
    }

    [Fact]
    public void SpellsHitWhatStandsUnderTheIndicatorAndSpendTheCard()
    {
        Game.Start();
        var slimes = new[] { Game.Spawn("enemy_slime", -3, 3), Game.Spawn("enemy_slime", -5, 3) };
        var far = Game.Spawn("enemy_slime", 5, 3);
        var hero = Game.Spawn("hero_fish", 9, -4);
        hero.TakeDamage(400);
        // Pressing the right button during aiming cancels the cast, so the spell card keeps its
        // one copy.
        Game.Run("ui tab_Spell", "ui card_1", "ui command", "mouse -4 3", "down 1");
        Assert.Equal(1, Amount("spell_001"));
        Game.Run("ui card_1", "ui command", "mouse -4 3", "click 0");
        // Both slimes, one unit from the click, drop from 120 to 42 HP. The slime at (5, 3) is
        // untouched, and gold is 320.
        Assert.All(slimes, s => Assert.Equal(42, s.CurrentHP, 0.01f));
        Assert.Equal(120, far.CurrentHP);
        Assert.Equal(0, Amount("spell_001"));
        Assert.Equal(320, TDGame.Battle.Gold);
        Game.Run("ui card_2", "ui command", "mouse 9 -3.5", "click 0");
        // The hero, at 100 HP after the damage, heals by 250 to 350 HP, and gold drops by 60 to
        // 260.
        Assert.Equal(350, hero.CurrentHP);
        Assert.Equal(260, TDGame.Battle.Gold);
    }

    [Fact]
    public void SpecialShieldsAlliesByNightAndDropsThemByDayAndOnDeath()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", 2, 0);
        var away = Game.Spawn("hero_fish", 9, 3);
        var special = Game.Spawn("special_shield", 0, 3);
        var shieldBar = hero.heathBar.GetComponentsInChildren<Transform>(true).First(t => t.name == "shield_fill").gameObject;
        // The hero at distance 2 gets 60 shield. The hero at (9, 3) is 9 away from the special and
        // gets none.
        Assert.Equal(60, hero.Shield);
        Assert.Equal(0, away.Shield);
        Assert.True(shieldBar.activeSelf);
        // The shield takes all 50 damage, 60 down to 10, and HP stays at 500.
        hero.TakeDamage(50);
        Assert.Equal(10, hero.Shield);
        Assert.Equal(500, hero.CurrentHP);
        TDGame.Battle.StartNight();
        // At night the shield refills to 60.
        PlayerLoop.Frame();
        Assert.Equal(60, hero.Shield);
        PlayerLoop.Seconds(7);
        // Killing every monster ends the night, and with day the shields drop to 0 and the bar
        // hides.
        foreach (var monster in TDGame.Battle.Monsters.ToList()) monster.TakeDamage(1000);
        PlayerLoop.Frame();
        Assert.False(TDGame.Battle.IsNight);
        Assert.Equal(0, hero.Shield);
        Assert.False(shieldBar.activeSelf);
        TDGame.Battle.StartNight();
        PlayerLoop.Frame();
        Assert.Equal(60, hero.Shield);
        // When the special dies, the shield is gone within one frame.
        special.TakeDamage(1000);
        PlayerLoop.Frame();
        Assert.Equal(0, hero.Shield);
        Assert.Equal(2, Amount("special_shield"));
    }
}
