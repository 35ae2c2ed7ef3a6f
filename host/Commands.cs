/*
 * Turns each typed line into an action on an already built GameScene and returns text to print,
 * empty when there is nothing to say. Time moves only when a command steps the engine: wait runs
 * whole 1/60 s frames, the mouse commands and the pause round trip run one or two, and knob moves
 * and button clicks act at once. Button names are looked up in a table of delegates built with the
 * object, and show gathers UI, game state and a character map of the level into one report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

// The player's commands, run on a built scene.
public class Commands {
    /// <summary>
    /// Length of one simulated frame; wait turns seconds into a count of these, so wait 0.5 runs 30
    /// frames.
    /// </summary>
    const float Dt = 1f / 60;
    readonly GameScene scene;
    readonly Dictionary<string, Action> buttons;

    public Commands(GameScene scene) {
        this.scene = scene;
        CanvasMainMenu menu = scene.canvasMainMenu;
        PlayerAbilities pa = scene.playerAbilities;
        // The delegates are bound to the component instances present now, so later clicks always
        // reach these same objects; names are matched case-sensitively.
        buttons = new Dictionary<string, Action> {
            ["Play"] = menu.Play, ["ToggleSettingsMenu"] = menu.ToggleSettingsMenu, ["DualOn"] = menu.DualOn,
            ["DualOff"] = menu.DualOff, ["DualAuto"] = menu.DualAuto, ["Quit"] = menu.Quit,
            ["RemoveProgression"] = menu.RemoveProgression, ["EnableFutureSight"] = pa.EnableFutureSight,
            ["EnableArmor"] = pa.EnableArmor, ["EnableMute"] = pa.EnableMute,
            ["OpenLeaderboard"] = scene.playGameServices.OpenLeaderboard,
        };
        Run("wait 0.5"); // the scene loads before the player can type
    }

    public string Run(string line) {
        // A null separator splits on any whitespace and empty entries are dropped, so "  click
        // Play " gives [click, Play]; words after those a command reads are ignored.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return "";
        switch (w[0]) {
            case "wait":
                if (!TryNum(w, 1, out float seconds)) return "usage: wait SECONDS";
                // Seconds are rounded to the nearest whole frame: 0.01 gives 1 frame, 0.005 gives
                // none, and a negative value runs nothing.
                for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--) Engine.Frame(Dt);
                return "";
            case "click":
                // A missing or unknown name doubles as the way to list the valid names.
                if (w.Length < 2 || !buttons.TryGetValue(w[1], out Action click))
                    return "buttons: " + string.Join(" ", buttons.Keys);
                click();
                return "";
            case "stick":
            case "aim":
            case "press":
            case "drag":
                if (!TryNum(w, 1, out float x) || !TryNum(w, 2, out float y)) return $"usage: {w[0]} X Y";
                var p = new Vector3(x, y, 0);
                // Unlike press and drag, knob moves run no frame of their own; a following wait
                // lets frames run with the new position.
                if (w[0] == "stick") scene.leftKnob.localPosition = p;
                else if (w[0] == "aim") scene.rightKnob.localPosition = p;
                else {
                    Input.mousePosition = p;
                    // press marks the button held before the frame so that frame sees it down;
                    // drag keeps the current held state, so a drag after release only moves the
                    // pointer.
                    if (w[0] == "press") Input.mouseHeld = true;
                    Engine.Frame(Dt);
                }
                return "";
            case "release":
                Input.mouseHeld = false;
                Engine.Frame(Dt);
                return "";
            case "pause":
                // A pause and a resume, with one frame run in each state.
                Engine.Broadcast("OnApplicationPause", true);
                Engine.Frame(Dt);
                Engine.Broadcast("OnApplicationPause", false);
                Engine.Frame(Dt);
                return "";
            case "show":
                return Show();
            case "quit":
                return "";
        }
        return "commands: wait S, click NAME, stick X Y, aim X Y, press X Y, drag X Y, release, pause, show, quit";
    }

    static bool TryNum(string[] w, int i, out float v) {
        v = 0;
        return w.Length > i && float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v);
    }

    string Show() {
        var sb = new StringBuilder();
        Main m = scene.main;
        CanvasMainMenu menu = scene.canvasMainMenu;
        PlayerAbilities pa = scene.playerAbilities;
        Color bg = scene.camera.backgroundColor;
        sb.AppendLine("menu: " + Panels(menu.transform));
        sb.AppendLine("game: " + (scene.gameCanvas.activeSelf ? Panels(scene.gameCanvas.transform) : "(hidden)"));
        sb.AppendLine($"score {m.inGameScoreBoard.text} (menu {m.inMenuScoreBoard.text})  highscore {menu.highscoreText.text}  stones {pa.stoneCountBoard.text}");
        sb.AppendLine("description: " + menu.descriptionBox.text);
        sb.AppendLine($"play icon: {(menu.playImage.sprite ? menu.playImage.sprite.name : "-")}  background: ({bg.r:0.00}, {bg.g:0.00}, {bg.b:0.00})");
        sb.AppendLine($"player: {scene.player.transform.position} health {scene.controller.health}");
        sb.AppendLine($"main: isPlaying {m.isPlaying}, inMenu {m.inMenu}, dead {m.dead}, playerSeen {m.playerSeen}, playerAlert {m.playerAlert}");
        var enemies = new List<Transform>();
        foreach (Transform e in scene.spawner.transform) enemies.Add(e);
        sb.AppendLine("enemies: " + string.Join(" ", enemies.Select(e => e.position.ToString())));
        string specials = string.Join(", ", pa.specials.Where(sp => sp.enabled).Select(sp => sp.name));
        sb.AppendLine("specials: " + (specials == "" ? "none" : specials));
        sb.AppendLine("arrow: " + scene.mapMaker.arrow.forward);
        Map(sb, enemies);
        return sb.ToString().TrimEnd();
    }

    static string Panels(Transform canvas) {
        var names = new List<string>();
        // Only direct children whose own active flag is set count, and the menu canvas is listed
        // without checking whether it is active itself.
        foreach (Transform t in canvas) if (t.gameObject.activeSelf) names.Add(t.name);
        return names.Count == 0 ? "-" : string.Join(" ", names);
    }

    // One char a tile, top row = highest z, from the Grid's nodes plus the level's objects around it.
    void Map(StringBuilder sb, List<Transform> enemies) {
        Node[,] nodes = scene.grid.grid;
        if (nodes == null) {
            sb.AppendLine("map: none yet");
            return;
        }
        // Tiles are indexed from node [0,0]: with nodeRadius 1.5, d is 3, and Cell maps a point at
        // ox + 4.4 to column RoundToInt(1.47) = 1.
        float d = scene.grid.nodeRadius * 2, ox = nodes[0, 0].worldPosition.x, oz = nodes[0, 0].worldPosition.z;
        var cells = new Dictionary<(int, int), char>();
        (int, int) Cell(Vector3 p) => (Mathf.RoundToInt((p.x - ox) / d), Mathf.RoundToInt((p.z - oz) / d));
        // Floor and walls go in first and every later write replaces its tile, so objects beat the
        // grid, enemies beat objects and the player is drawn over all.
        foreach (Node n in nodes) cells[(n.gridX, n.gridY)] = n.walkable ? '.' : '#';
        var stones = new List<Transform>();
        MapGenerator2 map = scene.mapMaker.currentMap;
        if (map && map.mapHolder) {
            foreach (Transform t in map.mapHolder) {
                if (t.GetComponent<Stone>()) {
                    stones.Add(t);
                    cells[Cell(t.position)] = 'o';
                } else if (t.GetComponent<SpecialItem>()) {
                    cells[Cell(t.position)] = '*';
                } else if (t.gameObject.layer == GameScene.ObstacleLayer) {
                    cells[Cell(t.position)] = '#';
                } else {
                    // A door stands at the edge of the entrance or exit tile: mark the opening beyond it.
                    float fx = (t.position.x - ox) / d, fz = (t.position.z - oz) / d;
                    // Twice fx minus the nearest tile reflects the door about that tile's centre:
                    // fx = 7.45 gives 7.9, so tile 8; at the border fx = -0.45 gives tile -1,
                    // outside the grid.
                    cells[(Mathf.RoundToInt(2 * fx - MathF.Round(fx)), Mathf.RoundToInt(2 * fz - MathF.Round(fz)))] = 'D';
                }
            }
        }
        foreach (Transform e in enemies) cells[Cell(e.position)] = 'E';
        if (scene.player.activeSelf) cells[Cell(scene.player.transform.position)] = 'P';

        int minX = cells.Keys.Min(k => k.Item1), maxX = cells.Keys.Max(k => k.Item1);
        int minZ = cells.Keys.Min(k => k.Item2), maxZ = cells.Keys.Max(k => k.Item2);
        sb.AppendLine($"map ({nodes.GetLength(0)}x{nodes.GetLength(1)} tiles of {d}, tile [0,0] at x {ox}, z {oz}; # wall . open P player E enemy o stone * special D door):");
        // Rows run from the highest z down, and tiles never marked print as spaces.
        for (int z = maxZ; z >= minZ; z--) {
            var row = new StringBuilder();
            for (int x = minX; x <= maxX; x++) row.Append(cells.TryGetValue((x, z), out char ch) ? ch : ' ');
            sb.AppendLine(row.ToString().TrimEnd());
        }
        foreach (Transform t in stones) {
            Vector3 s = Camera.main.WorldToScreenPoint(t.position);
            // A stone counts as seen when its screen point falls inside the screen rectangle; its
            // rounded pixel coordinates can be passed straight to the press command.
            bool seen = s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
            sb.AppendLine($"stone at {t.position}: " + (seen ? $"press {Mathf.RoundToInt(s.x)} {Mathf.RoundToInt(s.y)}" : "off screen"));
        }
    }
}
