using System;
using System.IO;

/// <summary>
/// Starts GalnoDor as the engine would on a device and plays the commands, one a line, from a file or
/// from standard input: wait S, tap [X Y], key K, call Type.Method [args], screen, quit.
/// Options: --data DIR (the device's persistent data folder), --seed N (random numbers),
/// --web PORT (serves the stand-in for the web hosts on 127.0.0.1:PORT; point http_proxy at it).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string data = "playerdata", file = null;
		int? seed = null;
		Web.Responder web = null;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--data": data = args[++i]; break;
				case "--seed": seed = int.Parse(args[++i]); break;
				case "--web": web = Web.Responder.Start(int.Parse(args[++i])); break;
				default: file = args[i]; break;
			}
		}
		var input = file == null ? System.Console.In : new StreamReader(file);
		Host.Start(data, seed);
		string line;
		while ((line = input.ReadLine()) != null)
			if (!Host.Run(line)) break;
		if (line == null) Host.Run("quit");
		web?.Dispose();
		return 0;
	}
}
