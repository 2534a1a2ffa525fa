/*
 * win32 stand-in: the few user32 and kernel32 functions that SyreRex calls, for Linux/Mono.
 * It replaces Windows' user32.dll and kernel32.dll (mapped in SyreRex.dll.config).
 * - SendInput turns keyboard inputs into real key events on the X display through XTest: a scan
 *   code becomes X keycode scan + 8 (the extended keys the keyboard sends through a small table),
 *   a Unicode input goes through its keysym to the key that has it, with Shift if it is shifted,
 *   and types on its key-down.
 *   A character that no key of the X keymap has is not typed (Mono's WinForms does not follow a
 *   remapped keymap, so no key is rebound for it).
 *   Caps Lock toggles on its key-down, as on Windows.
 * - GetKeyState answers Caps Lock (VK_CAPITAL) from the X keyboard's lock state.
 * - SetWindowsHookEx, CallNextHookEx, UnhookWindowsHookEx, GetModuleHandle and LoadKeyboardLayout
 *   succeed and do nothing else (X has no global low-level hook).
 * - CreateFile fails with ERROR_FILE_NOT_FOUND: the \\?\X: volume paths UsbDriveMonitor builds
 *   do not exist here, so no drive is reported as USB. DeviceIoControl and CloseHandle then only
 *   see invalid handles; GetLastError returns the error of the last failed call.
 * Nothing on the machine is changed, apart from the key events sent to the X display.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <X11/Xlib.h>
#include <X11/XKBlib.h>
#include <X11/extensions/XTest.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define INPUT_KEYBOARD 1
#define KEYEVENTF_EXTENDEDKEY 0x0001
#define KEYEVENTF_KEYUP 0x0002
#define KEYEVENTF_UNICODE 0x0004
#define KEYEVENTF_SCANCODE 0x0008
#define VK_CAPITAL 0x14
#define SHIFT_SCAN_CODE 0x2A
#define CAPS_LOCK_SCAN_CODE 0x3A

typedef struct { int32_t dx, dy; uint32_t mouseData, dwFlags, time; uintptr_t dwExtraInfo; } MOUSEINPUT;
typedef struct { uint16_t wVk, wScan; uint32_t dwFlags, time; uintptr_t dwExtraInfo; } KEYBDINPUT;
typedef struct { uint32_t type; union { MOUSEINPUT mi; KEYBDINPUT ki; } u; } INPUT;

static __thread uint32_t last_error;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *display;

static void set_error(uint32_t error) { last_error = error; errno = (int)error; }

uint32_t GetLastError(void) { return last_error; }

/* The one X connection, opened on first use; NULL when there is no display. */
static Display *x_display(void)
{
    if (display == NULL)
        display = XOpenDisplay(NULL);
    return display;
}

void *SetWindowsHookEx(int idHook, void *lpfn, void *hMod, uint32_t dwThreadId)
{
    static uintptr_t hooks;
    return (void *)++hooks;
}

int CallNextHookEx(void *hhk, int nCode, void *wParam, void *lParam) { return 0; }

int UnhookWindowsHookEx(void *hhk) { return hhk != NULL; }

void *GetModuleHandle(const uint16_t *lpModuleName) { return (void *)&display; }

/* The HKL of a plain layout id such as "00000409" is its language id twice: 0x04090409. */
void *LoadKeyboardLayout(const uint16_t *pwszKLID, uint32_t flags)
{
    uint32_t klid = 0;
    for (; pwszKLID != NULL && *pwszKLID; pwszKLID++) {
        uint16_t c = *pwszKLID;
        int digit = c >= '0' && c <= '9' ? c - '0' : c >= 'A' && c <= 'F' ? c - 'A' + 10 : c >= 'a' && c <= 'f' ? c - 'a' + 10 : -1;
        if (digit < 0) { set_error(ERROR_INVALID_PARAMETER); return NULL; }
        klid = klid * 16 + (uint32_t)digit;
    }
    return (void *)(uintptr_t)(((klid & 0xFFFF) << 16) | (klid & 0xFFFF));
}

int16_t GetKeyState(int nVirtKey)
{
    XkbStateRec state;
    int16_t result = 0;
    pthread_mutex_lock(&lock);
    if (nVirtKey == VK_CAPITAL && x_display() != NULL && XkbGetState(display, XkbUseCoreKbd, &state) == Success)
        result = (state.locked_mods & LockMask) ? 1 : 0;
    pthread_mutex_unlock(&lock);
    return result;
}

