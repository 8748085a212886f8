// Starts the mod as the game does, then reads one command a line from standard input (see README).
using System;

Host.Build();
Host.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Unknown names and missing or malformed arguments print a message, and the loop goes on
    // reading.
    try { Host.Run(line); }
    catch (ArgumentException e) { Console.WriteLine(e.Message); }
    catch (Exception e) when (e is IndexOutOfRangeException or FormatException) { Console.WriteLine("命令缺少参数或参数有误：" + line); }
}
