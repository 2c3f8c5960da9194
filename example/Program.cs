// The start: builds the scene, then reads one command a line from standard input and echoes it.
using System;

Scene.Build();
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith('#')) continue;
    Console.WriteLine($"> {line}");
    try
    {
        var output = Host.Run(line);
        if (output != null) Console.Write(output);
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {e.Message}");
    }
}
