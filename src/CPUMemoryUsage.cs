/*
 * Reports the machine's available physical memory in whole megabytes, as a string, by reading the
 * Visual Basic ComputerInfo class.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualBasic.Devices;

namespace MELVENIX
{
    internal class CPUMemoryUsage
    {
        private PerformanceCounter cpuCounter;

        private PerformanceCounter ramCounter;

        public CPUMemoryUsage()
        {
        }

        private void InitialiseCPUCounter()
        {
            cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
        }

        private void InitializeRAMCounter()
        {
            ramCounter = new PerformanceCounter("Memory", "Available MBytes", true);
        }

        public static string GetMemoryUsage()
        {
            string result;
            try
            {
                ComputerInfo computerInfo = new ComputerInfo();
                ulong value = computerInfo.AvailablePhysicalMemory;
                // Integer division truncates toward zero. For example, 3,221,225,472 bytes gives
                // 3072, and 1,572,864 bytes (1.5 MB) gives 1.
                result = Convert.ToString((value / (1024uL * 1024uL)));
            }
            catch (Exception)
            {
                // Any failure while reading memory returns an empty string instead of throwing, so
                // callers must handle "" as well as numeric text.
                result = "";
            }
            return result;
        }

        public string GetCPUUsage()
        {
            return "0";
        }
    }
}
