/*
 * Maps action names to key combos, each a hold-key bitmask plus a key code, starting from built-in
 * defaults and persisting to km.sav. Queries convert a stored combo into ctrl/shift/alt flags, a
 * Windows Forms Keys value or display text, and find the action a pressed combo belongs to. SetKey
 * and SetDefaults write the file immediately. Loading resets to the defaults and then applies the
 * file's entries. The bitmask uses 1 for Ctrl, 2 for Shift and 4 for Alt; GetHeldKeys builds it
 * and PopulateHoldKeys unpacks it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using ClipboardManager.Data;
using ClipboardManager.Base;
namespace ClipboardManager.Internal
{
	internal class DefaultKeyManager : BaseSerializable, IKeyManager
	{		
		/// <summary>
		/// Keyed by action name such as "KeyQueue1"; PopulateHoldKeys, IsKeyCombo and SetKey throw
		/// for a name that is not present.
		/// </summary>
		public Dictionary<string, KeyCombo> _keyMap = new Dictionary<string, KeyCombo>();

		public DefaultKeyManager()
		{
			LoadDefaults();
		}

		private void LoadDefaults()
		{
			// Queue slots default to Ctrl plus a digit key (mask 1), with KeyQueue0 on the 0 key.
			_keyMap["KeyQueue1"] = new KeyCombo(1, (int)Keys.D1);
			_keyMap["KeyQueue2"] = new KeyCombo(1, (int)Keys.D2);
			_keyMap["KeyQueue3"] = new KeyCombo(1, (int)Keys.D3);
			_keyMap["KeyQueue4"] = new KeyCombo(1, (int)Keys.D4);
			_keyMap["KeyQueue5"] = new KeyCombo(1, (int)Keys.D5);
			_keyMap["KeyQueue6"] = new KeyCombo(1, (int)Keys.D6);
			_keyMap["KeyQueue7"] = new KeyCombo(1, (int)Keys.D7);
			_keyMap["KeyQueue8"] = new KeyCombo(1, (int)Keys.D8);
			_keyMap["KeyQueue9"] = new KeyCombo(1, (int)Keys.D9);
			_keyMap["KeyQueue0"] = new KeyCombo(1, (int)Keys.D0);

			// The remaining actions default to Ctrl+Shift (mask 3).
			_keyMap["KeyQuickView"] = new KeyCombo(3, (int)Keys.A);

			_keyMap["KeyOpenApp"] = new KeyCombo(3, (int)Keys.Q);

			_keyMap["KeyLockQueue"] = new KeyCombo(3, (int)Keys.L);

			_keyMap["KeyMinimizeApp"] = new KeyCombo(3, (int)Keys.W);

			_keyMap["KeySetup"] = new KeyCombo(3, (int)Keys.F1);
		}

		public void SetDefaults()
		{
			// Defaults overwrite entries of the same name but keep any other names already in the
			// map.
			LoadDefaults();
			
			Serialize();
		}

		/// <summary>
		/// Get user readable key name given an index on the keystroke.
		/// </summary>
		public string GetQueueKeyName(int index)
		{
			string setting = "";
			switch (index)
			{
				// Index 0 maps to KeyQueue1 and index 9 to KeyQueue0, following the digit row; any
				// other index returns the empty setting without calling GetKeyString.
				case 0:
					setting = "KeyQueue1";
					break;
				case 1:
					setting = "KeyQueue2";
					break;
				case 2:
					setting = "KeyQueue3";
					break;
				case 3:
					setting = "KeyQueue4";
					break;
				case 4:
					setting = "KeyQueue5";
					break;
				case 5:
					setting = "KeyQueue6";
					break;
				case 6:
					setting = "KeyQueue7";
					break;
				case 7:
					setting = "KeyQueue8";
					break;
				case 8:
					setting = "KeyQueue9";
					break;
				case 9:
					setting = "KeyQueue0";
					break;
				default:
					return setting;
			}

			return GetKeyString(setting);
		}

		public string GetKeyString(string action)
		{
			string holdKeyDisplay = "";
			string keyString = "";
			KeyConversion.PopulateReadableKeyCombo(action, ref holdKeyDisplay, ref keyString);

			return holdKeyDisplay + "-" + keyString;
		}

		public Keys GetFormKey(string action)
		{
			// Populate the hold keys based the keymapping
			bool bCtrl = false, bShift = false, bAlt = false;
			int iKey = 0;
			PopulateHoldKeys(action, ref bCtrl, ref bShift, ref bAlt, ref iKey);

			// convert hold keys to Key
			Keys kControl = Keys.None;
			if (bCtrl) kControl = Keys.Control;
			if (bShift) kControl |= Keys.Shift;
			if (bAlt) kControl |= Keys.Alt;

			// Combine key and hold keys
			kControl = kControl | (Keys)iKey;

			// Example: mask 3 with key D1 gives Keys.Control | Keys.Shift | Keys.D1.
			return kControl;
		}

		public void PopulateHoldKeys(string name, ref bool ctrl, ref bool shift, ref bool alt, ref int key)
		{
			if (!_keyMap.ContainsKey(name))
			{
				throw new System.Exception("Key named '" + name + "' not available.");
			}

			// default everything to false
			ctrl = false;
			shift = false;
			alt = false;
			
			// Search for key on keymapping with matching name
			KeyCombo combo = _keyMap[name];

			// populate key
			key = combo.Key;

			// populate holdkeys
			switch (combo.HoldKeys)
			{
			// Each case is one value of the 1/2/4 bitmask; a mask of 0 or above 7 leaves all three
			// flags false while key is still set.
			case 1:
				ctrl = true;
				break;
			case 2:
				shift = true;
				break;
			case 4:
				alt = true;
				break;
			case 3:
				ctrl = shift = true;
				break;
			case 5:
				ctrl = alt = true;
				break;
			case 6:
				shift = alt = true;
				break;
			case 7:
				ctrl = shift = alt = true;
				break;
			}
		}

		public string GetKeyComboName(bool ctrlHeld, bool shiftHeld, bool altHeld, int key)
		{
			var holdKeys = GetHeldKeys(ctrlHeld, shiftHeld, altHeld);
			var testKeyCombo = new KeyCombo(holdKeys, key);

			// Returns the first action, in the dictionary's enumeration order, whose combo Equals
			// the tested one, or null when none matches.
			foreach (var name in _keyMap.Keys)
			{
				if (_keyMap[name].Equals(testKeyCombo))
				{
					return name;
				}
			}

			return null;
		}

		public bool IsKeyCombo(string name, bool ctrlHeld, bool shiftHeld, bool altHeld, int key)
		{
			if (!_keyMap.ContainsKey(name))
			{
				throw new System.Exception("Key named '" + name + "' no available.");
			}

			var holdKeys = GetHeldKeys(ctrlHeld, shiftHeld, altHeld);

			// The held set must match exactly: holding Ctrl+Shift does not match a combo stored as
			// Ctrl only.
			return (_keyMap[name].HoldKeys == holdKeys && _keyMap[name].Key == key);
		}

		public void SetKey(string name, bool ctrl, bool shift, bool alt, int key)
		{
			if (!_keyMap.ContainsKey(name))
			{
				throw new System.Exception("Key named '" + name + "' no available.");
			}
			
			// build hold keys
			int holdKeys = GetHeldKeys(ctrl, shift, alt);

			// a key needs a holdkey otherwise it will kill the event of the keystroke event
			if (holdKeys == 0)
			{
				// Thrown before the map changes, so the old combo and the saved file stay as they
				// were.
				throw new System.Exception("Key named '" + name + "' must have at least one held key");
			}			

			// add key/value pair
			_keyMap[name] = new KeyCombo(holdKeys, key);

			// save data immediately after a change
			Serialize();
		}

		public override string XmlTagName
		{
			get
			{
				return "KeyMapping";
			}
		}

		public override string XmlFileName
		{
			get { return "km.sav"; }
		}

		public override void BaseSerialize(XElement rootEl)
		{
			// Because the inner element reuses the name KeyMapping, the file nests
			// KeyMapping/KeyMapping/Item. Each value is written with KeyCombo.ToString and read
			// back with KeyCombo.FromString.
			rootEl.Add(
					new XElement("KeyMapping",
						from k in _keyMap.Keys
						select
							new XElement("Item",
								new XAttribute("Key", k),
								new XAttribute("Value", _keyMap[k].ToString())
							)
						)
				);
		}

		public override void BaseDeSerialize(XElement rootEl)
		{
			var keyMapping = rootEl.Element("KeyMapping");

			if (keyMapping != null)
			{
				// The map is reset to the defaults only when the file holds a mapping, so actions
				// absent from the file keep their default combo.
				_keyMap.Clear();
				LoadDefaults();

				foreach (XElement itemEl in keyMapping.Elements("Item"))
				{
					// A missing Key or Value attribute throws, leaving the map as the defaults
					// plus the items read so far. Names that are not among the defaults are added
					// as well.
					var key = itemEl.Attribute("Key").Value;
					var value = itemEl.Attribute("Value").Value;

					// A key name listed twice in the file takes its last value.
					_keyMap[key] = KeyCombo.FromString(value);
				}
			}
		}

		private static int GetHeldKeys(bool ctrl, bool shift, bool alt)
		{
			int holdKeys = 0;

			if (ctrl)
			{
				// Example: ctrl and alt held give 1 | 4 = 5.
				holdKeys |= 1;
			}

			if (shift)
			{
				holdKeys |= 2;
			}

			if (alt)
			{
				holdKeys |= 4;
			}

			return holdKeys;
		}
	}
}
