/*
 * Blocks the process for the number of seconds in its single argument, printing a usage line or an
 * error message when input is missing or invalid.
 */
using System;
using System.Threading;

class DelayTimer
{
    [STAThread]
    static void Main(string[] args)
    {
        if (args.Length != 1) {
            Console.WriteLine("Delay ####");
            return;
        }
        try {
            int delay = Convert.ToInt32(args[0]);
            delay = delay * 1000;
            AutoResetEvent reDelay = new AutoResetEvent(false);
            reDelay.Reset();
            // Nothing sets the event, so this returns only on timeout; a negative input throws and
            // reaches the catch.
            reDelay.WaitOne(delay,false);
        }
        catch {
            Console.WriteLine("Parameter incorrect. It must be a number (seconds to delay).");
        }
    }
}
