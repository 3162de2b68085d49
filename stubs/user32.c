/* Stand-in for user32.dll under Mono, built into libuser32.so beside ChouJiang.exe.
   There is no taskbar window here: FindWindow finds none, and SetWindowPos and
   AnimateWindow leave the window to the toolkit. */
int FindWindow(const void *className, const void *windowName) { return 0; }

int SetWindowPos(int hWnd, int hWndInsertAfter, short x, short y, short cx, short cy, unsigned int flags) { return hWnd != 0; }

int AnimateWindow(void *hWnd, int time, int flags) { return 1; }
