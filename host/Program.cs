// The start: `dotnet run --project host [-- SEED]`, then one command a line on standard input
// (see README.md). The screen goes to standard output, the game's log to standard error.
using System;

using var scene = new GameScene(args.Length > 0 ? int.Parse(args[0]) : 0);
string line;
while ((line = Console.ReadLine()) != null)
{
    var output = scene.Execute(line);
    if (output != "") Console.WriteLine(output);
}
