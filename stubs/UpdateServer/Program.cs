// Stand-in for the update server, which can't be had here. Bound to 127.0.0.1, it serves what the
// updater asks for under any app kind ("czmaker", "manager"):
//   /<kind>/version.json  the version given, as {"major":1,"minor":1,"patch":0}
//   /<kind>/<name>.zip    the folder given, zipped
// Usage: UpdateServer <version> <folder> [port]   (port 5080 by default)
using System.IO.Compression;
using System.Net;
using System.Text;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: UpdateServer <version> <folder> [port]");
    return 2;
}

int[] parts = args[0].Split('.').Select(int.Parse).Concat(new[] { 0, 0, 0 }).Take(3).ToArray();
byte[] versionJson = Encoding.UTF8.GetBytes($"{{\"major\":{parts[0]},\"minor\":{parts[1]},\"patch\":{parts[2]}}}");
byte[] package;
using (var zip = new MemoryStream())
{
    ZipFile.CreateFromDirectory(args[1], zip);
    package = zip.ToArray();
}
string prefix = $"http://127.0.0.1:{(args.Length > 2 ? args[2] : "5080")}/";

using var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Serving version {args[0]} and {args[1]} at {prefix}");

while (true)
{
    var context = await listener.GetContextAsync();
    string path = context.Request.Url!.AbsolutePath;
    byte[]? body = path.EndsWith("/version.json") ? versionJson : path.EndsWith(".zip") ? package : null;
    Console.WriteLine($"{context.Request.HttpMethod} {path} -> {(body == null ? 404 : 200)}");

    context.Response.StatusCode = body == null ? 404 : 200;
    if (body != null)
    {
        context.Response.ContentLength64 = body.Length;
        await context.Response.OutputStream.WriteAsync(body);
    }
    context.Response.Close();
}
