/*
 * Starts mono Launcher.exe on a data folder and writes one command per line to its input. An
 * output event handler appends every printed line to a shared list. A screen is the run of lines
 * up to a "--" line. Read consumes lines from the position in read onward, and each Do returns the
 * screen its command printed. Waits on the list's monitor, which the handler pulses, let the test
 * thread block until lines arrive. Settings are kept in the folder's "save" file, and Saved and
 * Save read and write it with BinaryFormatter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using SysaTro;
using Xunit;

// A device: the launcher on its data folder, driven as a user drives it, against the server stand-in on 44380.
sealed class Phone : IDisposable
{
    /// <summary>
    /// Phone number to the folder registered for it. It is static, so it is shared by every test in
    /// the run.
    /// </summary>
    static readonly Dictionary<string, string> signedIn = new Dictionary<string, string>();
    readonly Process process;
    readonly StreamWriter input;
    readonly List<string> output = new List<string>();
    /// <summary>
    /// read is the index of the next unconsumed line. commandStart is the list's length when the
    /// last command was sent.
    /// </summary>
    int read, commandStart;

    public Phone(string folder, string options = "")
    {
        process = Process.Start(new ProcessStartInfo("mono", $"{AppDomain.CurrentDomain.BaseDirectory}/Launcher.exe {folder} {options}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
            StandardOutputEncoding = Encoding.UTF8,
        });
        // No byte-order mark goes before the first command, and AutoFlush sends each command at
        // once; a buffered command would leave Read waiting for a screen that never comes.
        input = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false)) { AutoFlush = true };
        process.OutputDataReceived += (sender, e) =>
        {
            lock (output)
            {
                // Null data marks the end of the stream. Mapping it to "--" closes the last
                // screen, so a reader of an exited launcher is not left waiting.
                output.Add(e.Data ?? "--");
                Monitor.PulseAll(output);
            }
        };
        process.BeginOutputReadLine();
        Screen = Read();
    }

    public string Screen { get; private set; }

    public static string NewFolder() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    // A copy of the data folder of a user who has registered and signed in from the launcher (once a run).
    public static string SignedIn(string phone)
    {
        if (!signedIn.ContainsKey(phone))
        {
            string folder = NewFolder();
            using (var device = new Phone(folder))
            {
                device.Do("type edtHint " + phone);
                device.Do("click btnSend");
                device.Do("type edtHint " + Server.Code(44380, phone));
                Assert.Contains("ListView #listView", device.Do("click btnSend"));
                device.Do("home");
            }
            signedIn[phone] = folder;
        }
        string copy = NewFolder();
        Directory.CreateDirectory(copy);
        // Only the "save" file is copied, so changes in one copy never reach the cached folder or
        // other copies.
        File.Copy(Path.Combine(signedIn[phone], "save"), Path.Combine(copy, "save"));
        return copy;
    }

    public static Settings Saved(string folder)
    {
        using (Stream file = File.OpenRead(Path.Combine(folder, "save")))
            return (Settings)new BinaryFormatter().Deserialize(file);
    }

    public static void Save(string folder, Settings settings)
    {
        using (Stream file = File.Create(Path.Combine(folder, "save")))
            new BinaryFormatter().Serialize(file, settings);
    }

    // The lines up to the end of the next screen.
    string Read()
    {
        var lines = new List<string>();
        lock (output)
            while (true)
            {
                while (read >= output.Count)
                    Assert.True(Monitor.Wait(output, 60000), "no screen");
                string line = output[read++];
                if (line == "--")
                    return string.Join("\n", lines);
                lines.Add(line);
            }
    }

    public string Do(string command)
    {
        // Set under the lock before the command is written, so every line the command prints lies
        // at or after this index.
        lock (output)
            commandStart = output.Count;
        input.WriteLine(command);
        return Screen = Read();
    }

    public string Printed
    {
        get
        {
            lock (output)
                return string.Join("\n", output);
        }
    }

    // Waits until a line with this text is printed after the last command: a screen (seen every second) or a
    // notification or sound.
    public void Expect(string text, int seconds = 40)
    {
        // Captured once, because each "wait 1" moves commandStart. Searching from here keeps lines
        // printed during the waits.
        int from = commandStart;
        for (DateTime end = DateTime.Now.AddSeconds(seconds); ; Do("wait 1"))
        {
            lock (output)
                if (output.Skip(from).Any(line => line.Contains(text)))
                    return;
            Assert.True(DateTime.Now < end, "not printed: " + text);
        }
    }

    public void Dispose()
    {
        // Kill ends the launcher at once. Tests that read the save file first send "home".
        if (!process.HasExited)
            process.Kill();
    }
}
