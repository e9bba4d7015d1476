using System;

namespace GamePlayer
{
    /// <summary>
    /// player [--platform NAME] [--data DIR] [--seed N]: starts the game at MainMenu and runs the
    /// commands read from standard input, one per line, echoing each as "> command".
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            PlayerOptions options;
            try
            {
                options = PlayerOptions.Parse(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(PlayerOptions.Usage);
                return 2;
            }

            var player = new Player(options, Console.Out);
            string line;
            while (!player.HasQuit && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                player.Execute(line);
            }
            return 0;
        }
    }
}
