/*
 * Writes diagnostics to the console. Level-gated text goes to standard output and everything else
 * goes to standard error. Per-source messages print only when the source's full type name starts
 * with one of the colon-separated prefixes in enabledTypes.
 */
using System;
internal class Logger
{
	public static readonly int Level;
	private static string enabledTypes;
	/// <summary>
	/// Prints only when Level is at least the requested level.
	/// </summary>
	public static void WriteLineAtLevel(int level, string text)
	{
		if (Logger.Level >= level)
		{
			Console.Out.WriteLine(text);
		}
	}
	public static void WriteLineError(object message)
	{
		Console.Error.WriteLine(message);
		if (message is Exception)
		{
			LangSupport.PrintStackTrace((Exception)message, Console.Error);
		}
	}
	public static void Write(object message)
	{
		Console.Error.Write(message);
	}
	public static void WriteLineFor(object source, object message)
	{
		if (Logger.IsEnabledFor(source))
		{
			Console.Error.WriteLine(source.GetType().FullName + " : " + ((message == null) ? null : message.ToString()));
		}
	}
	public static void WriteLineForAtLevel(object source, int level, object message)
	{
		if (Logger.Level >= level && Logger.IsEnabledFor(source))
		{
			Console.Error.WriteLine(source.GetType().FullName + " : " + ((message == null) ? null : message.ToString()));
		}
	}
	public static void WriteFor(object source, object message)
	{
		if (Logger.IsEnabledFor(source))
		{
			Console.Error.Write(source.GetType().FullName + " : " + ((message == null) ? null : message.ToString()));
		}
	}
	public static bool IsEnabledFor(object source)
	{
		return Logger.IsTypeEnabled(source.GetType().FullName);
	}
	/// <summary>
	/// A null enabledTypes disables every type, and empty segments are skipped. With "a.B:c" and
	/// type "c.D", the segment before the first colon fails, the loop ends because no further colon
	/// exists, and the tail segment "c" matches, so the result is true.
	/// </summary>
	public static bool IsTypeEnabled(string typeName)
	{
		string prefixes;
		if ((prefixes = Logger.enabledTypes) == null)
		{
			return false;
		}
		int i = -1;
		int num = prefixes.IndexOf(':', 0);
		while (num > i)
		{
			string text = LangSupport.SubstringBetween(prefixes, i + 1, num);
			if (text.Length > 0 && typeName.StartsWith(text))
			{
				return true;
			}
			i = num;
			num = prefixes.IndexOf(':', i + 1);
		}
		num = prefixes.Length;
		if (num > i + 1)
		{
			string text = LangSupport.SubstringBetween(prefixes, i + 1, num);
			if (text.Length > 0 && typeName.StartsWith(text))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Writes the message to standard error, then throws an Exception carrying the same text.
	/// </summary>
	public static void ThrowError(object source, object message)
	{
		Console.Error.WriteLine(source.GetType().FullName + " : " + ((message == null) ? null : message.ToString()));
		throw new Exception(source.GetType().FullName + " : " + ((message == null) ? null : message.ToString()));
	}
	public static void Fatal(object message)
	{
		Console.Error.WriteLine("FATAL: " + ((message == null) ? null : message.ToString()));
		throw new Exception("FATAL: " + ((message == null) ? null : message.ToString()));
	}
	public static void WriteAtLevel(int level, string text)
	{
		if (Logger.Level >= level)
		{
			Console.Out.Write(text);
		}
	}
	public static void WriteException(Exception exception)
	{
		LangSupport.PrintStackTrace(exception, Console.Error);
	}
	public static void WriteStackTrace()
	{
		Logger.WriteException(new Exception());
	}
}
