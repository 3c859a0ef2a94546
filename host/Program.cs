/*
 * Runs the game without Unity's player: Main registers the scenes (only the Facebook example when
 * the first argument is "facebook") and loads scene 0. It then loops one Commands.Tick per pass
 * while a background thread queues standard-input lines. Each non-blank line goes to Commands.Run,
 * and the screen text is printed after it. Quit ends the loop; end of input first runs one more
 * second of frames. Commands keeps one clock and the time of the last frame, shared by Tick, Wait
 * and the key command, so every frame stays paced whoever runs it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

// The start: does Unity's part. Loads scene 0 and runs frames in real time while reading
// commands from standard input, printing the screen after each.
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "facebook")
            Engine.RegisterScene(0, "Facebook", Scenes.Facebook);
        else
            Scenes.Register();
        Application.LoadLevel(0);

        // Lines are read on their own thread so that frames keep running while waiting for input.
        var lines = new BlockingCollection<string>();
        // IsBackground lets the process exit while ReadLine still blocks; CompleteAdding at end of
        // input is what lines.IsCompleted later reports.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!Engine.QuitRequested)
        {
            Commands.Tick();
            // TryTake does not wait, so a frame runs on every pass whether or not a line has
            // arrived.
            if (lines.TryTake(out string line))
            {
                if (line.Trim().Length == 0) continue;
                // Echoing piped input keeps each command next to the screen printed for it.
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (!Commands.Run(line)) break;
                Console.WriteLine(Engine.ScreenText());
            }
            else if (lines.IsCompleted)
            {
                Commands.Wait(1);
                break;
            }
        }
    }
}

public static class Commands
{
    const string Usage = "commands: click NAME | set NAME VALUE | tap X Y | drag X1 Y1 X2 Y2 | pinch PIXELS | key KEY | wait SECONDS | quit";
    const double FrameTime = 1.0 / 30;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double last;

    // One frame, paced to about 30 a second, given the real time since the last one.
    public static void Tick()
    {
        // Sleeps off what is left of the 1/30 s slot: with last at 2.000 and the clock at 2.010 it
        // sleeps about 0.023 s. The step handed to the frame is capped at 0.25 s, so a one-second
        // stall advances the game by only a quarter second.
        double wait = last + FrameTime - clock.Elapsed.TotalSeconds;
        if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        double now = clock.Elapsed.TotalSeconds;
        Engine.Frame((float)Math.Min(now - last, 0.25));
        last = now;
    }

    public static void Wait(float seconds)
    {
        double end = clock.Elapsed.TotalSeconds + seconds;
        while (clock.Elapsed.TotalSeconds < end && !Engine.QuitRequested) Tick();
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // Performs one command line; false on quit.
    public static bool Run(string line)
    {
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        // Everything after the command word, so names with spaces such as "HideDialog Settings"
        // stay whole.
        string rest = line.Trim().Substring(w[0].Length).Trim();
        try
        {
            switch (w[0].ToLowerInvariant())
            {
                case "quit": return false;
                case "click":
                    if (!Engine.Click(rest)) Console.WriteLine("nothing named '" + rest + "'");
                    return true;
                case "set":
                    // The last space splits the name from the value, as in "set SetMusicVolume
                    // 0.5"; with no space sp is -1, Substring throws ArgumentOutOfRangeException,
                    // an ArgumentException, and the usage line is printed instead.
                    int sp = rest.LastIndexOf(' ');
                    if (!Engine.Set(rest.Substring(0, sp).Trim(), F(rest.Substring(sp + 1))))
                        Console.WriteLine("no slider named '" + rest.Substring(0, sp).Trim() + "'");
                    return true;
                case "tap": Engine.Tap(new Vector2(F(w[1]), F(w[2]))); return true;
                case "drag": Engine.Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); return true;
                case "pinch": Engine.Pinch(F(w[1])); return true;
                case "key":
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    Tick(); // the key's frame
                    Tick(); // and the Start of what it showed
                    return true;
                case "wait": Wait(F(w[1])); return true;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
        }
        Console.WriteLine(Usage);
        return true;
    }
}
