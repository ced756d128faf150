// Starts the game on the engine stand-in and runs the typed commands, one a line.
using System;

static class Program
{
    static void Main()
    {
        using (var host = new Host())
        {
            Console.WriteLine("[host] commands: " + Host.Commands);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(host.Execute(line));
                if (line.Trim() == "quit") break;
            }
        }
    }
}
