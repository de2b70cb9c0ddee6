/*
 * A named setting held as a string. Init finds the static ConfigVar fields marked with
 * [ConfigVar(...)] in this assembly, creates each with its default and registers it by name, so the
 * console can set or print it by that name. Vars with the Save flag are written to a config file as
 * name "value" lines, which the console's exec command reads back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Unity.Sample.Core
{
	public class ConfigVar
	{
		[Flags]
		public enum Flags
		{
			None = 0,
			/// <summary>Written by Save and SaveChangedVars.</summary>
			Save = 1 << 0
		}

		/// <summary>
		/// Every registered var by name; the console looks names up here.
		/// </summary>
		public static readonly Dictionary<string, ConfigVar> ConfigVars = new Dictionary<string, ConfigVar>();

		public readonly string name;
		public readonly string description;
		public readonly string defaultValue;
		public readonly Flags flags;

		/// <summary>
		/// Set when Value takes a different string, cleared when the var is saved.
		/// </summary>
		public bool changed;

		private string _value;
		private int _intValue;

		public ConfigVar(string name, string description, string defaultValue, Flags flags = Flags.None)
		{
			this.name = name;
			this.description = description ?? "";
			this.defaultValue = defaultValue ?? "";
			this.flags = flags;
			SetValue(this.defaultValue);
			changed = false;
		}

		/// <summary>
		/// The text of the var. A different value marks the var changed.
		/// </summary>
		public string Value
		{
			get => _value;
			set
			{
				value ??= "";
				if (_value == value)
					return;
				SetValue(value);
				changed = true;
			}
		}

		/// <summary>
		/// The value read as a whole number; text that is not one reads as 0.
		/// </summary>
		public int IntValue => _intValue;

		/// <summary>
		/// True for a non-zero number ("1"); false for "0", "" and other text.
		/// </summary>
		public bool BoolValue => _intValue != 0;

		private void SetValue(string value)
		{
			_value = value;
			if (!int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _intValue))
				_intValue = 0;
		}

		/// <summary>
		/// Creates the vars of every static ConfigVar field marked with ConfigVarAttribute in this
		/// assembly, sets each to its default and registers it by name. Each call starts again from
		/// the defaults; the saved values come back when the config file is executed.
		/// </summary>
		public static void Init()
		{
			ConfigVars.Clear();

			foreach (var type in typeof(ConfigVar).Assembly.GetTypes())
			{
				foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					var attribute = field.GetCustomAttribute<ConfigVarAttribute>();
					if (attribute == null)
						continue;

					if (!field.FieldType.IsAssignableFrom(typeof(ConfigVar)))
					{
						Debug.LogError("ConfigVar attribute on a field that is not a ConfigVar: " + type.Name + "." + field.Name);
						continue;
					}

					var varName = string.IsNullOrEmpty(attribute.Name)
						? type.Name.ToLowerInvariant() + "." + field.Name.ToLowerInvariant()
						: attribute.Name;

					if (ConfigVars.ContainsKey(varName))
					{
						Debug.LogError("Trying to register ConfigVar " + varName + " twice (" + type.Name + "." + field.Name + ")");
						continue;
					}

					var configVar = new ConfigVar(varName, attribute.Description, attribute.DefaultValue, attribute.Flags);
					field.SetValue(null, configVar);
					ConfigVars.Add(varName, configVar);
				}
			}
		}

		/// <summary>
		/// Writes every var with the Save flag as a name "value" line and clears their changed
		/// marks.
		/// </summary>
		public static void Save(string filename)
		{
			try
			{
				var text = new StringBuilder();
				foreach (var configVar in ConfigVars.Values)
				{
					if ((configVar.flags & Flags.Save) == Flags.None)
						continue;
					text.Append(configVar.name).Append(' ').Append(Quote(configVar.Value)).Append('\n');
				}

				File.WriteAllText(filename, text.ToString());

				foreach (var configVar in ConfigVars.Values)
				{
					if ((configVar.flags & Flags.Save) != Flags.None)
						configVar.changed = false;
				}

				Debug.Log("saved: " + filename);
			}
			catch (Exception e)
			{
				Debug.LogError("Exception saving config file " + filename + ": " + e.Message);
			}
		}

		/// <summary>
		/// Saves the file only when a var with the Save flag has changed since the last save.
		/// </summary>
		public static void SaveChangedVars(string filename)
		{
			foreach (var configVar in ConfigVars.Values)
			{
				if ((configVar.flags & Flags.Save) != Flags.None && configVar.changed)
				{
					Save(filename);
					return;
				}
			}
		}

		/// <summary>
		/// The value in double quotes, with quotes and backslashes escaped by a backslash.
		/// </summary>
		private static string Quote(string value)
		{
			return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}
	}
}
