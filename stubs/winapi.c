/* Stand-in for the Windows API functions that Quabeto.VisualClearWin P/Invokes (user32, kernel32,
 * gdi32). Mono has none of them here; Quabeto.VisualClearWin.dll.config maps them to this library.
 * No native windows, modules or resources exist, so every lookup finds nothing. */
#include <stddef.h>

/* kernel32 */
int GetModuleHandle(const char *name) { return 0; }
int FindResource(int module, const char *name, const char *type) { return 0; }
int LoadResource(int module, int info) { return 0; }
int SizeofResource(int module, int info) { return 0; }
int LockResource(int data) { return 0; }

/* user32 */
int LoadBitmapA(int module, const char *name) { return 0; }
void *GetWindow(void *hwnd, unsigned int cmd) { return NULL; }
int IsWindowVisible(void *hwnd) { return 0; }
int GetClassName(void *hwnd, char *name, int max)
{
	if (name != NULL && max > 0) name[0] = 0;
	return 0;
}

/* gdi32: the handles that Mono's GetHbitmap gives are not GDI objects, so there is nothing to free. */
int DeleteObject(int object) { return 1; }
