/*
 * 替身: Windows 的 user32, 只含 ShutDownSys 调用的 ExitWindowsEx。
 * 只在标准错误上记录关机请求, 不会关机。
 */
#include <stdio.h>

int ExitWindowsEx(int flags, int reason)
{
    fprintf(stderr, "ExitWindowsEx(0x%x, 0x%x): 已记录关机请求, 未执行\n", flags, reason);
    return 1;
}
