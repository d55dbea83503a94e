// Starts the level, then plays input lines "SECONDS NAME=VALUE ..." and prints the screen after each.
using System;

Level.Start();
for (string line; (line = Console.ReadLine()) != null;) {
    if (line.Trim().Length > 0) {
        Level.Run(line);
        Console.Write(Level.Screen());
    }
}