/* X keycode of a scan code: scan + 8, the extended (0xE0) keys the keyboard sends by table. */
static KeyCode scan_keycode(uint16_t scan, int extended)
{
    static const uint16_t extended_keys[][2] = { { 0x38, 108 }, { 0x53, 119 }, { 0x4B, 113 }, { 0x4D, 114 } };
    size_t i;
    if (!extended)
        return scan <= 0xF7 ? (KeyCode)(scan + 8) : 0;
    for (i = 0; i < sizeof extended_keys / sizeof extended_keys[0]; i++)
        if (extended_keys[i][0] == scan)
            return (KeyCode)extended_keys[i][1];
    return 0;
}

/* X keycode that has the keysym at level 0 or (shifted) 1; 0 when no key of the keymap has it. */
static KeyCode keysym_keycode(KeySym keysym, int *shifted)
{
    int min, max, per, code, level;
    KeySym *map;
    XDisplayKeycodes(display, &min, &max);
    map = XGetKeyboardMapping(display, (KeyCode)min, max - min + 1, &per);
    for (level = 0; map != NULL && level < 2 && level < per; level++)
        for (code = min; code <= max; code++)
            if (map[(code - min) * per + level] == keysym) {
                XFree(map);
                *shifted = level;
                return (KeyCode)code;
            }
    if (map != NULL)
        XFree(map);
    return 0;
}

static KeySym unicode_keysym(uint16_t c)
{
    if (c == 0x08 || c == 0x09 || c == 0x0A || c == 0x0D || c == 0x1B)
        return 0xFF00 | c;
    if ((c >= 0x20 && c <= 0x7E) || (c >= 0xA0 && c <= 0xFF))
        return c;
    return 0x01000000 | c;
}

uint32_t SendInput(uint32_t nInputs, INPUT *pInputs, int cbSize)
{
    uint32_t i, sent = 0;
    if (cbSize != (int)sizeof(INPUT) || pInputs == NULL) {
        set_error(ERROR_INVALID_PARAMETER);
        return 0;
    }
    pthread_mutex_lock(&lock);
    if (x_display() != NULL) {
        for (i = 0; i < nInputs; i++, sent++) {
            KEYBDINPUT *ki = &pInputs[i].u.ki;
            KeyCode code = 0;
            int down = !(ki->dwFlags & KEYEVENTF_KEYUP), shifted = 0;
            if (pInputs[i].type != INPUT_KEYBOARD)
                continue;
            if (ki->dwFlags & KEYEVENTF_UNICODE)
                code = keysym_keycode(unicode_keysym(ki->wScan), &shifted);
            else if (ki->dwFlags & KEYEVENTF_SCANCODE)
                code = scan_keycode(ki->wScan, (ki->dwFlags & KEYEVENTF_EXTENDEDKEY) != 0);
            if (code == 0)
                continue;
            /* Windows toggles Caps Lock on its key-down; X unlocks it only on the release, so the
               whole press goes with the key-down and the key-up sends nothing. */
            if (!(ki->dwFlags & KEYEVENTF_UNICODE) && ki->wScan == CAPS_LOCK_SCAN_CODE) {
                if (down) {
                    XTestFakeKeyEvent(display, code, True, CurrentTime);
                    XTestFakeKeyEvent(display, code, False, CurrentTime);
                }
                continue;
            }
            /* A Unicode input types its character on the key-down, as on Windows: the key is
               pressed and released then (with Shift held if the character is shifted), and the
               key-up sends nothing, so the keys of a string never overlap. */
            if (ki->dwFlags & KEYEVENTF_UNICODE) {
                if (down) {
                    if (shifted)
                        XTestFakeKeyEvent(display, scan_keycode(SHIFT_SCAN_CODE, 0), True, CurrentTime);
                    XTestFakeKeyEvent(display, code, True, CurrentTime);
                    XTestFakeKeyEvent(display, code, False, CurrentTime);
                    if (shifted)
                        XTestFakeKeyEvent(display, scan_keycode(SHIFT_SCAN_CODE, 0), False, CurrentTime);
                }
                continue;
            }
            XTestFakeKeyEvent(display, code, down, CurrentTime);
        }
        XSync(display, False);
    }
    pthread_mutex_unlock(&lock);
    return sent;
}

void *CreateFile(const char *lpFileName, uint32_t dwDesiredAccess, uint32_t dwShareMode, void *lpSecurityAttributes,
                 uint32_t dwCreationDisposition, uint32_t dwFlagsAndAttributes, void *hTemplateFile)
{
    set_error(ERROR_FILE_NOT_FOUND);
    return (void *)(intptr_t)-1;
}

int DeviceIoControl(void *hDevice, uint32_t dwIoControlCode, void *lpInBuffer, uint32_t nInBufferSize,
                    void *lpOutBuffer, uint32_t nOutBufferSize, uint32_t *lpBytesReturned, void *lpOverlapped)
{
    set_error(ERROR_INVALID_HANDLE);
    return 0;
}

int CloseHandle(void *hObject)
{
    set_error(ERROR_INVALID_HANDLE);
    return 0;
}
