/*
 * Keeps the add-in's preferences and its app-mode keys (trial and licence state) as strings in
 * the current user's registry, under two keys of their own. A value that was never stored reads
 * as "" or as the default the caller gives, so callers can tell a first load from a stored value.
 */
using System;
using Microsoft.Win32;

namespace ReminderForwarding
{
	public class SettingsUtil
	{
		private const string PREFERENCES_KEY = "Software\\ReminderForwarding\\Preferences";
		private const string APP_MODE_KEY = "Software\\ReminderForwarding\\AppMode";

		public static string getUserPreference(string key)
		{
			return getUserPreference(key, "");
		}

		public static string getUserPreference(string key, string defaultValue)
		{
			return ReadValue(PREFERENCES_KEY, key, defaultValue);
		}

		public static void setUserPreference(string key, string value)
		{
			WriteValue(PREFERENCES_KEY, key, value);
		}

		public static string GetAppModeKey(string key)
		{
			return ReadValue(APP_MODE_KEY, key, "");
		}

		public static void SetAppModeKey(string key, string value)
		{
			WriteValue(APP_MODE_KEY, key, value);
		}

		private static string ReadValue(string registryKey, string name, string defaultValue)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKey))
			{
				object value = (key == null) ? null : key.GetValue(name);
				return (value == null) ? defaultValue : value.ToString();
			}
		}

		private static void WriteValue(string registryKey, string name, string value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKey))
			{
				key.SetValue(name, value);
			}
		}
	}
}
