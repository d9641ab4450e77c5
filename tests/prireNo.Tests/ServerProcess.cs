using System.Diagnostics;
using System.Text;
using System.Text.Json.Nodes;

namespace prireNo.Tests;

/// <summary>
/// The server executable run as separate processes from a copy of its build output, with a home folder of its own
/// (certificate store, DPAPI stand-in key) and a test database of its own named in its appsettings.json.
/// </summary>
public sealed class ServerProcess : IDisposable
{
    public ServerProcess(string databaseName)
    {
        Database = new TestDatabase(databaseName);
        Folder = Directory.CreateTempSubdirectory("pelvaria-server-").FullName;
        var output = Path.Combine(RepositoryRoot, "src", "prireNo", "bin", Configuration, "net10.0");
        foreach (var file in Directory.GetFiles(output, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(Folder, Path.GetRelativePath(output, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        // the shipped settings, as a first start finds them
        File.Copy(Path.Combine(RepositoryRoot, "src", "prireNo", "appsettings.json"), SettingsPath, true);
        var settings = Settings;
        settings["ConnectionStrings"]!["pelvaRia"] = Database.ConnectionString;
        File.WriteAllText(SettingsPath, settings.ToJsonString());
    }

    public static string RepositoryRoot { get; } = FindRepositoryRoot();

    public static string Configuration => new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;

    public TestDatabase Database { get; }

    public string Folder { get; }

    public string SettingsPath => Path.Combine(Folder, "appsettings.json");

    public JsonNode Settings => JsonNode.Parse(File.ReadAllText(SettingsPath))!;

    /// <summary>Runs the server with <paramref name="arguments"/> to its end, <paramref name="input"/> piped to its standard input.</summary>
    public (int ExitCode, string Output, string Error) Run(string arguments, string input = "")
    {
        using var process = Process.Start(StartInfo("dotnet", $"prireNo.dll {arguments}"))!;
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(120_000), "the server did not exit");
        return (process.ExitCode, output.Result, error.Result);
    }

    /// <summary>
    /// Runs the server under a pseudo-terminal (script), typing each answer once the terminal shows its prompt.
    /// </summary>
    public (int ExitCode, string Terminal) RunInteractive(string arguments, params (string Prompt, string Answer)[] answers)
    {
        using var process = Process.Start(StartInfo("script", $"-qec \"dotnet prireNo.dll {arguments}\" /dev/null"))!;
        var terminal = new StringBuilder();
        var reader = Task.Run(() =>
        {
            // straight from the pipe: StandardOutput's reader holds back part of what the terminal shows
            var buffer = new byte[256];
            int read;
            while ((read = process.StandardOutput.BaseStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                lock (terminal) terminal.Append(Encoding.UTF8.GetString(buffer, 0, read));
            }
        });
        var shown = 0;
        foreach (var (prompt, answer) in answers)
        {
            for (var waited = 0; Shown(prompt) < 0; waited += 100)
            {
                Assert.True(waited < 120_000, $"no prompt '{prompt}' in: {terminal}");
                Thread.Sleep(100);
            }
            shown = Shown(prompt) + prompt.Length;
            process.StandardInput.Write(answer + "\r");
            process.StandardInput.Flush();
        }
        Assert.True(process.WaitForExit(120_000), "the server did not exit");
        reader.Wait();

        int Shown(string prompt)
        {
            lock (terminal) return terminal.ToString().IndexOf(prompt, shown, StringComparison.Ordinal);
        }
        return (process.ExitCode, terminal.ToString());
    }

    /// <summary>Starts the server on a free loopback port and waits until its API answers.</summary>
    public async Task<(Process Process, StringBuilder Output, Uri Address)> StartAsync()
    {
        var address = new Uri($"http://127.0.0.1:{FreePort()}");
        var process = Process.Start(StartInfo("dotnet", $"prireNo.dll --urls {address}"))!;
        var output = new StringBuilder();
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        using var client = new HttpClient { BaseAddress = address };
        for (var attempt = 0; attempt < 240; attempt++)
        {
            Assert.False(process.HasExited, $"the server stopped: {output}");
            try
            {
                await client.GetAsync("/api/Environment");
                return (process, output, address);
            }
            catch (HttpRequestException)
            {
                await Task.Delay(500);
            }
        }
        throw new TimeoutException($"the server did not answer: {output}");
    }

    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        Database.Dispose();
        Directory.Delete(Folder, true);
    }

    private ProcessStartInfo StartInfo(string fileName, string arguments)
    {
        var home = Path.Combine(Folder, "home");
        Directory.CreateDirectory(home);
        var startInfo = new ProcessStartInfo(fileName, arguments)
        {
            WorkingDirectory = Folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        startInfo.Environment["HOME"] = home;
        startInfo.Environment.Remove("XDG_DATA_HOME");
        startInfo.Environment.Remove("ASPNETCORE_ENVIRONMENT");
        return startInfo;
    }

    private static string FindRepositoryRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory!.FullName, "prireNo.sln")))
        {
            directory = directory.Parent;
        }
        return directory.FullName;
    }
}
