// Plays the engine's part: starts the app (Game) and feeds it a person's input lines from standard input, one at a
// time, echoing each as "> line" and printing what it answers. It exits when the input ends.
using System;
using System.Text;

public static class Program
{
    public static int Main()
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        var game = new Game();
        if (!game.Start())
            Console.WriteLine($"(the start has not settled after {game.Timeout} s)");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "")
                continue;
            Console.WriteLine("> " + line.Trim());
            var output = game.Execute(line);
            if (output != "")
                Console.WriteLine(output);
        }
        UnityEngine.PlayerPrefs.Save(); // the engine saves the preferences when the application quits
        return 0;
    }
}
