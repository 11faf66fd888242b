/* Stand-in for the Windows CE core library: the one entry point the program calls. There is no
   device power-down timer here, so resetting it always succeeds. */
int SystemIdleTimerReset(void)
{
    return 1;
}
