// Plays Unity's part at run time: runs frames and turns command lines into mouse, keys and inspector edits.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using AI;
using Cards;
using Cores;
using Entities;
using Maps;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Host
{
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command line; returns what it prints.</summary>
    public static string Run(string line)
    {
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (a[0])
        {
            case "load": TDGame.LoadMap(int.Parse(a[1])); PlayerLoop.Frame(); break;
            case "unload": TDGame.UnloadMap().Forget(); PlayerLoop.Frame(); break;
            case "reload": TDGame.ReloadMap().Forget(); PlayerLoop.Frame(); break;
            case "frames": PlayerLoop.Frames(int.Parse(a[1])); break;
            case "seconds": PlayerLoop.Seconds(F(a[1])); break;
            case "mouse": Mouse(new Vector2(F(a[1]), F(a[2]))); break;
            case "down": Input.SetButton(int.Parse(a[1]), true); PlayerLoop.Frame(); break;
            case "up": Input.SetButton(int.Parse(a[1]), false); PlayerLoop.Frame(); break;
            case "click": Click(int.Parse(a[1])); break;
            case "key": Input.PressKey(Enum.Parse<KeyCode>(a[1])); PlayerLoop.Frame(); break;
            case "scroll": Input.mouseScrollDelta = new Vector2(0, F(a[1])); PlayerLoop.Frame(); break;
            case "ui": Ui(a[1]); break;
            case "config": Config(a[1], a[2], a[3]); break;
            case "state": return State();
            default: return $"unknown command: {a[0]}";
        }
        return null;
    }

    public static void Mouse(Vector2 world)
    {
        EventSystem.current.pointerOver = null;
        Input.mousePosition = TDGame.MainCamera.WorldToScreenPoint(world);
        PlayerLoop.Frame();
    }

    static void Click(int button)
    {
        Input.SetButton(button, true);
        PlayerLoop.Frame();
        Input.SetButton(button, false);
        PlayerLoop.Frame();
    }

    /// <summary>The pointer goes over the UI object of that name, which is then clicked.</summary>
    public static void Ui(string name)
    {
        var target = Scene.Root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name)
                     ?? throw new ArgumentException($"no UI object {name}");
        EventSystem.current.pointerOver = target.gameObject;
        Click(0);
    }

    /// <summary>Sets a card config field as the inspector would and calls its Sync method.</summary>
    public static void Config(string id, string field, string value)
    {
        var config = CardsConfig.GetCard(id);
        var f = config.GetType().GetField(field) ?? throw new ArgumentException($"no field {field}");
        var parts = value.Split(',').Select(F).ToArray();
        f.SetValue(config, f.FieldType == typeof(Vector2) ? new Vector2(parts[0], parts[1])
            : f.FieldType == typeof(int) ? (int)parts[0] : (object)parts[0]);
        if (field == "moveSpeed") config.SyncMoveSpeed();
        else if (field == "atkRange") config.SyncAttackRange();
        else if (field == "seekRange") config.SyncFindingRange();
    }

    public static string State()
    {
        var s = new StringBuilder();
        var battle = TDGame.Battle;
        s.AppendLine(battle == null ? $"no battle, in battle {TDGame.InBattle}"
            : $"{(battle.IsNight ? "night" : "day")} {battle.Day}, gold {battle.Gold}, in battle {TDGame.InBattle}, monsters killed {battle.TotalKilledMonstersThisTurn}/{battle.TotalMonstersThisTurn}");
        var tip = UIManager.Main.tipView;
        if (tip.gameObject.activeSelf && tip.GetComponentInChildren<TMPro.TMP_Text>(true).text != "") s.AppendLine($"tip: {tip.GetComponentInChildren<TMPro.TMP_Text>(true).text}");
        var panel = CardPanel.Main;
        if (panel.gameObject.activeSelf)
        {
            s.AppendLine($"cards: tab {panel.CurrentTab}, page {panel.currentPage}/{panel.maxPage}");
            foreach (var card in panel.DisplayCards)
                s.AppendLine($"  {card.id} x{card.amount} cost {card.Config.cost}{(card.CanUse ? "" : " unusable")}{(panel.SelectedCard == card ? " selected" : "")}");
        }
        var selected = SelectHandler.Main.SelectedEntity;
        s.AppendLine($"selected: {(selected ? selected.name : "none")}");
        var cam = TDGame.MainCamera;
        s.AppendLine($"camera: {(Vector2)cam.transform.position} size {cam.orthographicSize:0.##}");
        if (battle != null)
            foreach (var e in LevelContainer.Entities.GetComponentsInChildren<Entity>())
                s.AppendLine($"  {e.name} {e.type} HP {e.CurrentHP:0}/{e.MaxHP:0}{(e.Shield > 0 ? $" shield {e.Shield:0}" : "")} at {(Vector2)e.transform.position} {e.GetComponent<EntityBehaviorTree>().Current?.GetType().Name}");
        return s.ToString();
    }
}
