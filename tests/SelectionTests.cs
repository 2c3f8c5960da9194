/*
 * Checks entity selection by click or number key, the range rings and action buttons shown for the
 * selection, right-click move orders, camera pan and zoom, and health bars. Input goes through
 * Game.Run command strings, and the state is read from SelectHandler.Main, TDGame.MainCamera and
 * UI objects found by name under Scene.Root.
 */
using System.Linq;
using Cores;
using Entities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectionTests
{
    static GameObject Ui(string name) => Scene.Root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
    static Entity Selected => SelectHandler.Main.SelectedEntity;
    /// <summary>
    /// The radius is the distance of the LineRenderer's first point from its local origin.
    /// </summary>
    static float Radius(GameObject range) => range.GetComponent<LineRenderer>().GetPosition(0).magnitude;

    [Fact]
    public void ClickOrKeySelectsAndShowsRangesRingAndActions()
    {
        Game.Start();
        GameObject range = Ui("AttackRange"), min = Ui("AttackMinRange"), safe = Ui("SafeRange"), ring = Ui("SelectedSignal");
        var tower = Game.Spawn("tower_archer", -5, -3);
        // Alpha1 with no hero on the field leaves nothing selected. The click at (-5, -2) then
        // selects the tower.
        Game.Run("key Alpha1", "mouse -5 -2", "click 0");
        Assert.Same(tower, Selected);
        // The archer tower shows range 5 and minimum range 1, compared to 3 decimals.
        Assert.Equal(5, Radius(range), 3);
        Assert.Equal(1, Radius(min), 3);
        // The selection ring is reparented onto the selected entity.
        Assert.Same(tower.transform, ring.transform.parent);
        Assert.True(Ui("EntityActions").activeSelf && !Ui("skill").activeSelf);
        var hero = Game.Spawn("hero_fish", 4, 0);
        // Waits for SpawnMinion to finish, so the minion exists before the keys are pressed.
        SpawnSystem.Main.SpawnMinion("minion_archer", 1, hero).GetAwaiter().GetResult();
        // Alpha2 with a single hero changes nothing, and clicking the actions panel keeps the
        // selection.
        Game.Run("key Alpha2", "ui EntityActions");
        Assert.Same(tower, Selected);
        Game.Run("key Alpha1");
        // Alpha1 selects the first hero. A hero shows no minimum range but does show a safe range
        // and the skill button.
        Assert.Same(hero, Selected);
        Assert.False(min.activeSelf);
        Assert.Same(hero.transform, safe.transform.parent);
        Assert.True(Ui("skill").activeSelf);
        // A click on empty ground clears the selection and hides the actions panel and the safe
        // range.
        Game.Run("mouse -8 5", "click 0");
        Assert.Null(Selected);
        Assert.False(Ui("EntityActions").activeSelf || safe.activeSelf);
        var trap = Game.Spawn("trap_003", 6, -4);
        Game.Run("mouse 6 -3.6", "click 0");
        Assert.Same(trap, Selected);
        // Selecting trap_003 shows a range of 3.
        Assert.Equal(3, Radius(range), 3);
        // Switching a card tab clears the selection.
        Game.Run("ui tab_Trap");
        Assert.Null(Selected);
        Game.Run("key Alpha1");
        // After the selected hero dies and two frames pass, the selection is cleared.
        hero.TakeDamage(1000);
        Game.Run("frames 2");
        Assert.Null(Selected);
        var fish = Game.Spawn("hero_fish", 4, 0);
        // The selection is also cleared when the hero dies while its skill is active, and the ring
        // goes back under SelectHandler.
        Game.Run("key Alpha1", "ui skill");
        fish.TakeDamage(1000);
        Game.Run("frames 2");
        Assert.Null(Selected);
        Assert.Same(SelectHandler.Main.transform, ring.transform.parent);
    }

    [Fact]
    public void RightClickOrdersTheSelectedHeroToThePoint()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", 4, 0);
        var slime = Game.Spawn("enemy_slime", -8, -4);
        // A right-click on an enemy gives no move order.
        Game.Run("key Alpha1", "mouse -8 -3.6", "click 1");
        Assert.False(hero.IsMoveRequested);
        Game.Run("mouse 6 -3", "click 1");
        Assert.True(hero.IsMoveRequested);
        // Within 3 seconds the hero reaches a point within 0.36 of the target, stops, and drops
        // the request.
        Game.Run("seconds 3");
        Assert.False(hero.IsMoveRequested);
        Assert.InRange(Vector2.Distance(hero.transform.position, new Vector2(6, -3)), 0, 0.36f);
        Assert.Equal(Vector3.zero, hero.Agent.velocity);
        slime.TakeDamage(1000);
        hero.Teleport(new Vector2(3, 2.5f));
        // After 20 seconds, the order to (-8, -4) no longer stands.
        Game.Run("mouse -8 -4", "click 1", "seconds 20");
        Assert.False(hero.IsMoveRequested);
    }

    [Fact]
    public void DragPansAndScrollZoomsInsideTheMap()
    {
        Game.Start();
        var cam = TDGame.MainCamera;
        // Dragging with the left button while a card is being placed pans the camera instead of
        // placing the hero. The expected x, 20 − 6 × aspect, puts the view's right edge at x 20
        // when half the view height is 6.
        Game.Run("ui card_1", "ui command", "mouse 0 -3", "down 0", "mouse -20 -3", "up 0");
        Assert.Equal(new Vector3(20 - 6 * cam.aspect, 0), cam.transform.position);
        Assert.Empty(Game.Units("hero_fish"));
        // The right-click ends placement. A 2-unit drag to the right then moves the camera 2 to
        // the left, to 18 − 6 × aspect, and selects nothing.
        Game.Run("click 1", "mouse 0 1", "down 0", "mouse 2 1", "up 0");
        Assert.Null(Selected);
        Assert.Equal(18 - 6 * cam.aspect, cam.transform.position.x, 3);
        // Zooming to size 2 keeps the world point (4, 4) under the cursor.
        Game.Run("mouse 4 4", "scroll 1");
        Assert.Equal(2, cam.orthographicSize);
        Assert.InRange(Vector2.Distance(new Vector2(4, 4), cam.ScreenToWorldPoint(Input.mousePosition)), 0, 0.001f);
        // Zooming out stops at size 10, and the camera moves so the right edge is again at x 20,
        // with y at -2.
        Game.Run("scroll -5");
        Assert.Equal(10, cam.orthographicSize);
        Assert.Equal(new Vector3(20 - 10 * cam.aspect, -2), cam.transform.position);
    }

    [Fact]
    public void HealthBarHidesAtFullHealthAndShowsHealthAndShield()
    {
        Game.Start();
        var hero = Game.Spawn("hero_fish", 4, 0);
        Image Fill(Entity e) => e.GetComponentsInChildren<Image>(true).First(i => i.name == "health_fill");
        var group = hero.heathBar.GetComponent<CanvasGroup>();
        // At full health the bar is hidden, with alpha 0.
        Assert.Equal(0, group.alpha);
        Assert.Equal(Color.green, Fill(hero).color);
        // The fill is green for a hero and red for a monster.
        Assert.Equal(Color.red, Fill(Game.Spawn("enemy_slime", -8, -4)).color);
        // The 100 points of shield absorb 100 of the 200 damage, so HP goes from 500 to 400. The
        // shield is then set back to 100.
        hero.Shield = 100;
        hero.TakeDamage(200);
        hero.Shield = 100;
        var shield = hero.GetComponentsInChildren<Image>(true).First(i => i.name == "shield_fill");
        Assert.Equal(1, group.alpha);
        // Widths are taken over max HP plus shield, 500 + 100 = 600, so health is 400/600 and
        // shield is 100/600.
        Assert.Equal(400 / 600f, ((RectTransform)Fill(hero).transform).sizeDelta.x, 3);
        Assert.True(shield.gameObject.activeSelf);
        Assert.Equal(100 / 600f, ((RectTransform)shield.transform).sizeDelta.x, 3);
    }
}
