/*
 * Drives a started game through the command strings Game.Run accepts, such as "ui name", "mouse x
 * y", "click n" and "frames n", and checks the card panel, the placement preview and the battle
 * state that result. Every test begins with Game.Start, so CardPanel.Main, TDGame.Battle and the
 * scene UI are read fresh for each one. The helpers find objects by name under Scene.Root, and
 * they include inactive objects.
 */
using System.Linq;
using Cards;
using Cores;
using Entities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CardTests
{
    /// <summary>
    /// The true argument includes inactive objects, so hidden panels such as Tip can still be found
    /// and their activeSelf checked. First throws when no object has the name.
    /// </summary>
    static GameObject Ui(string name) => Scene.Root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    static GameObject Child(GameObject parent, string name) => parent.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    /// <summary>
    /// Returns "" when the Tip object is hidden, so an assertion of "" passes for a hidden tip and
    /// for an empty text alike.
    /// </summary>
    static string Tip => Ui("Tip").activeSelf ? Ui("TipText").GetComponent<TMP_Text>().text : "";
    /// <summary>
    /// Ids of the cards on the panel's current page, in display order.
    /// </summary>
    static string[] Shown => CardPanel.Main.DisplayCards.Select(c => c.id).ToArray();

    [Fact]
    public void TabsShowTheirCardsFiveToAPage()
    {
        Game.Start();
        var panel = CardPanel.Main;
        Game.Run("ui tab_Trap");
        // With four trap cards, all of them fit on page 1.
        Assert.Equal(new[] { "trap_001", "trap_002", "trap_003", "trap_004" }, Shown);
        Assert.True(Child(Ui("tab_Trap"), "Current").activeSelf);
        Assert.False(Child(Ui("tab_Hero"), "Current").activeSelf);
        // Appending a copy of the list makes eight trap cards, which needs two pages at five per
        // page. Switching tabs away and back refreshes the displayed page.
        panel.TrapCards.AddRange(panel.TrapCards.ToList());
        Game.Run("ui tab_Hero", "ui tab_Trap");
        // For eight cards, page 1 holds five and the label reads "1/2". Only next is interactable
        // on the first page.
        Assert.Equal(5, Shown.Length);
        Assert.Equal("1/2", Ui("Page").GetComponent<TMP_Text>().text);
        Assert.True(Ui("next").GetComponent<Button>().interactable);
        Assert.False(Ui("previous").GetComponent<Button>().interactable);
        Game.Run("ui next");
        // The list is trap_001..004 twice. Page 1 shows 001, 002, 003, 004 and 001, so page 2
        // shows the remaining 002, 003 and 004.
        Assert.Equal(new[] { "trap_002", "trap_003", "trap_004" }, Shown);
        // Only three cards fill page 2, so the fifth slot, card_4, is hidden.
        Assert.False(Ui("card_4").activeSelf);
        Assert.Equal("2/2", Ui("Page").GetComponent<TMP_Text>().text);
        Game.Run("ui next", "ui previous");
        // Pressing next on the last page and then previous is expected to leave currentPage at 1.
        Assert.Equal(1, panel.currentPage);
    }

    [Fact]
    public void SelectedCardShowsItsCommandAndPlacingSpendsCopyAndGold()
    {
        Game.Start();
        Game.Run("ui tab_Spell", "ui card_1");
        // The command label depends on the tab: a spell card reads "Cast" and a trap card reads
        // "Build".
        Assert.Equal("Cast", Ui("CommandText").GetComponent<TMP_Text>().text);
        Game.Run("ui tab_Trap", "ui card_2");
        Assert.Equal("Build", Ui("CommandText").GetComponent<TMP_Text>().text);
        Assert.True(Ui("command").activeSelf);
        // Gold is set to 100 and 10 is left after building, so trap_002 costs 90 in this setup.
        TDGame.Battle.Gold = 100;
        Game.Run("ui command", "mouse -6 0", "click 0");
        Assert.Equal(10, TDGame.Battle.Gold);
        var cards = CardPanel.Main.TrapCards;
        // The built card had one copy. Spending it makes amount 0, and the card becomes unusable.
        Assert.Equal(0, cards[1].amount);
        Assert.False(cards[1].CanUse);
        Assert.False(cards[0].CanUse);
        // Clicking card_1, which is unusable, leaves no card selected.
        Game.Run("ui card_1");
        Assert.Null(CardPanel.Main.SelectedCard);
    }

    [Fact]
    public void PlacingNeedsAFreeSpotAndLandsUnderThePreview()
    {
        Game.Start();
        var preview = Ui("Preview");
        // The spot at (0, 1) is not free, so the click gives the preview its red tint and creates
        // no tower.
        Game.Run("ui tab_Tower", "ui card_1", "ui command", "mouse 0 1", "click 0");
        Assert.Equal(new Color(1, 0.3f, 0.3f, 0.6f), preview.GetComponent<SpriteRenderer>().color);
        Assert.Empty(Game.Units("tower_archer"));
        // One frame lets the preview re-evaluate at the new mouse spot before its green tint is
        // checked.
        Game.Run("mouse 4 3", "frames 1");
        Assert.Equal(new Color(0.5f, 1, 0.5f, 0.6f), preview.GetComponent<SpriteRenderer>().color);
        Game.Run("click 0");
        var tower = Game.Units("tower_archer").Single();
        // The tower's model sits where the preview was. Its transform sits at (4, 2.5), half a
        // unit below the click at (4, 3).
        Assert.Equal(preview.transform.position, tower.model.position);
        Assert.Equal(new Vector3(4, 2.5f), tower.transform.position);
        // Places a monster card at (8, 3) and then starts the night.
        Game.Run("ui tab_Monster", "ui card_1", "ui command", "mouse 8 3", "click 0", "ui night");
        var summoned = Game.Units("enemy_slime").Single();
        Assert.True(summoned.IsSummoned);
        summoned.TakeDamage(1000);
        // Two frames let the death be processed. The summoned slime counts toward the turn's four
        // monsters but not toward the kills.
        Game.Run("frames 2");
        Assert.Equal(0, TDGame.Battle.TotalKilledMonstersThisTurn);
        Assert.Equal(4, TDGame.Battle.TotalMonstersThisTurn);
    }

    [Fact]
    public void MinionsJoinAHeroWithoutMinionsAndFollowIt()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", 4, 0);
        // A click at (-4, -4), far from the hero, places no minions, so minion placement needs a
        // hero nearby.
        Game.Run("ui tab_Minion", "ui card_3", "ui command", "mouse -4 -4", "click 0");
        Assert.Empty(Game.Units("minion_mage"));
        // Clicking near the hero at (4, 0) places minion_mage, which has 2 troops. Both mages take
        // that hero as Commander and stand within 3 of it.
        Game.Run("mouse 4 0.4", "click 0");
        var mages = Game.Units("minion_mage");
        Assert.Equal(2, mages.Length);
        Assert.All(mages, m => Assert.True(m.Commander == hero && Vector2.Distance(m.transform.position, hero.transform.position) <= 3));
        Game.Spawn("hero_fish", -8, 3);
        // The first hero already has minions. Clicking it again places no archers, and the placer
        // stays in progress.
        Game.Run("ui card_1", "ui command", "mouse 4 0.4", "click 0");
        Assert.Empty(Game.Units("minion_archer"));
        Assert.True(EntityPlacer.Main.InProgress);
        // Teleport moves the hero at once. Five seconds later, every mage is expected within 5 of
        // it.
        hero.Teleport(new Vector2(-6, 0));
        Game.Run("seconds 5");
        Assert.All(mages, m => Assert.True(Vector2.Distance(m.transform.position, hero.transform.position) < 5));
    }

    [Fact]
    public void HeroLimitAndNoHeroWithoutMinionsMakeTheirTabUnusable()
    {
        Game.Start();
        var panel = CardPanel.Main;
        // Caps heroes at 1 and adds a second copy of the hero card, so a hero card is still left
        // after one hero is placed.
        TDGame.Battle.MaxHeroesAmount = 1;
        panel.HeroCards.Add(new Card(panel.HeroCards[0].Config, EntityType.Hero));
        Game.Run("ui tab_Minion");
        // With no hero on the field, the Minion tab shows this tip and none of its cards can be
        // used.
        Assert.Equal("Let's summon the heroes first.", Tip);
        Assert.All(panel.DisplayCards, c => Assert.False(c.CanUse));
        // Placing one hero reaches the cap of 1, so the tip reports 1/1 and the second hero card
        // is unusable.
        Game.Run("ui tab_Hero", "ui card_1", "ui command", "mouse 4 0.5", "click 0", "frames 1");
        Assert.Equal("Reach maximum number of heroes (1/1).", Tip);
        Assert.False(panel.HeroCards[1].CanUse);
        // Placing minions on the only hero leaves no hero without minions, so the other minion
        // cards become unusable.
        Game.Run("ui tab_Minion", "ui card_1", "ui command", "mouse 4 0.4", "click 0");
        Assert.Equal("Need at least one hero without minions.", Tip);
        Assert.False(panel.MinionCards[1].CanUse);
        Game.Run("ui tab_Hero");
        // After the hero dies and two frames pass, the cap frees up: the second hero card is
        // usable again and the tip clears.
        Game.Units("hero_fish")[0].TakeDamage(1000);
        Game.Run("frames 2");
        Assert.True(panel.HeroCards[1].CanUse);
        Assert.Equal("", Tip);
    }

    [Fact]
    public void MoveButtonPutsTheEntityWhereClickedAndRightClickPutsItBack()
    {
        Game.Start();
        var tower = Game.Spawn("tower_archer", 4, 0);
        // Clicking at (4, 1) selects the tower standing at (4, 0). The move button then parks the
        // tower at (1000, 1000) and shows PreviewOld at its former spot (4, 0.5).
        Game.Run("mouse 4 1", "click 0", "ui move");
        Assert.Equal(new Vector3(1000, 1000), tower.transform.position);
        Assert.True(Ui("PreviewOld").activeSelf);
        Assert.Equal(new Vector3(4, 0.5f), Ui("PreviewOld").transform.position);
        Game.Run("mouse -5 -4", "click 0");
        // The tower lands half a unit below the click, the same offset that placement uses.
        Assert.Equal(new Vector3(-5, -4.5f), tower.transform.position);
        // A right-click during a move cancels it and leaves the tower where it last stood.
        Game.Run("ui move", "mouse 6 -3", "click 1");
        Assert.Equal(new Vector3(-5, -4.5f), tower.transform.position);
        Assert.False(EntityPlacer.Main.InProgress);
        // A right-click also ends card placement and hides the preview.
        Game.Run("ui tab_Hero", "ui card_1", "ui command", "click 1");
        Assert.False(EntityPlacer.Main.InProgress);
        Assert.False(Ui("Preview").activeSelf);
        var slime = Game.Spawn("enemy_slime", 6, 3);
        // Clicking empty ground hides the move button.
        Game.Run("mouse 0 0.3", "click 0");
        Assert.False(Ui("move").activeSelf);
        // A monster can be selected but gets no move button.
        Game.Run("mouse 6 3.3", "click 0");
        Assert.Same(slime, SelectHandler.Main.SelectedEntity);
        Assert.False(Ui("move").activeSelf);
        // Clicking the tower at its new spot selects it again and shows the move button.
        Game.Run("mouse -5 -4.2", "click 0");
        Assert.True(Ui("move").activeSelf);
    }

    [Fact]
    public void DeadUnitsGiveTheirCardsBack()
    {
        Game.Start();
        var panel = CardPanel.Main;
        // Places the hero, then a mage card with two troops onto that hero.
        Game.Run("ui card_1", "ui command", "mouse 4 0.5", "click 0", "ui tab_Minion", "ui card_3", "ui command", "mouse 4 0.4", "click 0");
        var mages = Game.Units("minion_mage");
        // With one of the two mages dead, the card is not given back yet.
        mages[0].TakeDamage(1000);
        Game.Run("frames 2");
        Assert.Equal(0, panel.MinionCards[2].amount);
        // Once both mages are dead, one copy of the card is returned.
        mages[1].TakeDamage(1000);
        Game.Run("frames 2");
        Assert.Equal(1, panel.MinionCards[2].amount);
        Assert.Equal(0, panel.HeroCards[0].amount);
        // The hero card comes back when its hero dies.
        Game.Units("hero_fish")[0].TakeDamage(1000);
        Game.Run("frames 2");
        Assert.Equal(1, panel.HeroCards[0].amount);
    }
}
