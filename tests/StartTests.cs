/*
 * Checks game start-up: card configs load once with the defaults for each type, level 1 comes up
 * with its map, battle and hero tab, and the "reload" and "unload" host commands tear the battle
 * down or rebuild it.
 */
using System.Collections.Generic;
using Cards;
using Cores;
using Cysharp.Threading.Tasks;
using Entities;
using Maps;
using Spawns;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsCardConfigsOnceWithTypeDefaults()
    {
        Game.Start(false);
        var configs = GameConfig.Entities;
        Game.Start(false);
        // Starting a second time keeps the same Entities instance, so the configs are loaded once.
        Assert.Same(configs, GameConfig.Entities);
        var slime = CardsConfig.GetCard("enemy_slime");
        // Slime values checked: cost 0, move speed 1, seek range 3 and a Ground agent.
        Assert.Equal((0, 1f, 3f, AgentType.Ground), (slime.cost, slime.moveSpeed, slime.seekRange, slime.agent));
        Assert.Equal(AttackType.Ranged, CardsConfig.GetCard("tower_archer").atkType);
        Assert.Equal((3, 2), (CardsConfig.GetCard("minion_archer").troops, CardsConfig.GetCard("minion_mage").troops));
        // An unknown card id throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => CardsConfig.GetCard("hero_none"));
    }

    [Fact]
    public void LoadLevel1ShowsMapBattleAndHeroTab()
    {
        Game.Start();
        Assert.True(LevelContainer.Entities);
        Assert.Equal(4, SpawnRegion.Regions.Count);
        Assert.True(TDGame.InBattle);
        Assert.IsType<Towers.MainTower>(TDGame.Battle.MainTower);
        Assert.True(CardPanel.Main.gameObject.activeSelf);
        Assert.Equal(EntityType.Hero, CardPanel.Main.CurrentTab);
        // Level 1 opens on the Hero tab, and the only card on it is hero_fish.
        Assert.Equal("hero_fish", Assert.Single(CardPanel.Main.DisplayCards).id);
    }

    [Fact]
    public void UnloadEndsBattleAndReloadLoadsLevel1Again()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", 2, 2);
        var battle = TDGame.Battle;
        // Reload destroys the spawned hero, so the Unity bool check on it is false, and builds a
        // new battle with a main tower.
        Host.Run("reload");
        Assert.False(hero);
        Assert.NotSame(battle, TDGame.Battle);
        Assert.True(TDGame.InBattle);
        Assert.True(TDGame.Battle.MainTower);
        var ended = 0;
        System.Action onEnd = () => ended++;
        // The handler is taken off in finally, so the counter does not survive into other tests.
        TDGame.OnBattleEnd += onEnd;
        try
        {
            // A 5-second battle delay that is still pending when the battle unloads ends up
            // Canceled, and OnBattleEnd fires once.
            var wait = BattleTask.Delay(5);
            var tower = TDGame.Battle.MainTower;
            Host.Run("unload");
            Assert.Equal((false, 1, UniTaskStatus.Canceled), (TDGame.InBattle, ended, wait.Status));
            Assert.False(tower);
            Assert.False(LevelContainer.Entities);
            Assert.Empty(SpawnRegion.Regions);
        }
        finally { TDGame.OnBattleEnd -= onEnd; }
    }
}
