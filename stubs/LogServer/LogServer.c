/* Stand-in for LogServer.dll, the native logging library that can't be had here.
   Each call appends what it is sent as one line to LogServer.log in the working directory,
   written through at once, and returns 0, or -1 when the log can't be written. */
#include <stdio.h>

static int log_line(const char *datetime, const char *scriptname, const char *msginfo)
{
    FILE *log = fopen("LogServer.log", "a");
    if (!log)
        return -1;
    int written = fprintf(log, "%s %s %s\n", datetime, scriptname, msginfo);
    return fclose(log) == 0 && written > 0 ? 0 : -1;
}

int Connect(const char *datetime, const char *scriptname)
{
    return log_line(datetime, scriptname, "connected");
}

int Disconnect(void)
{
    return log_line("-", "-", "disconnected");
}

int LogMessage(const char *datetime, const char *scriptname, const char *msginfo)
{
    return log_line(datetime, scriptname, msginfo);
}
