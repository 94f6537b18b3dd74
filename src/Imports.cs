/*
 * Declares the native entry points of two libraries, afVstLicenseDll and VstLicenseManagerDll, as
 * static extern methods for the rest of the program to call. The first group works through a
 * handle that afVstLicenseDll_Connect fills in. Each later call in that group takes the handle,
 * and afVstLicenseDll_Disconnect releases it. The second group checks serial and password pairs,
 * reads and writes server settings, and controls a service, all without a handle. Results of
 * varying size take two steps: first ask for a count or length, then size a buffer to match and
 * call the fill function with that same size.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace VstLicenseManager
{
    /// <summary>
    /// Abstract so it is never instantiated; every member is static and called as Imports.Name.
    /// </summary>
    abstract class Imports
    {
        /* -------------------------------
         * afVstLicenseDll.dll functions
         * ----------------------------- */
        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_Connect")]
        public static extern Int32 afVstLicenseDll_Connect(String server, Int32 port, out IntPtr handle);

        /// <summary>
        /// Takes the handle from Connect; it should not be passed to any call after this one.
        /// </summary>
        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_Disconnect")]
        public static extern Int32 afVstLicenseDll_Disconnect(IntPtr handle);

        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_SetPassword")]
        public static extern Int32 afVstLicenseDll_SetPassword(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            UInt32 password);

        /// <summary>
        /// optionNumber picks which of the serial's stored passwords comes back through the out
        /// parameter.
        /// </summary>
        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_GetPassword")]
        public static extern Int32 afVstLicenseDll_GetPassword(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            Int32 optionNumber,
            out UInt32 password);

        /// <summary>
        /// Call before GetAllPasswords to learn how large an array to allocate.
        /// </summary>
        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_GetPasswordCount")]
        public static extern Int32 afVstLicenseDll_GetPasswordCount(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            out Int32 count);

        /// <summary>
        /// SizeParamIndex = 3 points at arrayCount, so arrayCount tells the marshaller how many
        /// elements to copy. With [Out, In] the array is copied to the native side and the filled
        /// values are copied back. For example, a count of 3 from GetPasswordCount means passing
        /// new UInt32[3] with arrayCount 3.
        /// </summary>
        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_GetAllPasswords")]
        public static extern Int32 afVstLicenseDll_GetAllPasswords(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3), Out, In] UInt32[] passwords,
            Int32 arrayCount);

        /// <summary>
        /// Gives the figure used to size the buffer for GetAllSerialNumbers.
        /// </summary>
        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_GetSerialNumberCount")]
        public static extern Int32 afVstLicenseDll_GetSerialNumberCount(IntPtr handle, out Int32 count);

        /// <summary>
        /// The StringBuilder's capacity should be at least bufferSize, since the native side writes
        /// ANSI characters into it up to that size.
        /// </summary>
        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_GetAllSerialNumbers")]
        public static extern Int32 afVstLicenseDll_GetAllSerialNumbers(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder serialNumbers,
            Int32 bufferSize);

        /// <summary>
        /// Removes the password of one option for the serial; DeleteAllPasswords below clears every
        /// option of the serial at once.
        /// </summary>
        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_DeletePassword")]
        public static extern Int32 afVstLicenseDll_DeletePassword(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            Int32 optionNumber);

        [DllImport("afVstLicenseDll", EntryPoint = "afVstLicenseDll_DeleteAllPasswords")]
        public static extern Int32 afVstLicenseDll_DeleteAllPasswords(
            IntPtr handle,
            [MarshalAs(UnmanagedType.LPStr)] String serial);

        /* -------------------------------------
         * VstLicenseManagerDll.dll functions
         * ---------------------------------- */

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_GetBaseSerialNumberLength")]
        public static extern void VstLicenseManagerDll_GetBaseSerialNumberLength(
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            out Int32 bufferLength);

        /// <summary>
        /// Pair this with GetBaseSerialNumberLength above: read the length, create a StringBuilder
        /// of that capacity, then pass the same value as bufferLength.
        /// </summary>
        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_GetBaseSerialNumber")]
        public static extern void VstLicenseManagerDll_GetBaseSerialNumber(
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder newSerial,
            Int32 bufferLength);

        /// <summary>
        /// Needs no connection handle, because the check runs inside VstLicenseManagerDll and the
        /// result comes back as the Int32 return value.
        /// </summary>
        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_ValidatePassword")]
        public static extern Int32 VstLicenseManagerDll_ValidatePassword(
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            UInt32 password);

        /// <summary>
        /// The option number arrives as a UInt16, so it ranges from 0 to 65535, while the
        /// afVstLicenseDll calls take optionNumber as Int32.
        /// </summary>
        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_ExtractOptionNumber")]
        public static extern Int32 VstLicenseManagerDll_ExtractOptionNumber(
            [MarshalAs(UnmanagedType.LPStr)] String serial,
            UInt32 password,
            out UInt16 optionNumber);

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_GetServerPort")]
        public static extern Int32 VstLicenseManagerDll_GetServerPort(out UInt32 serverPort);

        /// <summary>
        /// isSlave is an Int32 flag rather than bool, and SetServerMode takes the same form.
        /// </summary>
        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_GetServerMode")]
        public static extern Int32 VstLicenseManagerDll_GetServerMode(out Int32 isSlave);

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_GetMasterPort")]
        public static extern Int32 VstLicenseManagerDll_GetMasterPort(out UInt32 masterPort);

        /// <summary>
        /// Gives the length used to size the StringBuilder passed to GetMasterServerName.
        /// </summary>
        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_GetMasterServerNameLength")]
        public static extern Int32 VstLicenseManagerDll_GetMasterServerNameLength(out Int32 length);

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_GetMasterServerName")]
        public static extern Int32 VstLicenseManagerDll_GetMasterServerName(
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder masterName,
            Int32 length);

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_SetServerPort")]
        public static extern Int32 VstLicenseManagerDll_SetServerPort(UInt32 serverPort);

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_SetServerMode")]
        public static extern Int32 VstLicenseManagerDll_SetServerMode(Int32 isSlave);

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_SetMasterPort")]
        public static extern Int32 VstLicenseManagerDll_SetMasterPort(UInt32 masterPort);

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_SetMasterServerName")]
        public static extern Int32 VstLicenseManagerDll_SetMasterServerName(
            [MarshalAs(UnmanagedType.LPStr)] String masterName);

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_GetDefaultPort")]
        public static extern Int32 VstLicenseManagerDll_GetDefaultPort(out UInt32 port);

        /// <summary>
        /// The service calls take no handle; StartService and StopService report only through their
        /// Int32 return values.
        /// </summary>
        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_StartService")]
        public static extern Int32 VstLicenseManagerDll_StartService();

        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_StopService")]
        public static extern Int32 VstLicenseManagerDll_StopService();

        /// <summary>
        /// The running state arrives in the out parameter, separate from the Int32 return value.
        /// </summary>
        [DllImport("VstLicenseManagerDll", EntryPoint = "VstLicenseManagerDll_ServiceRunning")]
        public static extern Int32 VstLicenseManagerDll_ServiceRunning(out Int32 running);
    }
}
