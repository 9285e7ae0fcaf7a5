// Starts the game: dotnet run --project example [width height], then one command a line:
// click N, tap X Y, knock N, hold KEY N, wait N.
using System;
using UnityEngine;

var game = args.Length == 2 ? new Game(int.Parse(args[0]), int.Parse(args[1])) : new Game();
Console.WriteLine(game.Status());
string line;
while (!Host.HasQuit && null != (line = Console.ReadLine()))
{
    var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (0 == word.Length) continue;
    try
    {
        switch (word[0])
        {
            case "click": game.Click(int.Parse(word[1])); break;
            case "tap": game.Tap(float.Parse(word[1]), float.Parse(word[2])); break;
            case "knock": game.Knock(int.Parse(word[1])); break;
            case "hold": game.Hold(Enum.Parse<KeyCode>(word[1], true), int.Parse(word[2])); break;
            case "wait": game.Wait(Math.Max(1, int.Parse(word[1]))); break;
            default: throw new FormatException();
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
    {
        Console.WriteLine("commands: click N (0 to 20), tap X Y, knock N, hold Escape N, wait N");
        continue;
    }
    Console.WriteLine(game.Status());
}
