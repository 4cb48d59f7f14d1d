// The start (the host's part, not a game file): loads the splash scene, runs the frame loop and
// reads typed commands from standard input, one a line.
using System;
using System.Globalization;
using Stubs;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Engine.Echo = true;
            Scenes.Register();
            int first = args.Length > 0 ? Scenes.ToolScene(args[0]) : 0;
            if (first < 0)
            {
                Console.WriteLine("Unknown tool: " + args[0] + ". Tools: " + string.Join(", ", Scenes.ToolNames));
                return 2;
            }
            Engine.LoadSceneNow(first);
            Engine.Run(Commands.StartSeconds);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Commands.Execute(line, Console.Out)) break;
            }
            Engine.Broadcast("OnApplicationQuit");
            return 0;
        }
    }
}
