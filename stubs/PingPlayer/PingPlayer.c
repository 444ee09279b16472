/*
 * Stand-in for PingPlayer, the program that the Updater stops, updates and restarts; it is not the
 * player. When started it appends "started <pid>" to pingplayer.txt in its working directory, then
 * waits until it is killed. Compile it with gcc to a file named PingPlayer.exe: under Mono,
 * Process.GetProcessesByName("PingPlayer") finds a native program of that name, while every
 * program that Mono runs is reported as mono-sgen.
 */
#include <stdio.h>
#include <unistd.h>

int main(void)
{
    FILE *log = fopen("pingplayer.txt", "a");
    if (log == NULL)
        return 1;
    fprintf(log, "started %d\n", (int)getpid());
    fclose(log);
    for (;;)
        pause();
}
