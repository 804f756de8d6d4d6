/* Stand-in for the native DSBeep.dll, which is not to be had: the PC beep. It makes no sound;
   both calls only answer success. Built by src/MELVENIX.csproj into libDSBeep.so. */
int DSInit(unsigned int CoInit, int ForceDS) { (void)CoInit; (void)ForceDS; return 1; }
int DSBeep(int Frequency, int Duration) { (void)Frequency; (void)Duration; return 1; }
