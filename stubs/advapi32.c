/*
 * 替身: Windows 的 advapi32, 只含 ShutDownSys 调用的函数。
 * 这里没有进程令牌和权限, 调用都直接成功。
 */
int OpenProcessToken(void *process, int access, void **token)
{
    *token = process;
    return 1;
}

int LookupPrivilegeValueA(const char *host, const char *name, long long *luid)
{
    return 1;
}

int AdjustTokenPrivileges(void *token, int disableAll, void *newState, int length, void *previous, void *returnLength)
{
    return 1;
}
