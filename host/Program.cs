using System;
using System.IO;

/// <summary>
/// The start: reads settings from the command line (--KEY=value, see README), builds the scene, lets the
/// start show, then runs one player command a line from standard input until quit or the end of input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        foreach (string arg in args)
        {
            if (!arg.StartsWith("--"))
            {
                Console.Error.WriteLine("ignored argument (expected --KEY=value): " + arg);
                continue;
            }
            string body = arg.Substring(2);
            int eq = body.IndexOf('=');
            string key = (eq >= 0 ? body.Substring(0, eq) : body).Trim().ToUpperInvariant().Replace('-', '_');
            string value = eq >= 0 ? body.Substring(eq + 1) : "1";
            Stubs.Settings.Set(key, value);
        }

        Scene scene = SceneBuilder.Build();
        Commands commands = new Commands(scene);

        // The start shows before the first command.
        Stubs.Loop.Run(1f);

        TextReader input = Console.In;
        string line;
        while (!commands.quit && (line = input.ReadLine()) != null)
        {
            string output;
            try
            {
                output = commands.Execute(line);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("command \"" + line + "\" failed: " + e);
                output = "that didn't work";
            }
            if (!string.IsNullOrEmpty(output))
            {
                Console.WriteLine(output);
            }
            Console.Out.Flush();
        }

        commands.Quit();
        return 0;
    }
}
