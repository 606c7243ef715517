/*
 * Small helpers: a null-checked action call, an extension that adds an array to a list, and a base
 * whose logger name subclasses set.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public static class LangUtils
	{
		public static void InvokeEvent(Action action)
		{
			if (action != null)
				action();
		}

		public static void AddArray<T>(this List<T> list, T[] array)
		{
			list.AddRange(array);
		}
	}

	public class LoggerSingleton<T>
	{
		public string loggerName { get; private set; }

		protected void SetLoggerName(string name)
		{
			loggerName = name;
		}
	}
}
