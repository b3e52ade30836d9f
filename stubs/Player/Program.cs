// Stand-in for the Unity player: builds the Game scene and runs the commands read from standard input.
using System;

public static class Program
{
    public static void Main()
    {
        GameScene.Build();
        Console.Write(NativeSide.TakeLog());
        bool piped = Console.IsInputRedirected;
        while (!Commands.Finished)
        {
            if (!piped)
            {
                Console.Write("> ");
            }
            string line = Console.ReadLine();
            if (line == null)
            {
                break;
            }
            if (piped)
            {
                Console.WriteLine("> " + line);
            }
            try
            {
                Console.Write(Commands.Run(line));
            }
            catch (Exception e)
            {
                Console.Write(NativeSide.TakeLog());
                Console.WriteLine("error: " + e);
            }
        }
    }
}
