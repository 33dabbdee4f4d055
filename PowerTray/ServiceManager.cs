/*
 * Reads and changes the startup type of an installed Windows service through P/Invoke into the
 * Service Control Manager. Each public method opens the local manager with connect rights only,
 * opens the named service with just the right its single call needs, makes that call and closes
 * both handles before returning or throwing. Failures carry the GetLastError code, as a plain
 * Exception in ChangeStartupType and as a Win32Exception in GetStartupType. The struct and enums
 * below mirror the native layout and constants these calls take.
 */
using System;
using System.Runtime.InteropServices;

namespace PowerTray
{
    /// <summary>
    ///  manages existing services
    /// </summary>
    public class ServiceManager
    {
        #region External DLL signatures

        [DllImport("kernel32.dll")]
        private static extern int GetLastError();

        /// <summary>
        /// Null machine and database names select the local machine's active services database; a
        /// returned 0 means failure, and any other value is a handle that CloseServiceHandle must
        /// release.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern int OpenSCManager(string machineName, string databaseName, ServiceControlAccessRights desiredAccess);

        [DllImport("advapi32.dll")]
        private static extern int CloseServiceHandle(int hSCObject);

        [DllImport("advapi32.dll")]
        private static extern int OpenService(int hSCManager, string serviceName, ServiceAccessRights desiredAccess);

        /// <summary>
        /// No CharSet is given, so strings marshal as ANSI; the same holds for QueryServiceConfig,
        /// whose struct string fields are read as LPStr to match.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern int ChangeServiceConfig(int hService, ServiceType dwServiceType, ServiceStartupType dwStartType, ServiceErrorControl dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

        /// <summary>
        /// On success the buffer holds the fixed fields followed by the strings they point to; if
        /// cbBufSize is too small the call returns 0 and pcbBytesNeeded gives the size required.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern int QueryServiceConfig(int hService, IntPtr lpServiceConfig, int cbBufSize, out int pcbBytesNeeded);

        #endregion

        /// <summary>
        ///  changes the service startup type
        /// </summary>
        public static void ChangeStartupType(string serviceName, ServiceStartupType startupType)
        {
            int scmHandle = OpenSCManager(null, null, ServiceControlAccessRights.SC_MANAGER_CONNECT);
            if (scmHandle == 0)
            {
                throw new Exception(string.Format("Unable to open Service Control Manager. GetLastError returned {0}", GetLastError().ToString()));
            }

            int serviceHandle = OpenService(scmHandle, serviceName, ServiceAccessRights.SERVICE_CHANGE_CONFIG);
            if (serviceHandle == 0)
            {
                // Read before CloseServiceHandle, since that call can overwrite the thread's last
                // error.
                int errorCode = GetLastError();
                CloseServiceHandle(scmHandle);
                throw new Exception(string.Format("Unable to open the requested Service. GetLastError returned {0}", errorCode.ToString()));
            }

            // Only the start type changes: SERVICE_NO_CHANGE for type and error control, and null
            // for every path, name and password, leave those settings as they are.
            int result = ChangeServiceConfig(serviceHandle, ServiceType.SERVICE_NO_CHANGE, startupType, ServiceErrorControl.SERVICE_NO_CHANGE, null, null, IntPtr.Zero, null, null, null, null);
            if (result == 0)
            {
                int errorCode = GetLastError();
                CloseServiceHandle(scmHandle);
                CloseServiceHandle(serviceHandle);
                throw new Exception(string.Format("Unable to change the Service Config. GetLastError returned {0}", errorCode.ToString()));
            }

            CloseServiceHandle(scmHandle);
            CloseServiceHandle(serviceHandle);
        }

        /// <summary>
        ///  gets the service startup type
        /// </summary>
        public static ServiceStartupType GetStartupType(string serviceName)
        {
            int scmHandle = OpenSCManager(null, null, ServiceControlAccessRights.SC_MANAGER_CONNECT);
            if (scmHandle == 0)
                throw new System.ComponentModel.Win32Exception(GetLastError());
            int serviceHandle = OpenService(scmHandle, serviceName, ServiceAccessRights.SERVICE_QUERY_CONFIG);
            if (serviceHandle == 0)
            {
                int errorCode = GetLastError();
                CloseServiceHandle(scmHandle);
                throw new System.ComponentModel.Win32Exception(errorCode);
            }
            int bytesNeeded = 0;
            // A fixed 4096-byte buffer; there is no retry with bytesNeeded, so a service whose
            // configuration needs more makes the query return 0 and throws below.
            IntPtr buffer = Marshal.AllocHGlobal(4096);
            int result = QueryServiceConfig(serviceHandle, buffer, 4096, out bytesNeeded);
            if (result == 0)
            {
                int errorCode = GetLastError();
                CloseServiceHandle(scmHandle);
                CloseServiceHandle(serviceHandle);
                throw new System.ComponentModel.Win32Exception(errorCode);
            }
            // PtrToStructure copies the fixed fields and reads each LPStr field from the pointer
            // stored in the buffer, so the strings come from the same 4096 bytes.
            QUERY_SERVICE_CONFIG serviceConfig = (QUERY_SERVICE_CONFIG)Marshal.PtrToStructure(buffer, typeof(QUERY_SERVICE_CONFIG));
            CloseServiceHandle(scmHandle);
            CloseServiceHandle(serviceHandle);
            // dwStartType holds the native codes 0–4, which match ServiceStartupType one for one;
            // for example 3 comes back as SERVICE_DEMAND_START.
            return (ServiceStartupType)serviceConfig.dwStartType;
        }
    }


