/*
 * Reads command lines from standard input and answers each with one block of text on standard
 * output, mapping each command word to a call in Imports. Commands on stored serials and passwords
 * go through Server, which reads the configured port, connects to localhost, runs the job and
 * disconnects, while settings and service commands call Imports directly. Nonzero statuses pass
 * through Check, which throws ExternalException, and Run turns that message into the answer. Parse
 * errors and missing words come back with the command list.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace VstLicenseManager
{
    /// <summary>
    /// Runs one command a line from standard input, in one process, so that the service settings
    /// live for the whole run.
    /// </summary>
    static class Program
    {
        /// <summary>Room for each serial number from GetAllSerialNumbers.</summary>
        const Int32 SerialNumberSize = 64;

        /// <summary>
        /// Returned alone for an empty or unknown command and appended after input errors, so a
        /// caller always sees the accepted forms.
        /// </summary>
        const String Commands = "commands:\n  serials\n  passwords SERIAL\n  get SERIAL OPTION\n"
            + "  add SERIAL PASSWORD\n  delete SERIAL PASSWORD\n  clear SERIAL\n  base SERIAL\n"
            + "  settings\n  port N\n  mode master|slave\n  master NAME PORT\n  start\n  stop";

        static void Main()
        {
            String line;
            // ReadLine gives null at end of input, which ends the loop. Exceptions that Run does
            // not catch end the process.
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine(Run(line));
            }
        }

        /// <summary>
        /// Runs one command line and gives back its text.
        /// </summary>
        public static String Run(String line)
        {
            // RemoveEmptyEntries keeps repeated spaces from making empty arguments. A blank line
            // gives no arguments, so the switch sees "" and falls to the default. Only the space
            // character separates words.
            String[] args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (args.Length > 0 ? args[0] : "")
                {
                    case "serials": return Server(Serials);
                    // The lambda reads args[1] after connecting, so a missing serial throws inside
                    // the job. Server disconnects and rethrows, and Run reports the missing
                    // argument.
                    case "passwords": return Server(handle => Passwords(handle, args[1]));
                    case "get": return Get(args[1], Int32.Parse(args[2]));
                    // UInt32.Parse throws OverflowException for "-1", which Run answers with the
                    // message and command list.
                    case "add": return Add(args[1], UInt32.Parse(args[2]));
                    case "delete": return Delete(args[1], UInt32.Parse(args[2]));
                    case "clear": return Server(handle => Check(Imports.afVstLicenseDll_DeleteAllPasswords(handle, args[1])));
                    case "base": return BaseSerialNumber(args[1]);
                    case "settings": return Settings();
                    // Any value that fits in UInt32 is passed on, so a port such as 70000 is
                    // refused by the returned status, not by parsing.
                    case "port": return Check(Imports.VstLicenseManagerDll_SetServerPort(UInt32.Parse(args[1])));
                    // "slave" maps to 1 and "master" to 0. Any other word throws a FormatException
                    // whose message Run shows.
                    case "mode": return Check(Imports.VstLicenseManagerDll_SetServerMode(
                        args[1] == "slave" ? 1 : args[1] == "master" ? 0 : throw new FormatException("mode is master or slave")));
                    case "master": return Master(args[1], UInt32.Parse(args[2]));
                    case "start": return Check(Imports.VstLicenseManagerDll_StartService());
                    case "stop": return Check(Imports.VstLicenseManagerDll_StopService());
                    default: return Commands;
                }
            }
            catch (IndexOutOfRangeException)
            {
                return "error: missing argument\n" + Commands;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return "error: " + e.Message + "\n" + Commands;
            }
            catch (ExternalException e)
            {
                return e.Message;
            }
        }

        /* -------------------------------
         * Status checks
         * ----------------------------- */

        /// <summary>
        /// Gives back "ok" for a status of 0; any other throws "error:", the name of the call passed,
        /// and the status.
        /// </summary>
        static String Check(Int32 status, String note = "", [CallerArgumentExpression("status")] String call = "")
        {
            if (status != 0)
            {
                // The name comes from the call's source text. For example,
                // "Imports.VstLicenseManagerDll_SetServerPort(UInt32.Parse(args[1]))" splits at
                // '.' and '(' and piece 1 is "VstLicenseManagerDll_SetServerPort", so status 1
                // gives "error: VstLicenseManagerDll_SetServerPort 1". The call must be written as
                // Imports.Name(...) for this piece to be the name.
                throw new ExternalException("error: " + call.Split('.', '(')[1] + " " + status + note, status);
            }
            return "ok";
        }

        /* -------------------------------
         * Licence server
         * ----------------------------- */

        /// <summary>
        /// Runs job connected to the licence server on this machine, then disconnects whatever
        /// happened. The handle is not kept.
        /// </summary>
        static String Server(Func<IntPtr, String> job)
        {
            String text;
            // The port is read from the service settings on every command, so a "port" change
            // applies to the next connection.
            Check(Imports.VstLicenseManagerDll_GetServerPort(out UInt32 port));
            // If Connect fails, no handle exists and nothing is disconnected. The error names
            // afVstLicenseDll_Connect and the job never runs.
            Check(Imports.afVstLicenseDll_Connect("localhost", (Int32)port, out IntPtr handle));
            try
            {
                text = job(handle);
            }
            catch
            {
                // The disconnect status is ignored here so that the job's exception is rethrown
                // unchanged.
                Imports.afVstLicenseDll_Disconnect(handle);
                throw;
            }
            // After a successful job, a failed disconnect still throws, and the job's text is
            // lost.
            Check(Imports.afVstLicenseDll_Disconnect(handle));
            return text;
        }

        /// <summary>
        /// The list's separator is not known here: commas, semicolons and white space all split it.
        /// </summary>
        static String Serials(IntPtr handle)
        {
            Check(Imports.afVstLicenseDll_GetSerialNumberCount(handle, out Int32 count));
            // Gives 64 characters per serial plus one more. For example, 3 serials give 193 and 0
            // serials give 1.
            Int32 size = count * SerialNumberSize + 1;
            StringBuilder serialNumbers = new StringBuilder(size);
            Check(Imports.afVstLicenseDll_GetAllSerialNumbers(handle, serialNumbers, size));
            // Splitting on every candidate separator and dropping empties gives one serial per
            // line. An empty list gives "".
            return String.Join("\n", serialNumbers.ToString().Split(
                new[] { ',', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        static String Passwords(IntPtr handle, String serial)
        {
            Check(Imports.afVstLicenseDll_GetPasswordCount(handle, serial, out Int32 count));
            // The array is sized from the count and that count is passed as its capacity. A count
            // of 0 gives an empty answer.
            UInt32[] passwords = new UInt32[count];
            Check(Imports.afVstLicenseDll_GetAllPasswords(handle, serial, passwords, count));
            return String.Join("\n", passwords);
        }

        static String Get(String serial, Int32 option)
        {
            return Server(handle =>
            {
                Check(Imports.afVstLicenseDll_GetPassword(handle, serial, option, out UInt32 password));
                return password.ToString();
            });
        }

        static String Add(String serial, UInt32 password)
        {
            // Validation runs before any connection, so a refused password never reaches the
            // server.
            Check(Imports.VstLicenseManagerDll_ValidatePassword(serial, password), ": invalid password, nothing stored");
            return Server(handle => Check(Imports.afVstLicenseDll_SetPassword(handle, serial, password)));
        }

        static String Delete(String serial, UInt32 password)
        {
            // The server deletes by the option number taken from the password, not by the password
            // itself.
            Check(Imports.VstLicenseManagerDll_ExtractOptionNumber(serial, password, out UInt16 option), ": nothing deleted");
            return Server(handle => Check(Imports.afVstLicenseDll_DeletePassword(handle, serial, option)));
        }

        /* -------------------------------
         * Licence service
         * ----------------------------- */

        static String BaseSerialNumber(String serial)
        {
            // The length from the first call sizes the buffer for the second. Neither status is
            // checked.
            Imports.VstLicenseManagerDll_GetBaseSerialNumberLength(serial, out Int32 length);
            StringBuilder baseSerial = new StringBuilder(length);
            Imports.VstLicenseManagerDll_GetBaseSerialNumber(serial, baseSerial, length);
            return baseSerial.ToString();
        }

        static String Settings()
        {
            Check(Imports.VstLicenseManagerDll_GetServerPort(out UInt32 port));
            Check(Imports.VstLicenseManagerDll_GetDefaultPort(out UInt32 defaultPort));
            // Any nonzero value is shown as slave.
            Check(Imports.VstLicenseManagerDll_GetServerMode(out Int32 isSlave));
            Check(Imports.VstLicenseManagerDll_GetMasterServerNameLength(out Int32 length));
            StringBuilder masterName = new StringBuilder(length);
            Check(Imports.VstLicenseManagerDll_GetMasterServerName(masterName, length));
            Check(Imports.VstLicenseManagerDll_GetMasterPort(out UInt32 masterPort));
            Check(Imports.VstLicenseManagerDll_ServiceRunning(out Int32 running));
            return "server port: " + port + "\ndefault port: " + defaultPort
                + "\nmode: " + (isSlave != 0 ? "slave" : "master")
                + "\nmaster: " + masterName + " " + masterPort
                + "\nservice: " + (running != 0 ? "running" : "stopped");
        }

        /// <summary>
        /// The port goes first, so a refused port leaves the name as it was.
        /// </summary>
        static String Master(String name, UInt32 port)
        {
            // The return value is "ok" from the name call, because the port call throws on
            // failure.
            Check(Imports.VstLicenseManagerDll_SetMasterPort(port));
            return Check(Imports.VstLicenseManagerDll_SetMasterServerName(name));
        }
    }
}
