// Runs the backend stand-in until killed: dotnet run --project stubs/server [-- DATA_FOLDER]
using System;
using System.IO;
using System.Threading;

string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data"));
var server = new BackendServer(folder);
server.Start();
Console.WriteLine($"Backend stand-in listening on {server.Prefix} (data: {folder})");
Thread.Sleep(Timeout.Infinite);
