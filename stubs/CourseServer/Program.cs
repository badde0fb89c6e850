// Starts the course server stand-in: dotnet run --project stubs/CourseServer -- <port> [--media <folder>] [--course <file>]
using System;
using Microsoft.Extensions.Hosting;

namespace CourseServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 0;
            string media = null;
            string course = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--media" && i + 1 < args.Length)
                {
                    media = args[++i];
                }
                else if (args[i] == "--course" && i + 1 < args.Length)
                {
                    course = args[++i];
                }
                else
                {
                    port = int.Parse(args[i]);
                }
            }
            var (app, url, state) = CourseServerHost.Start(port, media, course);
            Console.WriteLine("Listening on " + url);
            Console.WriteLine(state.CourseFile == null ? "No course loaded: the questions stay empty until the editor sends some" : "Course " + state.CourseFile + ", version " + state.Version);
            Console.WriteLine("Media files from " + (state.MediaRoot ?? "nowhere") + ", the others made from their names");
            app.WaitForShutdown();
        }
    }
}
