/*
 * Flags enum of Windows service type bits, backed by uint so that values can be combined with
 * bitwise OR.
 */
using System;

using Microsoft.Win32.SafeHandles;


namespace PowerTray
{
    [Flags]
    public enum ServiceType : uint
    {
        SERVICE_KERNEL_DRIVER       = 0x00000001,
        SERVICE_FILE_SYSTEM_DRIVER  = 0x00000002,
        SERVICE_WIN32_OWN_PROCESS   = 0x00000010,
        SERVICE_WIN32_SHARE_PROCESS = 0x00000020,
        SERVICE_INTERACTIVE_PROCESS = 0x00000100,
        /// <summary>
        /// Every bit is set, so this value contains all the other members and HasFlag reports true
        /// for each of them.
        /// </summary>
        SERVICE_NO_CHANGE           = 0xFFFFFFFF
    }
}
