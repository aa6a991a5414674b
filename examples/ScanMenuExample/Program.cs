/*
 * Writes one line per entry from ScanNumMenu.GetEntries, with the first three fields left-aligned
 * in columns 45, 22 and 55 characters wide.
 */
using System;

namespace ScanMenuExample
{
    // Prints the scan menu of ManagedCodeUtil.
    public static class Program
    {
        public static void Main()
        {
            foreach (ScanNumMenu.scannummenuentry entry in ScanNumMenu.GetEntries())
            {
                Console.WriteLine("{0,-45} {1,-22} {2,-55} {3}", entry.scannum_, entry.category_, entry.description_, entry.privileges_);
            }
        }
    }
}
