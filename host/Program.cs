using System;
using UnityEngine;

// The host: builds the scene, runs the player's commands from standard input, saves at the end.
var commands = new Commands(GameScene.Build());
string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
    string result = commands.Run(line);
    if (result.Length > 0) Console.WriteLine(result);
}
PlayerPrefs.Save();
