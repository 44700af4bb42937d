// The phone stand-in program: `dotnet run --project stubs/Device [-- --data DIR]` starts the app as Android would
// and shows its screen as text; commands are typed one per line (see Phone).
using System;
using Device;

var dataDir = ".device";
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--data")
        dataDir = args[i + 1];
}

var output = new object();
void Write(string text)
{
    lock (output)
    {
        Console.WriteLine();
        Console.Write(text);
    }
}

using (var phone = new Phone(dataDir))
{
    phone.ScreenChanged += Write;
    phone.Crashed += crash => Console.Error.WriteLine($"!! crash: {crash}");
    phone.Start();
    Write(phone.Screen());

    string line;
    while ((line = Console.ReadLine()) != null)
    {
        if (line.Trim() == "quit")
            break;
        try
        {
            Write(phone.Run(line));
        }
        catch (Exception ex)
        {
            Write($"?? {ex.Message}\n");
        }
    }
}
