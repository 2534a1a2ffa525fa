/*
 * Lets one key type its text, send its own key, or send a chord of modifiers plus a combo key
 * followed by a tap of the base key. PrepareKey resolves KeyComboKey to a scan code from the
 * shared table and must run first; Send picks the mode from which scan codes remain 0xffff.
 */
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

namespace SyreRex.Keyboard
{
	class ComboKey : AnyKey
	{
		[Localizable(true)]
		public Keys KeyComboKey { get; set; }

		/// <summary>
		/// 0xffff marks that no combo key was resolved, so Send falls back to text or the plain
		/// key.
		/// </summary>
		protected ushort comboKeyScanCode = 0xffff;

		public override bool PrepareKey()
		{
			if (!base.PrepareKey())
				return false;

			if (KeyComboKey != Keys.None)
			{
				// Masking drops the modifier bits, so Ctrl+C keeps only C; Send reapplies the
				// modifiers.
				Keys keyCode = KeyComboKey & Keys.KeyCode;
				if (keyCode == Keys.None)
				{
					Trace.WriteLine(string.Format("ComboKey.PrepareKey, keyCode is None for key {0}", Name));
					return false;
				}

				if (!scanCodeTable.ContainsKey(keyCode))
				{
					Trace.WriteLine(string.Format("ComboKey.PrepareKey, undefined KeyName {0} for key {1}", keyCode, Name));
					return false;
				}

				comboKeyScanCode = scanCodeTable[keyCode];
			}

			return true;
		}

		public override bool Send(Keys keyboardState, bool keyDown, bool keyHold)
		{
			// send string
			if (comboKeyScanCode == 0xffff && keyScanCode == 0xffff)
				return string.IsNullOrEmpty(Text) || WindowsApi.SendString(Text, keyDown);

			// send key
			if (comboKeyScanCode == 0xffff)
				return base.Send(keyboardState, keyDown, keyHold);

			// send combo
			if (!keyDown)
				return true;

			// The combo is pressed and released on key-down only, so key-up sends nothing.
			if (!SendKey(KeyComboKey & Keys.Modifiers, comboKeyScanCode, true))
				return false;

			if (!SendKey(KeyComboKey & Keys.Modifiers, comboKeyScanCode, false))
				return false;

			if (keyScanCode != 0xffff)
			{
				// The base key is tapped with the current keyboardState modifiers, not the
				// combo's.
				if (!SendKey(keyboardState, keyScanCode, true))
					return false;

				if (!SendKey(keyboardState, keyScanCode, false))
					return false;
			}

			return true;
		}
	}
}