    #region Structs

    /// <summary>
    /// Field order and widths follow the native QUERY_SERVICE_CONFIG so that PtrToStructure can lay
    /// the buffer onto it: three 32-bit values, two string pointers, the tag id, then three more
    /// string pointers.
    /// </summary>
    public struct QUERY_SERVICE_CONFIG
    {
        #region Marshalled Fields
        [MarshalAs(UnmanagedType.U4)]
        public uint dwServiceType;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwStartType;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwErrorControl;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpBinaryPathName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpLoadOrderGroup;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwTagID;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpDependencies;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpServiceStartName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpDisplayName;
        #endregion
    }

    #endregion

    #region Enums

    /// <summary>
    /// Rights asked of OpenService; the methods above use only SERVICE_QUERY_CONFIG and
    /// SERVICE_CHANGE_CONFIG, one each.
    /// </summary>
    [Flags]
    public enum ServiceAccessRights
    {
        SERVICE_QUERY_CONFIG = 0x00000001,
        SERVICE_CHANGE_CONFIG = 0x00000002,
        SERVICE_QUERY_STATUS = 0x00000004,
        SERVICE_ENUMERATE_DEPENDENTS = 0x00000008,
        SERVICE_START = 0x00000010,
        SERVICE_STOP = 0x00000020,
        SERVICE_PAUSE_CONTINUE = 0x00000040,
        SERVICE_INTERROGATE = 0x00000080,
        SERVICE_USER_DEFINED_CONTROL = 0x00000100,
        /// <summary>
        /// 0x000F0000 is the standard required rights; OR-ing in the nine specific rights (0x1FF)
        /// gives 0xF01FF.
        /// </summary>
        SERVICE_ALL_ACCESS = (0x000F0000
                                        | SERVICE_QUERY_CONFIG
                                        | SERVICE_CHANGE_CONFIG
                                        | SERVICE_QUERY_STATUS
                                        | SERVICE_ENUMERATE_DEPENDENTS
                                        | SERVICE_START
                                        | SERVICE_STOP
                                        | SERVICE_PAUSE_CONTINUE
                                        | SERVICE_INTERROGATE
                                        | SERVICE_USER_DEFINED_CONTROL)
    }

    /// <summary>
    /// Rights asked of OpenSCManager; SC_MANAGER_CONNECT is the only one used here, which is enough
    /// to open a service by name.
    /// </summary>
    [Flags]
    public enum ServiceControlAccessRights
    {
        SC_MANAGER_CONNECT = 0x0001,
        /// <summary>Required to call the CreateService function to create a service object and add it to the database.</summary>
        /// 
        SC_MANAGER_CREATE_SERVICE = 0x0002,
        /// <summary>Required to call the EnumServicesStatus or EnumServicesStatusEx function to list the services that are in the database.</summary>
        /// 
        /// <remarks>Required to call the NotifyServiceStatusChange function to receive notification when any service is created or deleted.</remarks>
        SC_MANAGER_ENUMERATE_SERVICE = 0x0004,
        /// <summary>Required to call the LockServiceDatabase function to acquire a lock on the database.</summary>
        SC_MANAGER_LOCK = 0x0008,
        /// <summary>Required to call the QueryServiceLockStatus function to retrieve the lock status information for the database.</summary>
        SC_MANAGER_QUERY_LOCK_STATUS = 0x0010,
        /// <summary>Required to call the NotifyBootConfigStatus function.</summary>
        SC_MANAGER_MODIFY_BOOT_CONFIG = 0x0020,
        /// <summary>Includes STANDARD_RIGHTS_REQUIRED, in addition to all access rights in this table.</summary>
        SC_MANAGER_ALL_ACCESS = 0xF003F
    }

    /// <summary>
    ///  error control types
    /// </summary>
    public enum ServiceErrorControl : uint
    {
        SERVICE_ERROR_IGNORE = 0x00000000,
        SERVICE_ERROR_NORMAL = 0x00000001,
        SERVICE_ERROR_SEVERE = 0x00000002,
        SERVICE_ERROR_CRITICAL = 0x00000003,
        /// <summary>
        /// The uint base type is what allows 0xFFFFFFFF here; ChangeServiceConfig receives it as
        /// the value that keeps the current error control setting.
        /// </summary>
        SERVICE_NO_CHANGE = 0xFFFFFFFF
    }

    /// <summary>
    ///  service startup types
    /// </summary>
    public enum ServiceStartupType
    {
        /// <summary>
        /// Values equal the native start-type codes, since GetStartupType casts the raw dwStartType
        /// straight to this enum and ChangeStartupType passes it on unchanged.
        /// </summary>
        SERVICE_BOOT_START = 0x00000000,
        SERVICE_SYSTEM_START = 0x00000001,
        SERVICE_AUTO_START = 0x00000002,
        SERVICE_DEMAND_START = 0x00000003,
        SERVICE_DISABLED = 0x00000004
    }

    #endregion
}
