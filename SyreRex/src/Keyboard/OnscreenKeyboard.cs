/*
 * Builds a Windows Forms on-screen keyboard from nested table layout panels and sends a keystroke
 * for each clicked key. The constructor creates the key tree, collapses the columns of hidden
 * keys, wires the mouse handlers and paints the keys. Creating the window handle installs a
 * low-level keyboard hook for the whole desktop and reads the Caps Lock light. A press sends a
 * key-down and starts a timer that repeats it at the system delay and rate. A release stops the
 * timer, sends the key-up and clears one-shot Shift and Alt. The shared keyboardState flags go
 * with every send and are pushed to every key whenever they change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics;
using SyreRex.Keyboard;

namespace SyreRex.Keyboard
{
    /// <summary>
    /// A simple, on-screen keyboard. Add the control, set colors and it works.
    /// </summary>
    public class OnscreenKeyboard : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Width-to-height ratio of the outer panel. ResizeOuterPanel uses it both to pick the
        /// limiting side and to derive the height from the width.
        /// </summary>
        const float aspectRatio = (float)2.6;
        /// <summary>
        /// Minimum outer panel width in pixels. It applies even when the control is narrower, so
        /// the keyboard then overflows the control.
        /// </summary>
        const int minKeyboardWidth = 595;

        /// <summary>
        /// Win32 virtual-key code for Caps Lock. It is passed to GetKeyState and matched against
        /// the key code the hook reports.
        /// </summary>
        const int VK_CAPITAL = 0x14;
        const int VK_KANJI = 0x21;

        /// <summary>
        /// Message value the low-level hook receives in wParam when a key is released.
        /// </summary>
        const int WM_KEYUP = 0x0101;

        /// <summary>
        /// Holds the Shift, Alt and CapsLock flags passed with every sent key.
        /// </summary>
        Keys keyboardState;
        /// <summary>
        /// Null means no key repeats on the next timer tick.
        /// </summary>
        AnyKey lastKey;         // key being repeated while held down

        /// <summary>
        /// Handle returned by SetWindowsHookEx. It stays zero until the hook is installed and also
        /// after a failed install, which RemoveKeyboardHook checks.
        /// </summary>
        IntPtr keyboardHookID = IntPtr.Zero;
        WindowsApi.LowLevelKeyboardProc keyboardProc;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Drives key repeat. Its Tick handler resends lastKey while a key is held.
        /// </summary>
        private System.Windows.Forms.Timer timerKeyboard;
        private System.Windows.Forms.TableLayoutPanel layoutPanel5;
        private System.Windows.Forms.TableLayoutPanel layoutPanel4;
        private System.Windows.Forms.TableLayoutPanel layoutPanel3;
        private System.Windows.Forms.TableLayoutPanel layoutPanel2;
        private System.Windows.Forms.TableLayoutPanel layoutPanel1;
        private System.Windows.Forms.TableLayoutPanel layoutPanel0;
        /// <summary>
        /// Outer panel holding the six key rows in rows 0 to 5. ResizeOuterPanel sizes and centers
        /// it.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel externalLayout;

        #region Properties

        /// <summary>
        /// This default must match the DefaultValue attribute on KeyBackColor so the designer can
        /// tell whether the property has been changed.
        /// </summary>
        Color keyBackColor = Color.LightSteelBlue;
        Color keyForeColor = Color.Black;

        /// <summary>
        /// Gets or sets color of the keyboard keys
        /// </summary>
        [Category("Appearance"), Browsable(true), DefaultValue(typeof(Color), "LightSteelBlue")]
        public Color KeyBackColor
        {
            get
            {
                return keyBackColor;
            }
            set
            {
                keyBackColor = value;
                // The new color is applied to every key at once, including keys nested in panels.
                UpdateKeyColors(this, KeyBackColor, keyForeColor);
            }
        }

        /// <summary>
        /// Gets or sets color of the text on the keyboard's keys
        /// </summary>
        [Category("Appearance"), Browsable(true), DefaultValue(typeof(Color), "Black")]
        public Color KeyForeColor
        {
            get
            {
                return keyForeColor;
            }
            set
            {
                keyForeColor = value;
                // Both color setters repaint every key with the current pair of colors, not only
                // the color that changed.
                UpdateKeyColors(this, KeyBackColor, keyForeColor);
            }
        }

        #endregion properties

        #region init and control life cycle methods

        /// <summary>
        /// Constructor for On-Screen keyboard user control
        /// </summary>
        public OnscreenKeyboard()
        {
            // InitializeComponent must run first because InitializeKeyboard walks the controls it
            // creates.
            InitializeComponent();
            InitializeKeyboard();
        }

        /// <summary>
        /// Called when the control is created
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Only need to resize keys in design mode
            if (this.DesignMode)
            {
                ResizeControl();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // The hook goes in before the state is read, so a Caps Lock release after the read is
            // not missed.
            SetupKeyboardHook();
            PrepareKeyboardState();
        }

        /// <summary>
        /// Free up any resources when we go away
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // The hook is removed before the handle goes away, so the callback does not update
            // keys on a destroyed control.
            RemoveKeyboardHook();

            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Outside design mode it loads the UI culture's keyboard layout and collapses hidden keys.
        /// In every mode it wires the key handlers and paints the colors.
        /// </summary>
        void InitializeKeyboard()
        {
            if (this.DesignMode == false)
            {
                // Preload the current keyboard layout to make sure foreign characters display correctly
                if (!WindowsApi.LoadKeyboardLayout(System.Threading.Thread.CurrentThread.CurrentUICulture))
                {
                    // A failed layout load is only traced, and the keyboard is still built.
                    Trace.WriteLine("LoadKeyboardLayout failed");
                }

                LayoutControl();
            }

            PrepareKeys(this);
            UpdateKeyColors(this, KeyBackColor, keyForeColor);
        }

        /// <summary>
        /// Only the direct children of externalLayout are visited, which are the six row panels.
        /// </summary>
        void LayoutControl()
        {
            TableLayoutPanel panel;

            foreach (Control ctl in externalLayout.Controls)
            {
                panel = ctl as TableLayoutPanel;
                // The bottom row keeps its designer margin and column widths even when keys are
                // hidden.
                if (panel != null && panel != layoutPanel5)
                {
                    panel.Margin = new Padding(0);
                    LayoutPanel(panel);
                }
            }
        }

        void LayoutPanel(TableLayoutPanel panel)
        {
            if (panel == null)
                return;

            // Layout stays suspended while column widths change, so ResumeLayout(true) does one
            // layout pass for the whole row.
            panel.SuspendLayout();

            // Each row panel holds its keys in row 0, so only that row is searched for hidden
            // keys.
            for (int i = 0; i < panel.ColumnCount; i++)
            {
                AnyKey key = panel.GetControlFromPosition(i, 0) as AnyKey;
                if (key != null && key.KeyVisible == false)
                {
                    // A hidden key's column width moves into column 0, so the row keeps its total
                    // width and the visible keys keep their sizes. For example, column 0 at 5 and
                    // a hidden column at 10 leaves column 0 at 15. Keys start at column 1 in every
                    // row, so column 0 never holds a key and only collects this width.
                    panel.ColumnStyles[0].Width += panel.ColumnStyles[i].Width;
                    panel.ColumnStyles[i].Width = 0;
                }
            }

            panel.ResumeLayout(true);
        }

        #endregion control life cycle methods

        #region keyboard input methods

        /// <summary>
        /// Each call adds the mouse handlers again, so it must run only once per key or every press
        /// is sent twice.
        /// </summary>
        void PrepareKeys(Control target)
        {
            if (target == null)
                return;

            foreach (Control ctl in target.Controls)
            {
                if (ctl is AnyKey)
                {
                    AnyKey key = ctl as AnyKey;

                    // A key whose PrepareKey fails is only traced. It still gets its handlers, so
                    // it can still be pressed.
                    if (key.PrepareKey() == false)
                    {
                        Trace.WriteLine(string.Format("PrepareKeys failed for key {0}", key.Name));
                    }

                    key.KeyMouseDown += AnyKey_KeyDown;
                    key.KeyMouseUp += AnyKey_KeyUp;
                }
                else
                {
                    // Anything that is not a key, such as a row panel, is searched recursively for
                    // keys.
                    PrepareKeys(ctl);
                }
            }

        }

        /// <summary>
        /// Recursion stops at an AnyKey, so controls inside a key are never recolored.
        /// </summary>
        void UpdateKeyColors(Control target, Color backColor, Color foreColor)
        {
            if (target == null)
                return;

            foreach (Control ctl in target.Controls)
            {
                if (ctl is AnyKey)
                {
                    AnyKey key = ctl as AnyKey;
                    key.BackColor = backColor;
                    key.ForeColor = foreColor;
                }
                else
                {
                    UpdateKeyColors(ctl, backColor, foreColor);
                }
            }

        }

        /// <summary>
        /// Updates the keyboard state to account for the CAPSLOCK key
        /// Must be called at least once at creation to set the initial state
        /// </summary>
        void PrepareKeyboardState()
        {
            // Set the initial value of capslock based on the keyboard's LED state
            ModifyKeyState(Keys.CapsLock, false);

            // With no state flags set, the keys are left as PrepareKey set them up.
            if (keyboardState != Keys.None)
            {
                UpdateAllKeys(this);
            }
        }

        /// <summary>
        /// Recurses like PrepareKeys and hands each key the current keyboardState so it can update
        /// itself.
        /// </summary>
        void UpdateAllKeys(Control target)
        {
            if (target == null)
                return;

            foreach (Control ctl in target.Controls)
            {
                if (ctl is AnyKey)
                {
                    AnyKey key = ctl as AnyKey;
                    key.UpdateKey(keyboardState);
                }
                else
                {
                    UpdateAllKeys(ctl);
                }
            }

        }

        /// <summary>
        /// Runs on a key's KeyMouseDown.
        /// </summary>
        void AnyKey_KeyDown(object sender, EventArgs e)
        {
            AnyKey key = sender as AnyKey;
            if (key == null)
                return;

            // Shift and Alt send nothing on press and never repeat; they take effect on release.
            if (key.KeyName == Keys.Shift || key.KeyName == Keys.Alt)
            {
                // Clearing lastKey stops a pending tick from repeating the previous key.
                lastKey = null;
                return;
            }

            // The first key-down is sent with keyHold false. Repeats from the timer pass true.
            SendKey(key, true, false);

            // Setup the key for repeat
            lastKey = key;
            // Each press restarts the timer at the system repeat delay. The first tick then
            // switches it to the repeat rate.
            timerKeyboard.Interval = GetKeyboardRepeatDelay();
            timerKeyboard.Start();
        }

        void AnyKey_KeyUp(object sender, EventArgs e)
        {
            AnyKey key = sender as AnyKey;
            if (key == null)
                return;

            // Disable the key for repeat
            lastKey = null;
            // The timer stops before the key-up is sent, so no repeat can follow the release.
            timerKeyboard.Stop();

            // Deal with the key specially if it is shift, alt, or capslock
            switch (key.KeyName)
            {
                // Releasing Shift or Alt only changes the state and sends nothing; the state rides
                // on the next key sent.
                case Keys.Shift:
                    ModifyKeyState(Keys.Shift, true);
                    return;
                case Keys.Alt:
                    ModifyKeyState(Keys.Alt, true);
                    return;
                case Keys.CapsLock:
                    ModifyKeyState(Keys.CapsLock, true);
                    // Caps Lock is still sent to the target. Its toggle bit is read here, before
                    // the send, and the hook re-reads it on the key-up.
                    break;      // intentionally NOT return;
                default:
                    break;
            }

            // Send the key now
            SendKey(key, false, false);

            // Now that we have sent the key, unset any extended key state (shift or alt)
            // Exclude the state keys we can change (capslock) and the ones we can't (scrollock and numlock)
            bool keyStateChanged = false;
            // Shift and Alt last for one key only. They are cleared after SendKey so the sent key
            // still carries them, but pressing Caps Lock leaves them set.
            if (keyboardState.HasFlag(Keys.Shift) && !key.IsStateKey())
            {
                // Clearing the flag before UpdateAllKeys lets the keys show the unshifted state
                // again.
                ModifyKeyState(Keys.Shift, false);
                keyStateChanged = true;
            }
            if (keyboardState.HasFlag(Keys.Alt) && !key.IsStateKey())
            {
                ModifyKeyState(Keys.Alt, false);
                keyStateChanged = true;
            }

            // All keys are refreshed once, even when both Shift and Alt were cleared.
            if (keyStateChanged == true)
            {
                UpdateAllKeys(this);
            }
        }

        /// <summary>
        /// Caps Lock is set from the hardware toggle, so it always matches the light. Any other key
        /// flips its flag. With updateKeys true, every key is refreshed with the new state.
        /// </summary>
        void ModifyKeyState(Keys key, bool updateKeys)
        {
            switch (key)
            {
                case Keys.CapsLock:
                    // based on the current physical state (led), turn on the realtime state
                    if (IsKeyToggled(VK_CAPITAL))
                        keyboardState |= Keys.CapsLock;
                    else
                        keyboardState &= ~Keys.CapsLock;
                    break;
                default:
                    // XOR toggles the flag, so a second Shift or Alt release before another key
                    // turns the modifier off again.
                    keyboardState ^= key;
                    break;
            }
            
            if (updateKeys)
            {
                UpdateAllKeys(this);
            }
        }

        bool IsKeyToggled(int vKey)
        {
            // GetKeyState returns a 16-bit value whose high bit means the key is down. Only the
            // low toggle bit is tested, so 0x0001 and 0xFF81 both count as toggled.
            ushort state = WindowsApi.GetKeyState(vKey);
            // The low bit of GetKeyState is the toggle state, which matches the Caps Lock light.
            return ((state & 0x01) != 0);
        }

        /// <summary>
        /// Every send goes through here so the current Shift, Alt and Caps Lock flags go along with
        /// it.
        /// </summary>
        void SendKey(AnyKey key, bool keyDown, bool keyHold)
        {
            if (key == null)
                return;

            key.Send(keyboardState, keyDown, keyHold);
        }

        private void timerKeyboard_Tick(object sender, EventArgs e)
        {
            // Pressing Shift or Alt clears lastKey without stopping the timer, so those ticks
            // return here and send nothing until a release stops the timer.
            if (lastKey == null)
                return;

            // After the first delay the timer switches to the repeat rate. KeyboardSpeed 0 to 31
            // gives 1000 / 2.5 = 400 ms down to 1000 / 33.5 = 29 ms.
            timerKeyboard.Interval = GetKeyboardRepeatRate();
            // Repeats are sent as held key-downs. No key-up is sent until the mouse is released.
            SendKey(lastKey, true, true);
        }

        #endregion keyboard input methods

        #region keyboard layout methods

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Resizing runs on every size change, both at run time and in the designer.
            ResizeControl();
        }

        /// <summary>
        /// Resize the control, making sure it maintains the correct aspect ratio
        /// </summary>
        private void ResizeControl()
        {
            // Margins are reset only when the height changes, since only the height feeds them.
            int previousLayoutHeight = externalLayout.Height;

            // Size the ourter panel first to fit exactly into the borders 
            ResizeOuterPanel();

            // If the panel ended up with a different size, then set the key margins again
            if (externalLayout.Height != previousLayoutHeight)
            {
                // Integer division over the 6 rows comes first. For example, height 229 gives 38,
                // then marginH = (int)(4.75 + 0.5) = 5 and marginV = (int)(3.17 + 0.5) = 3.
                float buttonHeight = (externalLayout.Height / 6);
                int marginH = (int)((buttonHeight / 8) + 0.5);
                int marginV = (int)((buttonHeight / 12) + 0.5);
                // Margins are applied recursively to every key, splitting each total between the
                // two sides.
                SetKeyMargins(this, marginH, marginV);
            }
        }

        /// <summary>
        /// Resizes and positions the outer panel to fit within the control, maintaining the correct aspect ratio
        /// </summary>
        private void ResizeOuterPanel()
        {
            // Get the available space
            Rectangle displayRect = this.DisplayRectangle;

            // The chosen width goes through the minimum check before the height is derived, so the
            // 2.6 ratio holds after clamping.
            int width;
            // Wider than 2.6:1 means the height limits the size; otherwise the width does. A zero
            // height gives Infinity or NaN, which leads to width 0 and then the 595 minimum.
            if ((double)displayRect.Width / displayRect.Height >= aspectRatio)
                width = (int)(displayRect.Height * aspectRatio);
            else
                width = displayRect.Width;

            // Sanity check the minimum keyboard size
            if (width < minKeyboardWidth)
                width = minKeyboardWidth;

            // At the 595 minimum, 595 / 2.6 = 228.8, which truncates to a height of 228.
            int height = (int)(width / aspectRatio);

            // Size the outer panel if any of the dimensions are different
            if (width != externalLayout.Width || height != externalLayout.Height)
            {
                // Width and height are set only when they differ, which avoids needless layout
                // passes on the panel.
                externalLayout.Width = width;
                externalLayout.Height = height;
            }

            // When the control is smaller than the minimum keyboard, the panel sits at 0,0 and
            // overflows right and down instead of going negative.
            int left = Math.Max(0, (displayRect.Width - width) / 2);
            int top = Math.Max(0, (displayRect.Height - height) / 2);

            // Position the outer panel if the left or top position is different
            if (left != externalLayout.Left || top != externalLayout.Top)
            {
                externalLayout.Left = left;
                externalLayout.Top = top;
            }
        }

        /// <summary>
        /// marginH is the total horizontal gap between neighbouring keys and marginV the total
        /// vertical gap. Each is split across the two sides of every key.
        /// </summary>
        private void SetKeyMargins(Control target, int marginH, int marginV)
        {
            if (target == null)
                return;

            // The odd pixel goes right and top: marginH 5 gives L2 R3, and marginV 3 gives T2 B1.
            int marginL = marginH / 2;
            int marginR = marginH - marginL;
            int marginB = marginV / 2;
            int marginT = marginV - marginB;

            foreach (Control ctl in target.Controls)
            {
                if (ctl is AnyKey)
                {
                    // AnyKey should remain the only non-TableLayoutPanel type control
                    ctl.Margin = new Padding(marginL, marginT, marginR, marginB);
                    // Padding is zeroed so only the margins create space between keys.
                    ctl.Padding = new Padding(0);
                }
                else
                {
                    // Might be a TableLayoutPanel.  Keep looking deeper in the control hierarchy
                    SetKeyMargins(ctl, marginH, marginV);
                }
            }
        }

        int GetKeyboardRepeatDelay()
        {
            // KeyboardDelay runs 0 to 3, giving 250 to 1000 ms; for example, 1 gives 500 ms.
            return (SystemInformation.KeyboardDelay + 1) * 250;
        }

        /// <summary>
        /// The result is in milliseconds and is used directly as the timer interval.
        /// </summary>
        int GetKeyboardRepeatRate()
        {
            return (int)(1000 / (SystemInformation.KeyboardSpeed + 2.5));
        }

        #endregion keyboard layout methods

        #region keyboard hook methods

        void SetupKeyboardHook()
        {
            // The process and module objects are disposed once the hook is set. Only the module
            // name is needed to fetch the module handle.
            using (Process process = Process.GetCurrentProcess())
            using (ProcessModule module = process.MainModule)
            {
                // The delegate is kept in a field so the garbage collector cannot free it while
                // the native hook still calls it.
                keyboardProc = new WindowsApi.LowLevelKeyboardProc(HookCallback);
                // With WH_KEYBOARD_LL and thread id 0, the hook sees keys for the whole desktop,
                // not only this control.
                keyboardHookID = WindowsApi.SetWindowsHookEx(WindowsApi.WH_KEYBOARD_LL, keyboardProc, WindowsApi.GetModuleHandle(module.ModuleName), 0);
                // If install fails, the failure is only traced. The keyboard still sends keys, but
                // Caps Lock toggled on the physical keyboard is no longer seen.
                if (keyboardHookID == IntPtr.Zero)
                {
                    Trace.WriteLine("SetupKeyboardHook failed to SetWindowsHookEx");
                }
            }
        }

        /// <summary>
        /// This hook is needed because the usercontrol doesn't receive messages for key up/down of VK_CAPITAL.  
        /// If it did we would not need this hook.
        /// </summary>
        int HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            int vkey;

            // based on the hook, check to see if the key released is the one we want
            if (nCode >= 0 && wParam == (IntPtr)WM_KEYUP)
            {
                // The first 32-bit field of the hook's key data is the virtual-key code.
                vkey = Marshal.ReadInt32(lParam);
                switch (vkey)
                {
                    case VK_CAPITAL:
                        // A low-level hook callback runs on the thread that installed it, which is
                        // the control's UI thread here, so the keys can be updated directly.
                        ModifyKeyState(Keys.CapsLock, true);
                        break;
                    default:
                        break;
                }
            }

            // The call is wrapped so that no exception escapes back into the native hook chain.
            try
            {
                return WindowsApi.CallNextHookEx(keyboardHookID, nCode, wParam, lParam);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("HookCallback, CallNextHookEx exception, {0}", ex));
            }

            // A nonzero return from a low-level hook stops the event from reaching later hooks and
            // the target window.
            return 1;
        }

        /// <summary>
        /// Runs from OnHandleDestroyed, before the base class releases the handle.
        /// </summary>
        void RemoveKeyboardHook()
        {
            // Zero means SetWindowsHookEx failed or never ran, so there is nothing to unhook.
            if (keyboardHookID == IntPtr.Zero)
                return;

            // An unhook failure is only traced, and the handle value is left as it is.
            if (WindowsApi.UnhookWindowsHookEx(keyboardHookID) == false)
            {
                Trace.WriteLine("UnhookWindowsHookEx failed");
            }
        }

        #endregion keyboard hook methods

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns timerKeyboard, so disposing it also disposes the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the six rows of keys, placing them from column 1 onward, and takes their sizes,
        /// text and column styles from the resource file. Layout stays suspended until every
        /// control has been added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OnscreenKeyboard));
            this.timerKeyboard = new System.Windows.Forms.Timer(this.components);
            this.layoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.layoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.layoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.layoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.layoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.layoutPanel0 = new System.Windows.Forms.TableLayoutPanel();
            this.externalLayout = new System.Windows.Forms.TableLayoutPanel();
            ComboKey comboKey1 = new ComboKey();
            ComboKey comboKey2 = new ComboKey();
            ComboKey comboKey3 = new ComboKey();
            ComboKey comboKey4 = new ComboKey();
            ComboKey comboKey5 = new ComboKey();
            ComboKey comboKey6 = new ComboKey();
            ComboKey comboKey7 = new ComboKey();
            ComboKey comboKey8 = new ComboKey();
            ComboKey comboKey9 = new ComboKey();
            ComboKey comboKey10 = new ComboKey();
            ComboKey comboKey11 = new ComboKey();
            AnyKey keyOem3 = new AnyKey();
            ComboKey comboKeyClearAll = new ComboKey();
            AnyKey key1 = new AnyKey();
            AnyKey key2 = new AnyKey();
            AnyKey key3 = new AnyKey();
            AnyKey key4 = new AnyKey();
            AnyKey key5 = new AnyKey();
            AnyKey key6 = new AnyKey();
            AnyKey key7 = new AnyKey();
            AnyKey key8 = new AnyKey();
            AnyKey key9 = new AnyKey();
            AnyKey key0 = new AnyKey();
            AnyKey keyOemMinus = new AnyKey();
            AnyKey keyOemPlus = new AnyKey();
            AnyKey keyBacksp = new AnyKey();
            AnyKey keyCapsLock = new AnyKey();
            AnyKey keyQ = new AnyKey();
            AnyKey keyW = new AnyKey();
            AnyKey keyE = new AnyKey();
            AnyKey keyR = new AnyKey();
            AnyKey keyT = new AnyKey();
            AnyKey keyY = new AnyKey();
            AnyKey keyU = new AnyKey();
            AnyKey keyI = new AnyKey();
            AnyKey keyO = new AnyKey();
            AnyKey keyP = new AnyKey();
            AnyKey keyOem4 = new AnyKey();
            AnyKey keyOem6 = new AnyKey();
            AnyKey keyDel = new AnyKey();
            AnyKey keyA = new AnyKey();
            AnyKey keyS = new AnyKey();
            AnyKey keyD = new AnyKey();
            AnyKey keyF = new AnyKey();
            AnyKey keyG = new AnyKey();
            AnyKey keyH = new AnyKey();
            AnyKey keyJ = new AnyKey();
            AnyKey keyK = new AnyKey();
            AnyKey keyL = new AnyKey();
            AnyKey keyOem1 = new AnyKey();
            AnyKey keyOem7 = new AnyKey();
            AnyKey keyOem5 = new AnyKey();
            AnyKey keyOem102 = new AnyKey();
            AnyKey keyZ = new AnyKey();
            AnyKey keyX = new AnyKey();
            AnyKey keyC = new AnyKey();
            AnyKey keyV = new AnyKey();
            AnyKey keyB = new AnyKey();
            AnyKey keyN = new AnyKey();
            AnyKey keyM = new AnyKey();
            AnyKey keyOemComma = new AnyKey();
            AnyKey keyOemPeriod = new AnyKey();
            AnyKey keyOem2 = new AnyKey();
            AnyKey keyShift = new AnyKey();
            AnyKey key7d = new AnyKey();
            AnyKey key7b = new AnyKey();
            AnyKey keyLeft = new AnyKey();
            AnyKey keySpace = new AnyKey();
            AnyKey keyRight = new AnyKey();
            AnyKey keyRAlt = new AnyKey();
            AnyKey key79 = new AnyKey();
            AnyKey key70 = new AnyKey();
            this.layoutPanel5.SuspendLayout();
            this.layoutPanel4.SuspendLayout();
            this.layoutPanel3.SuspendLayout();
            this.layoutPanel2.SuspendLayout();
            this.layoutPanel1.SuspendLayout();
            this.layoutPanel0.SuspendLayout();
            this.externalLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerKeyboard
            // 
            this.timerKeyboard.Interval = 1000;
            this.timerKeyboard.Tick += new System.EventHandler(this.timerKeyboard_Tick);
            // 
            // layoutPanel5
            // 
            this.layoutPanel5.AccessibleDescription = null;
            this.layoutPanel5.AccessibleName = null;
            resources.ApplyResources(this.layoutPanel5, "layoutPanel5");
            this.layoutPanel5.BackgroundImage = null;
            this.layoutPanel5.Controls.Add(key7d, 1, 0);
            this.layoutPanel5.Controls.Add(key7b, 2, 0);
            this.layoutPanel5.Controls.Add(keyLeft, 3, 0);
            this.layoutPanel5.Controls.Add(keySpace, 4, 0);
            this.layoutPanel5.Controls.Add(keyRight, 5, 0);
            this.layoutPanel5.Controls.Add(keyRAlt, 6, 0);
            this.layoutPanel5.Controls.Add(key79, 7, 0);
            this.layoutPanel5.Controls.Add(key70, 8, 0);
            this.layoutPanel5.Font = null;
            this.layoutPanel5.Name = "layoutPanel5";
            // 
            // layoutPanel4
            // 
            this.layoutPanel4.AccessibleDescription = null;
            this.layoutPanel4.AccessibleName = null;
            resources.ApplyResources(this.layoutPanel4, "layoutPanel4");
            this.layoutPanel4.BackgroundImage = null;
            this.layoutPanel4.Controls.Add(keyOem102, 1, 0);
            this.layoutPanel4.Controls.Add(keyZ, 2, 0);
            this.layoutPanel4.Controls.Add(keyX, 3, 0);
            this.layoutPanel4.Controls.Add(keyC, 4, 0);
            this.layoutPanel4.Controls.Add(keyV, 5, 0);
            this.layoutPanel4.Controls.Add(keyB, 6, 0);
            this.layoutPanel4.Controls.Add(keyN, 7, 0);
            this.layoutPanel4.Controls.Add(keyM, 8, 0);
            this.layoutPanel4.Controls.Add(keyOemComma, 9, 0);
            this.layoutPanel4.Controls.Add(keyOemPeriod, 10, 0);
            this.layoutPanel4.Controls.Add(keyOem2, 11, 0);
            this.layoutPanel4.Controls.Add(keyShift, 12, 0);
            this.layoutPanel4.Font = null;
            this.layoutPanel4.Name = "layoutPanel4";
            // 
            // layoutPanel3
            // 
            this.layoutPanel3.AccessibleDescription = null;
            this.layoutPanel3.AccessibleName = null;
            resources.ApplyResources(this.layoutPanel3, "layoutPanel3");
            this.layoutPanel3.BackgroundImage = null;
            this.layoutPanel3.Controls.Add(keyDel, 1, 0);
            this.layoutPanel3.Controls.Add(keyA, 2, 0);
            this.layoutPanel3.Controls.Add(keyS, 3, 0);
            this.layoutPanel3.Controls.Add(keyD, 4, 0);
            this.layoutPanel3.Controls.Add(keyF, 5, 0);
            this.layoutPanel3.Controls.Add(keyG, 6, 0);
            this.layoutPanel3.Controls.Add(keyH, 7, 0);
            this.layoutPanel3.Controls.Add(keyJ, 8, 0);
            this.layoutPanel3.Controls.Add(keyK, 9, 0);
            this.layoutPanel3.Controls.Add(keyL, 10, 0);
            this.layoutPanel3.Controls.Add(keyOem1, 11, 0);
            this.layoutPanel3.Controls.Add(keyOem7, 12, 0);
            this.layoutPanel3.Controls.Add(keyOem5, 13, 0);
            this.layoutPanel3.Font = null;
            this.layoutPanel3.Name = "layoutPanel3";
            // 
            // layoutPanel2
            // 
            this.layoutPanel2.AccessibleDescription = null;
            this.layoutPanel2.AccessibleName = null;
            resources.ApplyResources(this.layoutPanel2, "layoutPanel2");
            this.layoutPanel2.BackgroundImage = null;
            this.layoutPanel2.Controls.Add(keyCapsLock, 1, 0);
            this.layoutPanel2.Controls.Add(keyQ, 2, 0);
            this.layoutPanel2.Controls.Add(keyW, 3, 0);
            this.layoutPanel2.Controls.Add(keyE, 4, 0);
            this.layoutPanel2.Controls.Add(keyR, 5, 0);
            this.layoutPanel2.Controls.Add(keyT, 6, 0);
            this.layoutPanel2.Controls.Add(keyY, 7, 0);
            this.layoutPanel2.Controls.Add(keyU, 8, 0);
            this.layoutPanel2.Controls.Add(keyI, 9, 0);
            this.layoutPanel2.Controls.Add(keyO, 10, 0);
            this.layoutPanel2.Controls.Add(keyP, 11, 0);
            this.layoutPanel2.Controls.Add(keyOem4, 12, 0);
            this.layoutPanel2.Controls.Add(keyOem6, 13, 0);
            this.layoutPanel2.Font = null;
            this.layoutPanel2.Name = "layoutPanel2";
            // 
            // layoutPanel1
            // 
            this.layoutPanel1.AccessibleDescription = null;
            this.layoutPanel1.AccessibleName = null;
            resources.ApplyResources(this.layoutPanel1, "layoutPanel1");
            this.layoutPanel1.BackgroundImage = null;
            this.layoutPanel1.Controls.Add(key1, 1, 0);
            this.layoutPanel1.Controls.Add(key2, 2, 0);
            this.layoutPanel1.Controls.Add(key3, 3, 0);
            this.layoutPanel1.Controls.Add(key4, 4, 0);
            this.layoutPanel1.Controls.Add(key5, 5, 0);
            this.layoutPanel1.Controls.Add(key6, 6, 0);
            this.layoutPanel1.Controls.Add(key7, 7, 0);
            this.layoutPanel1.Controls.Add(key8, 8, 0);
            this.layoutPanel1.Controls.Add(key9, 9, 0);
            this.layoutPanel1.Controls.Add(key0, 10, 0);
            this.layoutPanel1.Controls.Add(keyOemMinus, 11, 0);
            this.layoutPanel1.Controls.Add(keyOemPlus, 12, 0);
            this.layoutPanel1.Controls.Add(keyBacksp, 13, 0);
            this.layoutPanel1.Font = null;
            this.layoutPanel1.Name = "layoutPanel1";
            // 
            // layoutPanel0
            // 
            this.layoutPanel0.AccessibleDescription = null;
            this.layoutPanel0.AccessibleName = null;
            resources.ApplyResources(this.layoutPanel0, "layoutPanel0");
            this.layoutPanel0.BackgroundImage = null;
            this.layoutPanel0.Controls.Add(comboKey1, 1, 0);
            this.layoutPanel0.Controls.Add(comboKey2, 2, 0);
            this.layoutPanel0.Controls.Add(comboKey3, 3, 0);
            this.layoutPanel0.Controls.Add(comboKey4, 4, 0);
            this.layoutPanel0.Controls.Add(comboKey5, 5, 0);
            this.layoutPanel0.Controls.Add(comboKey6, 6, 0);
            this.layoutPanel0.Controls.Add(comboKey7, 7, 0);
            this.layoutPanel0.Controls.Add(comboKey8, 8, 0);
            this.layoutPanel0.Controls.Add(comboKey9, 9, 0);
            this.layoutPanel0.Controls.Add(comboKey10, 10, 0);
            this.layoutPanel0.Controls.Add(comboKey11, 11, 0);
            this.layoutPanel0.Controls.Add(keyOem3, 12, 0);
            this.layoutPanel0.Controls.Add(comboKeyClearAll, 13, 0);
            this.layoutPanel0.Font = null;
            this.layoutPanel0.Name = "layoutPanel0";
            // 
            // externalLayout
            // 
            this.externalLayout.AccessibleDescription = null;
            this.externalLayout.AccessibleName = null;
            resources.ApplyResources(this.externalLayout, "externalLayout");
            this.externalLayout.BackgroundImage = null;
            this.externalLayout.Controls.Add(this.layoutPanel0, 0, 0);
            this.externalLayout.Controls.Add(this.layoutPanel1, 0, 1);
            this.externalLayout.Controls.Add(this.layoutPanel2, 0, 2);
            this.externalLayout.Controls.Add(this.layoutPanel3, 0, 3);
            this.externalLayout.Controls.Add(this.layoutPanel4, 0, 4);
            this.externalLayout.Controls.Add(this.layoutPanel5, 0, 5);
            this.externalLayout.Font = null;
            this.externalLayout.Name = "externalLayout";
            // 
            // comboKey1
            // 
            comboKey1.AccessibleDescription = null;
            comboKey1.AccessibleName = null;
            resources.ApplyResources(comboKey1, "comboKey1");
            comboKey1.BackgroundImage = null;
            comboKey1.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey1.Font = null;
            comboKey1.Image = null;
            comboKey1.Name = "comboKey1";
            comboKey1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey2
            // 
            comboKey2.AccessibleDescription = null;
            comboKey2.AccessibleName = null;
            resources.ApplyResources(comboKey2, "comboKey2");
            comboKey2.BackgroundImage = null;
            comboKey2.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey2.Font = null;
            comboKey2.Image = null;
            comboKey2.Name = "comboKey2";
            comboKey2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey3
            // 
            comboKey3.AccessibleDescription = null;
            comboKey3.AccessibleName = null;
            resources.ApplyResources(comboKey3, "comboKey3");
            comboKey3.BackgroundImage = null;
            comboKey3.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey3.Font = null;
            comboKey3.Image = null;
            comboKey3.Name = "comboKey3";
            comboKey3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey4
            // 
            comboKey4.AccessibleDescription = null;
            comboKey4.AccessibleName = null;
            resources.ApplyResources(comboKey4, "comboKey4");
            comboKey4.BackgroundImage = null;
            comboKey4.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey4.Font = null;
            comboKey4.Image = null;
            comboKey4.Name = "comboKey4";
            comboKey4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey5
            // 
            comboKey5.AccessibleDescription = null;
            comboKey5.AccessibleName = null;
            resources.ApplyResources(comboKey5, "comboKey5");
            comboKey5.BackgroundImage = null;
            comboKey5.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey5.Font = null;
            comboKey5.Image = null;
            comboKey5.Name = "comboKey5";
            comboKey5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey6
            // 
            comboKey6.AccessibleDescription = null;
            comboKey6.AccessibleName = null;
            resources.ApplyResources(comboKey6, "comboKey6");
            comboKey6.BackgroundImage = null;
            comboKey6.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey6.Font = null;
            comboKey6.Image = null;
            comboKey6.Name = "comboKey6";
            comboKey6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey7
            // 
            comboKey7.AccessibleDescription = null;
            comboKey7.AccessibleName = null;
            resources.ApplyResources(comboKey7, "comboKey7");
            comboKey7.BackgroundImage = null;
            comboKey7.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey7.Font = null;
            comboKey7.Image = null;
            comboKey7.Name = "comboKey7";
            comboKey7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey8
            // 
            comboKey8.AccessibleDescription = null;
            comboKey8.AccessibleName = null;
            resources.ApplyResources(comboKey8, "comboKey8");
            comboKey8.BackgroundImage = null;
            comboKey8.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey8.Font = null;
            comboKey8.Image = null;
            comboKey8.Name = "comboKey8";
            comboKey8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey9
            // 
            comboKey9.AccessibleDescription = null;
            comboKey9.AccessibleName = null;
            resources.ApplyResources(comboKey9, "comboKey9");
            comboKey9.BackgroundImage = null;
            comboKey9.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey9.Font = null;
            comboKey9.Image = null;
            comboKey9.Name = "comboKey9";
            comboKey9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey10
            // 
            comboKey10.AccessibleDescription = null;
            comboKey10.AccessibleName = null;
            resources.ApplyResources(comboKey10, "comboKey10");
            comboKey10.BackgroundImage = null;
            comboKey10.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey10.Font = null;
            comboKey10.Image = null;
            comboKey10.Name = "comboKey10";
            comboKey10.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKey11
            // 
            comboKey11.AccessibleDescription = null;
            comboKey11.AccessibleName = null;
            resources.ApplyResources(comboKey11, "comboKey11");
            comboKey11.BackgroundImage = null;
            comboKey11.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKey11.Font = null;
            comboKey11.Image = null;
            comboKey11.Name = "comboKey11";
            comboKey11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOem3
            // 
            keyOem3.AccessibleDescription = null;
            keyOem3.AccessibleName = null;
            resources.ApplyResources(keyOem3, "keyOem3");
            keyOem3.BackgroundImage = null;
            keyOem3.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOem3.Font = null;
            keyOem3.Image = null;
            keyOem3.Name = "keyOem3";
            keyOem3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboKeyClearAll
            // 
            comboKeyClearAll.AccessibleDescription = null;
            comboKeyClearAll.AccessibleName = null;
            resources.ApplyResources(comboKeyClearAll, "comboKeyClearAll");
            comboKeyClearAll.BackgroundImage = null;
            comboKeyClearAll.BorderColor = System.Drawing.Color.WhiteSmoke;
            comboKeyClearAll.Font = null;
            comboKeyClearAll.Image = null;
            comboKeyClearAll.Name = "comboKeyClearAll";
            comboKeyClearAll.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key1
            // 
            key1.AccessibleDescription = null;
            key1.AccessibleName = null;
            resources.ApplyResources(key1, "key1");
            key1.BackgroundImage = null;
            key1.BorderColor = System.Drawing.Color.WhiteSmoke;
            key1.Font = null;
            key1.Image = null;
            key1.Name = "key1";
            key1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key2
            // 
            key2.AccessibleDescription = null;
            key2.AccessibleName = null;
            resources.ApplyResources(key2, "key2");
            key2.BackgroundImage = null;
            key2.BorderColor = System.Drawing.Color.WhiteSmoke;
            key2.Font = null;
            key2.Image = null;
            key2.Name = "key2";
            key2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key3
            // 
            key3.AccessibleDescription = null;
            key3.AccessibleName = null;
            resources.ApplyResources(key3, "key3");
            key3.BackgroundImage = null;
            key3.BorderColor = System.Drawing.Color.WhiteSmoke;
            key3.Font = null;
            key3.Image = null;
            key3.Name = "key3";
            key3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key4
            // 
            key4.AccessibleDescription = null;
            key4.AccessibleName = null;
            resources.ApplyResources(key4, "key4");
            key4.BackgroundImage = null;
            key4.BorderColor = System.Drawing.Color.WhiteSmoke;
            key4.Font = null;
            key4.Image = null;
            key4.Name = "key4";
            key4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key5
            // 
            key5.AccessibleDescription = null;
            key5.AccessibleName = null;
            resources.ApplyResources(key5, "key5");
            key5.BackgroundImage = null;
            key5.BorderColor = System.Drawing.Color.WhiteSmoke;
            key5.Font = null;
            key5.Image = null;
            key5.Name = "key5";
            key5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key6
            // 
            key6.AccessibleDescription = null;
            key6.AccessibleName = null;
            resources.ApplyResources(key6, "key6");
            key6.BackgroundImage = null;
            key6.BorderColor = System.Drawing.Color.WhiteSmoke;
            key6.Font = null;
            key6.Image = null;
            key6.Name = "key6";
            key6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key7
            // 
            key7.AccessibleDescription = null;
            key7.AccessibleName = null;
            resources.ApplyResources(key7, "key7");
            key7.BackgroundImage = null;
            key7.BorderColor = System.Drawing.Color.WhiteSmoke;
            key7.Font = null;
            key7.Image = null;
            key7.Name = "key7";
            key7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key8
            // 
            key8.AccessibleDescription = null;
            key8.AccessibleName = null;
            resources.ApplyResources(key8, "key8");
            key8.BackgroundImage = null;
            key8.BorderColor = System.Drawing.Color.WhiteSmoke;
            key8.Font = null;
            key8.Image = null;
            key8.Name = "key8";
            key8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key9
            // 
            key9.AccessibleDescription = null;
            key9.AccessibleName = null;
            resources.ApplyResources(key9, "key9");
            key9.BackgroundImage = null;
            key9.BorderColor = System.Drawing.Color.WhiteSmoke;
            key9.Font = null;
            key9.Image = null;
            key9.Name = "key9";
            key9.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key0
            // 
            key0.AccessibleDescription = null;
            key0.AccessibleName = null;
            resources.ApplyResources(key0, "key0");
            key0.BackgroundImage = null;
            key0.BorderColor = System.Drawing.Color.WhiteSmoke;
            key0.Font = null;
            key0.Image = null;
            key0.Name = "key0";
            key0.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOemMinus
            // 
            keyOemMinus.AccessibleDescription = null;
            keyOemMinus.AccessibleName = null;
            resources.ApplyResources(keyOemMinus, "keyOemMinus");
            keyOemMinus.BackgroundImage = null;
            keyOemMinus.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOemMinus.Font = null;
            keyOemMinus.Image = null;
            keyOemMinus.Name = "keyOemMinus";
            keyOemMinus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOemPlus
            // 
            keyOemPlus.AccessibleDescription = null;
            keyOemPlus.AccessibleName = null;
            resources.ApplyResources(keyOemPlus, "keyOemPlus");
            keyOemPlus.BackgroundImage = null;
            keyOemPlus.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOemPlus.Font = null;
            keyOemPlus.Image = null;
            keyOemPlus.Name = "keyOemPlus";
            keyOemPlus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyBacksp
            // 
            keyBacksp.AccessibleDescription = null;
            keyBacksp.AccessibleName = null;
            resources.ApplyResources(keyBacksp, "keyBacksp");
            keyBacksp.BackgroundImage = null;
            keyBacksp.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyBacksp.Font = null;
            keyBacksp.Image = null;
            keyBacksp.Name = "keyBacksp";
            keyBacksp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyCapsLock
            // 
            keyCapsLock.AccessibleDescription = null;
            keyCapsLock.AccessibleName = null;
            resources.ApplyResources(keyCapsLock, "keyCapsLock");
            keyCapsLock.BackgroundImage = null;
            keyCapsLock.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyCapsLock.Font = null;
            keyCapsLock.Image = null;
            keyCapsLock.Name = "keyCapsLock";
            keyCapsLock.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyQ
            // 
            keyQ.AccessibleDescription = null;
            keyQ.AccessibleName = null;
            resources.ApplyResources(keyQ, "keyQ");
            keyQ.BackgroundImage = null;
            keyQ.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyQ.Font = null;
            keyQ.Image = null;
            keyQ.Name = "keyQ";
            keyQ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyW
            // 
            keyW.AccessibleDescription = null;
            keyW.AccessibleName = null;
            resources.ApplyResources(keyW, "keyW");
            keyW.BackgroundImage = null;
            keyW.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyW.Font = null;
            keyW.Image = null;
            keyW.Name = "keyW";
            keyW.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyE
            // 
            keyE.AccessibleDescription = null;
            keyE.AccessibleName = null;
            resources.ApplyResources(keyE, "keyE");
            keyE.BackgroundImage = null;
            keyE.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyE.Font = null;
            keyE.Image = null;
            keyE.Name = "keyE";
            keyE.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyR
            // 
            keyR.AccessibleDescription = null;
            keyR.AccessibleName = null;
            resources.ApplyResources(keyR, "keyR");
            keyR.BackgroundImage = null;
            keyR.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyR.Font = null;
            keyR.Image = null;
            keyR.Name = "keyR";
            keyR.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyT
            // 
            keyT.AccessibleDescription = null;
            keyT.AccessibleName = null;
            resources.ApplyResources(keyT, "keyT");
            keyT.BackgroundImage = null;
            keyT.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyT.Font = null;
            keyT.Image = null;
            keyT.Name = "keyT";
            keyT.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyY
            // 
            keyY.AccessibleDescription = null;
            keyY.AccessibleName = null;
            resources.ApplyResources(keyY, "keyY");
            keyY.BackgroundImage = null;
            keyY.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyY.Font = null;
            keyY.Image = null;
            keyY.Name = "keyY";
            keyY.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyU
            // 
            keyU.AccessibleDescription = null;
            keyU.AccessibleName = null;
            resources.ApplyResources(keyU, "keyU");
            keyU.BackgroundImage = null;
            keyU.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyU.Font = null;
            keyU.Image = null;
            keyU.Name = "keyU";
            keyU.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyI
            // 
            keyI.AccessibleDescription = null;
            keyI.AccessibleName = null;
            resources.ApplyResources(keyI, "keyI");
            keyI.BackgroundImage = null;
            keyI.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyI.Font = null;
            keyI.Image = null;
            keyI.Name = "keyI";
            keyI.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyO
            // 
            keyO.AccessibleDescription = null;
            keyO.AccessibleName = null;
            resources.ApplyResources(keyO, "keyO");
            keyO.BackgroundImage = null;
            keyO.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyO.Font = null;
            keyO.Image = null;
            keyO.Name = "keyO";
            keyO.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyP
            // 
            keyP.AccessibleDescription = null;
            keyP.AccessibleName = null;
            resources.ApplyResources(keyP, "keyP");
            keyP.BackgroundImage = null;
            keyP.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyP.Font = null;
            keyP.Image = null;
            keyP.Name = "keyP";
            keyP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOem4
            // 
            keyOem4.AccessibleDescription = null;
            keyOem4.AccessibleName = null;
            resources.ApplyResources(keyOem4, "keyOem4");
            keyOem4.BackgroundImage = null;
            keyOem4.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOem4.Font = null;
            keyOem4.Image = null;
            keyOem4.Name = "keyOem4";
            keyOem4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOem6
            // 
            keyOem6.AccessibleDescription = null;
            keyOem6.AccessibleName = null;
            resources.ApplyResources(keyOem6, "keyOem6");
            keyOem6.BackgroundImage = null;
            keyOem6.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOem6.Font = null;
            keyOem6.Image = null;
            keyOem6.Name = "keyOem6";
            keyOem6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyDel
            // 
            keyDel.AccessibleDescription = null;
            keyDel.AccessibleName = null;
            resources.ApplyResources(keyDel, "keyDel");
            keyDel.BackgroundImage = null;
            keyDel.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyDel.Font = null;
            keyDel.Image = null;
            keyDel.Name = "keyDel";
            keyDel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyA
            // 
            keyA.AccessibleDescription = null;
            keyA.AccessibleName = null;
            resources.ApplyResources(keyA, "keyA");
            keyA.BackgroundImage = null;
            keyA.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyA.Font = null;
            keyA.Image = null;
            keyA.Name = "keyA";
            keyA.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyS
            // 
            keyS.AccessibleDescription = null;
            keyS.AccessibleName = null;
            resources.ApplyResources(keyS, "keyS");
            keyS.BackgroundImage = null;
            keyS.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyS.Font = null;
            keyS.Image = null;
            keyS.Name = "keyS";
            keyS.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyD
            // 
            keyD.AccessibleDescription = null;
            keyD.AccessibleName = null;
            resources.ApplyResources(keyD, "keyD");
            keyD.BackgroundImage = null;
            keyD.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyD.Font = null;
            keyD.Image = null;
            keyD.Name = "keyD";
            keyD.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyF
            // 
            keyF.AccessibleDescription = null;
            keyF.AccessibleName = null;
            resources.ApplyResources(keyF, "keyF");
            keyF.BackgroundImage = null;
            keyF.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyF.Font = null;
            keyF.Image = null;
            keyF.Name = "keyF";
            keyF.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyG
            // 
            keyG.AccessibleDescription = null;
            keyG.AccessibleName = null;
            resources.ApplyResources(keyG, "keyG");
            keyG.BackgroundImage = null;
            keyG.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyG.Font = null;
            keyG.Image = null;
            keyG.Name = "keyG";
            keyG.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyH
            // 
            keyH.AccessibleDescription = null;
            keyH.AccessibleName = null;
            resources.ApplyResources(keyH, "keyH");
            keyH.BackgroundImage = null;
            keyH.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyH.Font = null;
            keyH.Image = null;
            keyH.Name = "keyH";
            keyH.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyJ
            // 
            keyJ.AccessibleDescription = null;
            keyJ.AccessibleName = null;
            resources.ApplyResources(keyJ, "keyJ");
            keyJ.BackgroundImage = null;
            keyJ.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyJ.Font = null;
            keyJ.Image = null;
            keyJ.Name = "keyJ";
            keyJ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyK
            // 
            keyK.AccessibleDescription = null;
            keyK.AccessibleName = null;
            resources.ApplyResources(keyK, "keyK");
            keyK.BackgroundImage = null;
            keyK.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyK.Font = null;
            keyK.Image = null;
            keyK.Name = "keyK";
            keyK.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyL
            // 
            keyL.AccessibleDescription = null;
            keyL.AccessibleName = null;
            resources.ApplyResources(keyL, "keyL");
            keyL.BackgroundImage = null;
            keyL.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyL.Font = null;
            keyL.Image = null;
            keyL.Name = "keyL";
            keyL.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOem1
            // 
            keyOem1.AccessibleDescription = null;
            keyOem1.AccessibleName = null;
            resources.ApplyResources(keyOem1, "keyOem1");
            keyOem1.BackgroundImage = null;
            keyOem1.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOem1.Font = null;
            keyOem1.Image = null;
            keyOem1.Name = "keyOem1";
            keyOem1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOem7
            // 
            keyOem7.AccessibleDescription = null;
            keyOem7.AccessibleName = null;
            resources.ApplyResources(keyOem7, "keyOem7");
            keyOem7.BackgroundImage = null;
            keyOem7.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOem7.Font = null;
            keyOem7.Image = null;
            keyOem7.Name = "keyOem7";
            keyOem7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOem5
            // 
            keyOem5.AccessibleDescription = null;
            keyOem5.AccessibleName = null;
            resources.ApplyResources(keyOem5, "keyOem5");
            keyOem5.BackgroundImage = null;
            keyOem5.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOem5.Font = null;
            keyOem5.Image = null;
            keyOem5.Name = "keyOem5";
            keyOem5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOem102
            // 
            keyOem102.AccessibleDescription = null;
            keyOem102.AccessibleName = null;
            resources.ApplyResources(keyOem102, "keyOem102");
            keyOem102.BackgroundImage = null;
            keyOem102.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOem102.Font = null;
            keyOem102.Image = null;
            keyOem102.Name = "keyOem102";
            keyOem102.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyZ
            // 
            keyZ.AccessibleDescription = null;
            keyZ.AccessibleName = null;
            resources.ApplyResources(keyZ, "keyZ");
            keyZ.BackgroundImage = null;
            keyZ.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyZ.Font = null;
            keyZ.Image = null;
            keyZ.Name = "keyZ";
            keyZ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyX
            // 
            keyX.AccessibleDescription = null;
            keyX.AccessibleName = null;
            resources.ApplyResources(keyX, "keyX");
            keyX.BackgroundImage = null;
            keyX.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyX.Font = null;
            keyX.Image = null;
            keyX.Name = "keyX";
            keyX.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyC
            // 
            keyC.AccessibleDescription = null;
            keyC.AccessibleName = null;
            resources.ApplyResources(keyC, "keyC");
            keyC.BackgroundImage = null;
            keyC.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyC.Font = null;
            keyC.Image = null;
            keyC.Name = "keyC";
            keyC.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyV
            // 
            keyV.AccessibleDescription = null;
            keyV.AccessibleName = null;
            resources.ApplyResources(keyV, "keyV");
            keyV.BackgroundImage = null;
            keyV.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyV.Font = null;
            keyV.Image = null;
            keyV.Name = "keyV";
            keyV.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyB
            // 
            keyB.AccessibleDescription = null;
            keyB.AccessibleName = null;
            resources.ApplyResources(keyB, "keyB");
            keyB.BackgroundImage = null;
            keyB.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyB.Font = null;
            keyB.Image = null;
            keyB.Name = "keyB";
            keyB.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyN
            // 
            keyN.AccessibleDescription = null;
            keyN.AccessibleName = null;
            resources.ApplyResources(keyN, "keyN");
            keyN.BackgroundImage = null;
            keyN.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyN.Font = null;
            keyN.Image = null;
            keyN.Name = "keyN";
            keyN.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyM
            // 
            keyM.AccessibleDescription = null;
            keyM.AccessibleName = null;
            resources.ApplyResources(keyM, "keyM");
            keyM.BackgroundImage = null;
            keyM.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyM.Font = null;
            keyM.Image = null;
            keyM.Name = "keyM";
            keyM.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOemComma
            // 
            keyOemComma.AccessibleDescription = null;
            keyOemComma.AccessibleName = null;
            resources.ApplyResources(keyOemComma, "keyOemComma");
            keyOemComma.BackgroundImage = null;
            keyOemComma.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOemComma.Font = null;
            keyOemComma.Image = null;
            keyOemComma.Name = "keyOemComma";
            keyOemComma.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOemPeriod
            // 
            keyOemPeriod.AccessibleDescription = null;
            keyOemPeriod.AccessibleName = null;
            resources.ApplyResources(keyOemPeriod, "keyOemPeriod");
            keyOemPeriod.BackgroundImage = null;
            keyOemPeriod.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOemPeriod.Font = null;
            keyOemPeriod.Image = null;
            keyOemPeriod.Name = "keyOemPeriod";
            keyOemPeriod.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyOem2
            // 
            keyOem2.AccessibleDescription = null;
            keyOem2.AccessibleName = null;
            resources.ApplyResources(keyOem2, "keyOem2");
            keyOem2.BackgroundImage = null;
            keyOem2.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyOem2.Font = null;
            keyOem2.Image = null;
            keyOem2.Name = "keyOem2";
            keyOem2.Tag = "";
            keyOem2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyShift
            // 
            keyShift.AccessibleDescription = null;
            keyShift.AccessibleName = null;
            resources.ApplyResources(keyShift, "keyShift");
            keyShift.BackgroundImage = null;
            keyShift.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyShift.Font = null;
            keyShift.Image = null;
            keyShift.Name = "keyShift";
            keyShift.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key7d
            // 
            key7d.AccessibleDescription = null;
            key7d.AccessibleName = null;
            resources.ApplyResources(key7d, "key7d");
            key7d.BackgroundImage = null;
            key7d.BorderColor = System.Drawing.Color.WhiteSmoke;
            key7d.Font = null;
            key7d.Image = null;
            key7d.Name = "key7d";
            key7d.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key7b
            // 
            key7b.AccessibleDescription = null;
            key7b.AccessibleName = null;
            resources.ApplyResources(key7b, "key7b");
            key7b.BackgroundImage = null;
            key7b.BorderColor = System.Drawing.Color.WhiteSmoke;
            key7b.Font = null;
            key7b.Image = null;
            key7b.Name = "key7b";
            key7b.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyLeft
            // 
            keyLeft.AccessibleDescription = null;
            keyLeft.AccessibleName = null;
            resources.ApplyResources(keyLeft, "keyLeft");
            keyLeft.BackgroundImage = null;
            keyLeft.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyLeft.Font = null;
            keyLeft.Image = null;
            keyLeft.Name = "keyLeft";
            keyLeft.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keySpace
            // 
            keySpace.AccessibleDescription = null;
            keySpace.AccessibleName = null;
            resources.ApplyResources(keySpace, "keySpace");
            keySpace.BackgroundImage = null;
            keySpace.BorderColor = System.Drawing.Color.WhiteSmoke;
            keySpace.Font = null;
            keySpace.Image = null;
            keySpace.Name = "keySpace";
            keySpace.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyRight
            // 
            keyRight.AccessibleDescription = null;
            keyRight.AccessibleName = null;
            resources.ApplyResources(keyRight, "keyRight");
            keyRight.BackgroundImage = null;
            keyRight.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyRight.Font = null;
            keyRight.Image = null;
            keyRight.Name = "keyRight";
            keyRight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // keyRAlt
            // 
            keyRAlt.AccessibleDescription = null;
            keyRAlt.AccessibleName = null;
            resources.ApplyResources(keyRAlt, "keyRAlt");
            keyRAlt.BackgroundImage = null;
            keyRAlt.BorderColor = System.Drawing.Color.WhiteSmoke;
            keyRAlt.Font = null;
            keyRAlt.Image = null;
            keyRAlt.Name = "keyRAlt";
            keyRAlt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key79
            // 
            key79.AccessibleDescription = null;
            key79.AccessibleName = null;
            resources.ApplyResources(key79, "key79");
            key79.BackgroundImage = null;
            key79.BorderColor = System.Drawing.Color.WhiteSmoke;
            key79.Font = null;
            key79.Image = null;
            key79.Name = "key79";
            key79.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // key70
            // 
            key70.AccessibleDescription = null;
            key70.AccessibleName = null;
            resources.ApplyResources(key70, "key70");
            key70.BackgroundImage = null;
            key70.BorderColor = System.Drawing.Color.WhiteSmoke;
            key70.Font = null;
            key70.Image = null;
            key70.Name = "key70";
            key70.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OnscreenKeyboard
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.DoubleBuffered = true;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.externalLayout);
            this.Font = null;
            this.Name = "OnscreenKeyboard";
            this.layoutPanel5.ResumeLayout(false);
            this.layoutPanel4.ResumeLayout(false);
            this.layoutPanel3.ResumeLayout(false);
            this.layoutPanel2.ResumeLayout(false);
            this.layoutPanel1.ResumeLayout(false);
            this.layoutPanel0.ResumeLayout(false);
            this.externalLayout.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
