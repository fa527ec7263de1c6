/* Stand-in for user32.dll (window messages): there is no Win32 window manager here, so the calls
   do nothing and return what Windows returns when there is nothing to do. */
int ReleaseCapture(void) { return 1; }
int SendMessage(void *hWnd, int msg, int wParam, int lParam) { return 0; }
