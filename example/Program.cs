using System;
using UnityEngine;

// Loads the scene as the engine would, then plays the commands on standard input (see README).
Scene.Load();
Host.Run(Console.In);
