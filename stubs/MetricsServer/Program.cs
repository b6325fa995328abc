/*
 * Stand-in for the metrics server that MetricUrl names: listens at the prefix given on the command
 * line (on this machine only), keeps each posted metric file under its file name in the folder
 * given, prints a line for each and answers 200; a request without a file, or from another
 * machine, is refused with 400.
 * Usage: mono MetricsServer.exe http://127.0.0.1:8085/xml/ folder
 */
namespace MetricsServer
{
    using System;
    using System.IO;
    using System.Net;

    /// <summary>
    /// The stand-in metrics server.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Directory.CreateDirectory(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Listening at " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string file = Path.GetFileName(context.Request.QueryString["file"] ?? string.Empty);
                if (!context.Request.IsLocal || context.Request.HttpMethod != "POST" || file.Length == 0)
                {
                    context.Response.StatusCode = 400;
                }
                else
                {
                    using (var target = File.Create(Path.Combine(args[1], file)))
                    {
                        context.Request.InputStream.CopyTo(target);
                    }

                    Console.WriteLine("Received " + file + " from " + context.Request.QueryString["uuid"]);
                }

                context.Response.Close();
            }
        }
    }
}
