using System;
using System.Globalization;
using UnityEngine;

// The host: builds the scene, runs the player's commands from standard input, saves at the end.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var commands = new Commands(GameScene.Build());
commands.Run("wait 0.5"); // the scene loads before the player can type
string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
    string result = commands.Run(line);
    if (result.Length > 0) Console.WriteLine(result);
}
PlayerPrefs.Save();
