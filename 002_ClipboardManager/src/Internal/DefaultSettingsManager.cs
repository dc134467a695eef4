/*
 * Keeps named settings in an object dictionary. Each property reads through GetSetting with its
 * own default and writes through SetSetting. Reading an absent setting stores its default, so the
 * next save includes it. Every write saves all settings to sm.sav and then raises SettingsChanged.
 * Loading replaces the dictionary with the file's items, converting each value by its recorded
 * type name, and drops items whose type is unsupported or whose value fails to parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ClipboardManager.Base;

namespace ClipboardManager.Internal
{
	internal class DefaultSettingsManager : BaseSerializable, ISettingsManager
	{
		#region ISettingsManager Members

		public event Action SettingsChanged;

		// settings

		public QueueMode Mode
		{
			get { return GetSetting<QueueMode>("Mode", QueueMode.Auto); }
			set { SetSetting<QueueMode>("Mode", value); }
		}

		public int QueueSize
		{
			get { return GetSetting<int>("QueueSize", 250); }
			set { SetSetting<int>("QueueSize", value); }
		}

		public bool Suspend
		{
			get { return GetSetting<bool>("Suspend", false); }
			set { SetSetting<bool>("Suspend", value); }
		}

		public bool LockQueue
		{
			get { return GetSetting<bool>("LockQueue", false); }
			set { SetSetting<bool>("LockQueue", value); }
		}

		public bool AllowDuplicates
		{
			get { return GetSetting<bool>("AllowDuplicates", true); }
			set { SetSetting<bool>("AllowDuplicates", value); }
		}

		public bool ShowBalloons
		{
			get { return GetSetting<bool>("ShowBalloons", true); }
			set { SetSetting<bool>("ShowBalloons", value); }
		}

		public bool SaveOnExit
		{
			get { return GetSetting<bool>("SaveOnExit", true); }
			set { SetSetting<bool>("SaveOnExit", value); }
		}

		public bool PromptExit
		{
			get { return GetSetting<bool>("PromptExit", true); }
			set { SetSetting<bool>("PromptExit", value); }
		}

		public bool CleanOnStartup
		{
			get { return GetSetting<bool>("CleanOnStartup", false); }
			set { SetSetting<bool>("CleanOnStartup", value); }
		}

		public bool CleanOnExit
		{
			get { return GetSetting<bool>("CleanOnExit", false); }
			set { SetSetting<bool>("CleanOnExit", value); }
		}

		public bool CloseToTray
		{
			get { return GetSetting<bool>("CloseToTray", false); }
			set { SetSetting<bool>("CloseToTray", value); }
		}

		public bool MinimizeToTray
		{
			get { return GetSetting<bool>("MinimizeToTray", true); }
			set { SetSetting<bool>("MinimizeToTray", value); }
		}

		public bool MinimizeOnStartup
		{
			get { return GetSetting<bool>("MinimizeOnStartup", false); }
			set { SetSetting<bool>("MinimizeOnStartup", value); }
		}

		#endregion

		/// <summary>
		/// Get a setting
		/// </summary>
		/// <param name="name">identifier of setting</param>
		/// <param name="defaultSetting">Value stored and returned if the setting does not exist</param>
		private T GetSetting<T>(string name, T defaultSetting)
		{
			// check if this exists in the list of settings
			if (!_settings.ContainsKey(name))
			{
				_settings.Add(name, defaultSetting);
			}

			// The cast unboxes, so a stored value of another type under this name throws
			// InvalidCastException.
			return (T)_settings[name];
		}

		/// <summary>
		/// Store a setting, save all settings and alert subscribers of the change
		/// </summary>
		/// <param name="name">Unique name of setting</param>
		private void SetSetting<T>(string name, T value)
		{
			// Add the setting if it doesnt exist									
			if (!_settings.ContainsKey(name))
			{
				_settings.Add(name, value);
			}
			else
			{
				_settings[name] = value;
			}

			// Save settings
			Serialize();

			// The file is written before subscribers are told; if Serialize throws,
			// SettingsChanged is not raised.
			if (SettingsChanged != null)
			{
				SettingsChanged();
			}
		}		

		// Registered settings					
		private Dictionary<string, object> _settings = new Dictionary<string, object>();
					
		public override string XmlTagName
		{
			get { return "Settings"; }
		}

		public override string XmlFileName
		{
			get { return "sm.sav"; }
		}

		public override void BaseSerialize(XElement rootEl)
		{
			// Type is recorded as the runtime type name (for example System.Int32) for
			// GetSettingTypeValue to resolve. Value uses ToString: bools write True or False,
			// which bool.TryParse accepts, and enums write the member name that Enum.Parse reads.
			rootEl.Add(
					new XElement("Settings",
							from s in _settings.Keys
							select
								new XElement("Item",
									new XAttribute("Name", s),
									new XAttribute("Type", _settings[s].GetType().ToString()),
									new XAttribute("Value", _settings[s].ToString())
								)
						)
				);
		}

		public override void BaseDeSerialize(XElement rootEl)
		{
			var settings = rootEl.Element("Settings");

			if (settings != null)
			{
				// Cleared only when a Settings element exists; without one, the current values
				// stay.
				_settings.Clear();

				foreach (XElement ele in settings.Elements("Item"))
				{
					var name = ele.Attribute("Name").Value;
					var type = ele.Attribute("Type").Value;
					var value = ele.Attribute("Value").Value;

					object objVal = null;
					// Items that fail conversion are skipped, so reading that setting later
					// returns its property default.
					if (GetSettingTypeValue(type, value, out objVal))
					{
						if (!_settings.ContainsKey(name))
						{
							_settings.Add(name, objVal);
						}
						else
						{
							_settings[name] = objVal;
						}
					}
				}
			}
		}

		private bool GetSettingTypeValue(string typeStr, string valueStr, out object obj)
		{
			var type = Type.GetType(typeStr);

			obj = null;

			if (type == typeof(int))
			{
				int intVal = -1;
				if (int.TryParse(valueStr, out intVal))
				{
					obj = intVal;
					return true;
				}
			}
			else if (type == typeof(Boolean))
			{
				Boolean bVal = false;
				if (bool.TryParse(valueStr, out bVal))
				{
					obj = bVal;
					return true;
				}
			}
			else if (type == typeof(String))
			{
				obj = valueStr;
				return true;
			}
			else if (type.BaseType == typeof(Enum))
			{
				// enum
				obj = Enum.Parse(type, valueStr);
				// Reached only when Enum.Parse succeeds; an unknown member name throws instead of
				// returning false like the TryParse branches.
				return true;
			}

			return false;
		}
	}
}
