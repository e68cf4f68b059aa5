/*
 * Takes the point-cloud, mesh, texture and output-prefix paths plus an optional view count, and
 * runs the Window until it exits. With fewer than four arguments it prints usage and stops.
 */
using System;

namespace OpenTK_tutorial
{
    internal class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: OpenTK_tutorial <points.csv> <mesh.obj> <texture.png> <output prefix> [views, default 1]");
                return;
            }

            int views = args.Length > 4 ? int.Parse(args[4]) : 1;
            using (Window window = new Window(args[0], args[1], args[2], args[3], views))
            {
                window.Run();
            }
        }
    }
}
