using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The server stand-ins that test.sh starts: 44380 (the app's default) and 44390.
static class Server
{
    // The code that the server "sent" to the phone, from its outbox.
    public static string Code(int port, string phone)
    {
        string outbox = Path.Combine(Environment.GetEnvironmentVariable("RALVONO_TEST_DIR"), $"outbox{port}.txt");
        for (int tries = 0; !File.Exists(outbox) && tries < 50; tries++)
            Thread.Sleep(100);
        return File.ReadAllLines(outbox).Last(line => line.StartsWith(phone + " ")).Split(' ')[1];
    }

    public static string PasswordHash(string phone, string code)
    {
        return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(phone + code))).Replace("-", "").ToLower();
    }
}
