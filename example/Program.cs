using System;
using UnityEngine;

// The Unity player's part: load the scene, then run the player loop with the text console.
Player.LoadScene(Scene.Build);
Player.RunConsole(Console.In, Console.Out);
