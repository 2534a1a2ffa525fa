/*
 * Drives one key of an on-screen keyboard, from picking its label to injecting its keystroke.
 * PrepareKey runs first: it turns the label placeholders into real text and looks KeyName up in
 * scanCodeTable to set keyScanCode. Send and SendKey then wrap that scan code with modifier scan
 * codes and hand them to WindowsApi.SendScanCodes. UpdateKey takes the keyboard state as one Keys
 * value, picks the label and checked state, and repaints only when one of them changed.
 * CalculateControlFontSize measures every distinct label, so the font size stays the same across
 * modifier states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace SyreRex.Keyboard
{
    /// <summary>
    /// One on-screen key with a label per modifier state and a scan code sent through WindowsApi.
    /// </summary>
    internal class AnyKey : KeyboardButton
    {
        /// <summary>
        /// Both events are raised after the base mouse handling and carry EventArgs.Empty, so a
        /// handler learns which key fired only from the sender.
        /// </summary>
        public event EventHandler KeyMouseDown;
        public event EventHandler KeyMouseUp;

        /// <summary>
        /// Localizable(true) lets the WinForms designer store these values per culture in
        /// resources, so one key can have different labels and key names for each layout.
        /// </summary>
        [Localizable(true)]
        public Keys KeyName { get; set; }

        [Localizable(true)]
        public Boolean KeyRepeatable { get; set; }

        [Localizable(true)]
        public Boolean KeyVisible { get; set; }

        [Localizable(true)]
        public string KeyText { get; set; }

        [Localizable(true)]
        public string KeyShiftText { get; set; }

        [Localizable(true)]
        public string KeyAltGrText { get; set; }

        [Localizable(true)]
        public string KeyAltGrShiftText { get; set; }

        [Localizable(true)]
        public string KeyCapsLockText { get; set; }

        /// <summary>
        /// These codes serve both as scanCodeTable entries and as the codes SendKey wraps around a
        /// key, so a pressed modifier key and a modifier added to another key send the same code.
        /// </summary>
        protected const ushort ShiftScanCode = 0x2A;
        protected const ushort AltGrScanCode = 0xE038;
        protected const ushort ControlScanCode = 0x1D;

        /// <summary>
        /// 0xFFFF marks "no scan code"; Send then does nothing and SendKey returns false.
        /// </summary>
        protected ushort keyScanCode = 0xFFFF;

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose(bool).
        /// </summary>
        private System.ComponentModel.IContainer components;

        // key name -> scan code
        protected static Dictionary<Keys, ushort> scanCodeTable = new Dictionary<Keys, ushort>()
        {
            { Keys.Oemtilde, 0x29 },
            { Keys.D1, 0x02 },
            { Keys.D2, 0x03 },
            { Keys.D3, 0x04 },
            { Keys.D4, 0x05 },
            { Keys.D5, 0x06 },
            { Keys.D6, 0x07 },
            { Keys.D7, 0x08 },
            { Keys.D8, 0x09 },
            { Keys.D9, 0x0A },
            { Keys.D0, 0x0B },
            { Keys.OemMinus, 0x0C },
            { Keys.Oemplus, 0x0D },
            { Keys.Q, 0x10 },
            { Keys.W, 0x11 },
            { Keys.E, 0x12 },
            { Keys.R, 0x13 },
            { Keys.T, 0x14 },
            { Keys.Y, 0x15 },
            { Keys.U, 0x16 },
            { Keys.I, 0x17 },
            { Keys.O, 0x18 },
            { Keys.P, 0x19 },
            { Keys.OemOpenBrackets, 0x1A },
            { Keys.OemCloseBrackets, 0x1B },
            { Keys.OemPipe, 0x2B },
            { Keys.A, 0x1E },
            { Keys.S, 0x1F },
            { Keys.D, 0x20 },
            { Keys.F, 0x21 },
            { Keys.G, 0x22 },
            { Keys.H, 0x23 },
            { Keys.J, 0x24 },
            { Keys.K, 0x25 },
            { Keys.L, 0x26 },
            { Keys.OemSemicolon, 0x27 },
            { Keys.OemQuotes, 0x28 },
            { Keys.OemBackslash, 0x56 },
            { Keys.Z, 0x2C },
            { Keys.X, 0x2D },
            { Keys.C, 0x2E },
            { Keys.V, 0x2F },
            { Keys.B, 0x30 },
            { Keys.N, 0x31 },
            { Keys.M, 0x32 },
            { Keys.Oemcomma, 0x33 },
            { Keys.OemPeriod, 0x34 },
            { Keys.OemQuestion, 0x35 },
            { Keys.Back, 0x0E },
            { Keys.Space, 0x39 },
            { Keys.Capital, 0x3A },
            { Keys.Shift, ShiftScanCode },
            { Keys.Alt, AltGrScanCode },
            { Keys.Delete, 0xE053 },
            { Keys.Left, 0xE04B },
            { Keys.Right, 0xE04D },
            { Keys.Oem8, 0x70 },
            { Keys.FinalMode, 0x73 },
            { Keys.KanaMode, 0x79 },
            { Keys.HanjaMode, 0x7B },
            { Keys.JunjaMode, 0x7D },
            { Keys.OemClear, 0xF0FE },

            { Keys.Tab, 0x0F },
            { Keys.Return, 0x1C },
            { Keys.Control, ControlScanCode },
        };

        public AnyKey()
        {
            // Builds only the components container; labels and scan code stay unset until
            // PrepareKey runs.
            InitializeComponent();
        }

        /// <summary>
        /// Normalises the label texts and resolves the scan code; returns false if KeyName is
        /// missing (except for ComboKey) or not in the table.
        /// </summary>
        public virtual bool PrepareKey()
        {
            // Visibility is copied from KeyVisible each time this runs, and UpdateKey skips keys
            // with KeyVisible false.
            this.Visible = this.KeyVisible;

            // Nulls become empty strings first, so the comparisons and the ToUpper call below
            // never see null.
            if (this.KeyText == null)
            {
                this.KeyText = string.Empty;
            }
            if (this.KeyShiftText == null)
            {
                this.KeyShiftText = string.Empty;
            }
            if (this.KeyAltGrText == null)
            {
                this.KeyAltGrText = string.Empty;
            }
            if (this.KeyAltGrShiftText == null)
            {
                this.KeyAltGrShiftText = string.Empty;
            }
            if (this.KeyCapsLockText == null)
            {
                this.KeyCapsLockText = string.Empty;
            }

            // "(Empty)" placeholders are cleared before the "(KeyText)" and "(UpperCase)" copies
            // below, so copying an "(Empty)" KeyText yields an empty label.
            if (String.Compare("(Empty)", this.KeyText) == 0)
            {
                this.KeyText = string.Empty;
            }
            if (String.Compare("(Empty)", this.KeyShiftText) == 0)
            {
                this.KeyShiftText = string.Empty;
            }
            if (String.Compare("(Empty)", this.KeyCapsLockText) == 0)
            {
                this.KeyCapsLockText = string.Empty;
            }
            if (String.Compare("(Empty)", this.KeyAltGrText) == 0)
            {
                this.KeyAltGrText = string.Empty;
            }
            if (String.Compare("(Empty)", this.KeyAltGrShiftText) == 0)
            {
                this.KeyAltGrShiftText = string.Empty;
            }

            // "(KeyText)" copies KeyText after any "(Empty)" in it has been cleared, so these
            // labels get the plain base text.
            if (String.Compare("(KeyText)", this.KeyShiftText) == 0)
            {
                this.KeyShiftText = this.KeyText;
            }
            if (String.Compare("(KeyText)", this.KeyCapsLockText) == 0)
            {
                this.KeyCapsLockText = this.KeyText;
            }
            if (String.Compare("(KeyText)", this.KeyAltGrText) == 0)
            {
                this.KeyAltGrText = this.KeyText;
            }
            if (String.Compare("(KeyText)", this.KeyAltGrShiftText) == 0)
            {
                this.KeyAltGrShiftText = this.KeyText;
            }
            // "(UpperCase)" uses the current culture's ToUpper; for example, KeyText "a" with
            // KeyShiftText "(UpperCase)" gives Shift label "A".
            if (String.Compare("(UpperCase)", this.KeyShiftText) == 0)
            {
                this.KeyShiftText = this.KeyText.ToUpper();
            }
            if (String.Compare("(UpperCase)", this.KeyCapsLockText) == 0)
            {
                this.KeyCapsLockText = this.KeyText.ToUpper();
            }
            // Runs after KeyAltGrText is resolved, so "(KeyAltGrText)" copies the final AltGr
            // label, not a placeholder.
            if (String.Compare("(KeyAltGrText)", this.KeyAltGrShiftText) == 0)
            {
                this.KeyAltGrShiftText = this.KeyAltGrText;
            }
            // The control text starts as the base label; OnTextChanged is overridden to do
            // nothing, so this set causes no repaint.
            this.Text = this.KeyText;

            // A ComboKey may have no KeyName and still pass, leaving keyScanCode at its current
            // value, which is 0xFFFF if it was never set.
            if (this.KeyName == Keys.None)
            {
                if (!(this is ComboKey))
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("AnyKey.PrepareKey, key ({0}) KeyName is None", this.Name));
                    return false;
                }
            }
            else
            {
                if (!AnyKey.scanCodeTable.ContainsKey(KeyName))
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("AnyKey.PrepareKey, undefined KeyName ({0}) for key ({1})", this.KeyName, this.Name));
                    return false;
                }
                else
                {
                    // Only a key found in the table gets a scan code, so Send stays a no-op for
                    // any key that failed here.
                    keyScanCode = AnyKey.scanCodeTable[KeyName];
                }
            }
            return true;
        }

        public virtual bool Send(Keys keyboardState, bool keyDown, bool keyHold)
        {
            // Send returns true for a key without a scan code and for a suppressed repeat; false
            // can come only from SendKey.
            bool retValue = true;

            // no valid scan code
            if (keyScanCode == 0xFFFF)
            {
                return true;
            }

            // auto-repeat disabled
            if (keyHold && !this.KeyRepeatable)
            {
                return retValue;
            }

            // Repeats while held carry no modifiers, so the modifier scan codes are only sent on
            // the first press and the release.
            Keys modifiers = keyHold ? Keys.None : keyboardState;

            // keyDown tells SendKey whether to put modifier codes before or after the main code,
            // and it also goes to SendScanCodes.
            retValue = this.SendKey(modifiers, keyScanCode, keyDown);

            return retValue;
        }

        protected bool SendKey(Keys modifiers, ushort scanCode, bool keyDown)
        {
            if (scanCode == 0xFFFF)
            {
                return false;
            }

            // The list starts with just the main code, and each modifier is added at the front on
            // press or at the end on release.
            List<ushort> scanCodes = new List<ushort>();

            // 1. main scan code
            scanCodes.Add(scanCode);

            // 2. modifiers
            if ((modifiers & Keys.Shift) != 0)
            {
                // Modifiers are pressed before the main key and released after it: Shift+Alt down
                // sends Alt, Shift, key; up sends key, Shift, Alt.
                scanCodes.Insert(keyDown ? 0 : scanCodes.Count, AnyKey.ShiftScanCode);
            }
            if ((modifiers & Keys.Alt) != 0)
            {
                scanCodes.Insert(keyDown ? 0 : scanCodes.Count, AnyKey.AltGrScanCode);
            }
            // Control is handled last, so on a press it ends up first: Shift+Alt+Control down
            // gives Control, Alt, Shift, key, and up gives key, Shift, Alt, Control.
            if ((modifiers & Keys.Control) != 0)
            {
                scanCodes.Insert(keyDown ? 0 : scanCodes.Count, AnyKey.ControlScanCode);
            }
            return WindowsApi.SendScanCodes(scanCodes.ToArray(), keyDown);
        }

        public virtual void UpdateKey(Keys keyboardState)
        {
            if (!KeyVisible)
            {
                return;
            }

            bool change = false;

            // keyboardState packs the modifier flags and one key code together; these masks split
            // them for the label choice and the checked test.
            Keys modifiers = keyboardState & Keys.Modifiers;
            Keys keyCode = keyboardState & Keys.KeyCode;

            // Alt wins over Shift: Alt alone shows the AltGr label, and Alt with Shift shows the
            // AltGr+Shift label. Shift alone shows the Shift label, and the Caps Lock label is
            // used only when neither modifier is set.
            string text = this.KeyText;
            if ((modifiers & Keys.Alt) != 0)
            {
                text = this.KeyAltGrText;
                if ((modifiers & Keys.Shift) != 0)
                {
                    text = this.KeyAltGrShiftText;
                }
            }
            else if ((modifiers & Keys.Shift) != 0)
            {
                text = this.KeyShiftText;

                // for Caps Lock + Shift states
                if ((keyCode & Keys.Capital) != 0 && (String.CompareOrdinal(this.KeyShiftText, this.KeyCapsLockText) == 0))
                {
                    // When Shift and Caps Lock labels match, for example "a", "A" and "A", Shift
                    // with Caps Lock shows "a", so Shift undoes Caps Lock for this key.
                    text = this.KeyText;
                }
            }
            else if ((keyCode & Keys.Capital) != 0)
            {
                text = this.KeyCapsLockText;
            }

            if (text == null)
            {
                text = string.Empty;
            }
            // Labels are compared before assigning, so an unchanged state causes no invalidate.
            if (text != this.Text)
            {
                this.Text = text;
                change = true;
            }

            // 'checked' state
            if (this.Checked)
            {
                // A key with a code part is checked only while that exact key code is active; a
                // modifier key while its modifier bit is set.
                if (((KeyName & Keys.KeyCode) != 0 && keyCode != KeyName)
                    || ((KeyName & Keys.Modifiers) != 0 && (modifiers & KeyName) == 0))
                {
                    this.Checked = false;
                    change = true;
                }
            }
            else
            {
                // For example, KeyName Keys.Shift has no key-code part and becomes checked
                // whenever the Shift bit is set. KeyName Keys.Capital becomes checked only when
                // the key code equals Keys.Capital.
                if (((KeyName & Keys.KeyCode) != 0 && keyCode == KeyName)
                    || ((KeyName & Keys.Modifiers) != 0 && (modifiers & KeyName) != 0))
                {
                    this.Checked = true;
                    change = true;
                }
            }

            // A single Invalidate covers both a label change and a checked change.
            if (change)
            {
                this.Invalidate();
            }
        }

        #region Overridden Virtual

        /// <summary>
        /// Control is not counted here, though UpdateKey also tracks its checked state.
        /// </summary>
        public bool IsStateKey()
        {
            if (KeyName == Keys.Shift || KeyName == Keys.Alt || KeyName == Keys.Capital)
                return true;
            return false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The base class handles the press before listeners run.
            base.OnMouseDown(e);
            if (this.KeyMouseDown != null)
            {
                this.KeyMouseDown(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Listeners get the release only after the base class has handled it.
            base.OnMouseUp(e);
            if (this.KeyMouseUp != null)
            {
                this.KeyMouseUp(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Suppresses base text-change handling; UpdateKey invalidates explicitly when the label
        /// changes.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            // do nothing...
        }

        /// <summary>
        /// Returns the smallest size that fits every distinct label, so the font does not jump when
        /// the modifier state changes.
        /// </summary>
        protected override float CalculateControlFontSize(Graphics graphics, Font baseFont, Size layoutSize)
        {
            // A return value of 0 means no size could be found; it is returned for missing input,
            // a key with an empty KeyText, and a KeyText that does not fit.
            if (graphics == null || baseFont == null || layoutSize.IsEmpty)
            {
                return 0;
            }

            // In the designer the placeholder labels are not resolved yet, so only the base
            // measurement is used.
            if (this.DesignMode)
            {
                return base.CalculateControlFontSize(graphics, baseFont, layoutSize);
            }

            if (String.IsNullOrEmpty(this.KeyText))
            {
                return 0;
            }

            // KeyText sets the starting size; the other labels can only make the result smaller
            // through Math.Min.
            float minFontSizeInPoints = myPainter.CalculateFontSize(graphics, baseFont, KeyText, layoutSize);
            if (minFontSizeInPoints == 0)
            {
                return 0;
            }

            Font textFont = baseFont;
            // Other labels are measured starting from the size that fits KeyText; a temporary font
            // is created only when it differs and disposed at the end.
            if (minFontSizeInPoints != baseFont.SizeInPoints)
            {
                textFont = new Font(baseFont.FontFamily, minFontSizeInPoints, baseFont.Style);
                if (textFont == null)
                    return 0;
            }

            // A label that equals one already measured is skipped, because it would give the same
            // size.
            float fontSizeInPoints = 0f;

            if (!String.IsNullOrEmpty(this.KeyShiftText) && this.KeyShiftText != this.KeyText)
            {
                fontSizeInPoints = myPainter.CalculateFontSize(graphics, textFont, KeyShiftText, layoutSize);
                // A result of 0 means no fit could be computed and is ignored rather than taken as
                // the minimum.
                if (fontSizeInPoints > 0)
                {
                    minFontSizeInPoints = Math.Min(fontSizeInPoints, minFontSizeInPoints);
                }
            }
            // The Caps Lock label is skipped when it equals KeyText or KeyShiftText; for example,
            // with "a", "A" and "A" only two measurements are made.
            if (!String.IsNullOrEmpty(this.KeyCapsLockText) && this.KeyCapsLockText != this.KeyText && this.KeyCapsLockText != this.KeyShiftText)
            {
                fontSizeInPoints = myPainter.CalculateFontSize(graphics, textFont, KeyCapsLockText, layoutSize);
                if (fontSizeInPoints > 0)
                {
                    minFontSizeInPoints = Math.Min(fontSizeInPoints, minFontSizeInPoints);
                }
            }
            if (!String.IsNullOrEmpty(this.KeyAltGrText) && this.KeyAltGrText != this.KeyText)
            {
                fontSizeInPoints = myPainter.CalculateFontSize(graphics, textFont, KeyAltGrText, layoutSize);
                if (fontSizeInPoints > 0)
                {
                    minFontSizeInPoints = Math.Min(fontSizeInPoints, minFontSizeInPoints);
                }
            }
            if (!String.IsNullOrEmpty(this.KeyAltGrShiftText) && this.KeyAltGrShiftText != this.KeyText)
            {
                fontSizeInPoints = myPainter.CalculateFontSize(graphics, textFont, KeyAltGrShiftText, layoutSize);
                if (fontSizeInPoints > 0)
                {
                    minFontSizeInPoints = Math.Min(fontSizeInPoints, minFontSizeInPoints);
                }
            }

            // baseFont belongs to the caller and is not disposed here; only a font created above
            // is disposed.
            if (textFont != baseFont)
            {
                textFont.Dispose();
            }

            return minFontSizeInPoints;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // components exists only after InitializeComponent has run, hence the null check; the
            // base class then releases the control itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gives the control an empty components container, which Dispose(bool) frees.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
