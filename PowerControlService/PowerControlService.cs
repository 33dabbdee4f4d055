/*
 * Runs a Windows service that switches named devices on and off by writing bit patterns to native
 * parallel ports, print servers reached over TCP, or K8055 boards, and lets remote clients control
 * them through .NET Remoting. The device list lives in the static PowerControlSVC.CurrentDevices.
 * PowerController, the remotely hosted singleton, and PowerDevices change that list and then call
 * PowerControlSVC.ActivatePort. ActivatePort rebuilds the full byte for a port from every device
 * on it and sends it through the matching hardware class. State changes are saved to an XML file
 * beside the executable. On start the service loads that file, opens the TCP channel, then
 * rewrites every known port so the hardware matches the saved states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Net.Sockets;
using System.Runtime.InteropServices;
namespace PowerControlService
{
    #region service object
    //a single power device list member
    [System.Serializable]
    public class PowerDevice
    {
        /// <summary>
        /// One switchable device. XmlSerializer writes each public property as an element, so
        /// renaming a property changes the saved file format, and older files then leave that
        /// property at its default.
        /// </summary>
        private string _Name;
        public string Name { get { return _Name; } set { _Name = value; } }
        /// <summary>
        /// Last commanded state. GetOutputValues turns it into this device's bit in the port byte,
        /// and ReActivatePorts replays it after a restart.
        /// </summary>
        private bool _IsOn;
        public bool IsOn { get { return _IsOn; } set { _IsOn = value; } }
        /// <summary>
        /// When true the device is only pulsed: its bit is set for about 300 ms, then cleared, and
        /// IsOn is put back to false afterwards.
        /// </summary>
        private bool _UseTriggerMode;
        public bool UseTriggerMode { get { return _UseTriggerMode; } set { _UseTriggerMode = value; } }
        /// <summary>
        /// Address string whose format depends on DeviceType: a decimal integer for NativeParallel
        /// and K8055 (parsed with Convert.ToInt32), and "host:port" for PrintServer. Devices with
        /// the same string share one output byte.
        /// </summary>
        private string _Port;
        public string Port { get { return _Port; } set { _Port = value; } }
        /// <summary>
        /// Bit index 0 to 7 within the port byte. GetOutputValues ignores any other value, so a
        /// device set that way never drives a line.
        /// </summary>
        private int _Output;
        public int Output { get { return _Output; } set { _Output = value; } }
        /// <summary>
        /// Chooses which of the three output paths ActivatePort and ReActivatePorts take.
        /// </summary>
        public enum DeviceTypes { NativeParallel = 0, PrintServer = 1, K8055 = 2 }
        private DeviceTypes _DeviceType;
        public DeviceTypes DeviceType { get { return _DeviceType; } set { _DeviceType = value; } }
        private string _Description;
        public string Description { get { return _Description; } set { _Description = value; } }
        private string _Host;
        public string Host { get { return _Host; } set { _Host = value; } }
        /// <summary>
        /// Set by SetStateUnknown for every device on a port: true after a failed write and false
        /// after a successful one.
        /// </summary>
        private bool _StateUnknown;
        public bool StateUnknown { get { return _StateUnknown; } set { _StateUnknown = value; } }
        private bool _Conntected;
        public bool Connected { get { return _Conntected; } set { _Conntected = value; } }
    }
    //the class that is accessed remotely
    public class PowerController : System.MarshalByRefObject
    {
        /// <summary>
        /// StartServer hosts this class as a well-known singleton, so one instance serves all
        /// remote clients. It keeps no state of its own and works on the static
        /// PowerControlSVC.CurrentDevices.
        /// </summary>
        public PowerController()
        {
            
        }

        /// <summary>
        /// Adds a device with IsOn false and saves the file at once. It writes nothing to hardware
        /// and does not add the port to the static port lists used by ReActivatePorts, which only
        /// loadConfig fills.
        /// </summary>
        public void AddDevice(string name, string port, int output, bool triggermode, PowerDevice.DeviceTypes devicetype)
        {
            foreach (PowerDevice device in PowerControlSVC.CurrentDevices)
            {
                if (device.Name == name)
                {
                    // Names are the lookup key for every other call, and those loops stop at the
                    // first match. The comparison is ordinal and case-sensitive. Because
                    // CustomErrorsMode is Off, this message reaches the remote caller.
                    throw new Exception("Device Name already in use!");
                }
            }
            PowerDevice newDevice = new PowerDevice();
            newDevice.Name = name;
            newDevice.Output = output;
            newDevice.Port = port;
            newDevice.DeviceType = devicetype;
            newDevice.UseTriggerMode = triggermode;
            // Host and Description stay null, because only the fields set above are filled.
            PowerControlSVC.CurrentDevices.AddDevice(newDevice);
            PowerControlSVC.SaveConfig();
        }

        public void RemoveDevice(string name)
        {
            foreach (PowerDevice device in PowerControlSVC.CurrentDevices)
            {
                if(device.Name == name)
                {
                    PowerControlSVC.CurrentDevices.RemoveDevice(device);
                    // Leaving the loop right after the removal is required. Continuing to
                    // enumerate a List that has just changed throws InvalidOperationException.
                    break;
                }
            }
            // The file is saved even when no device matched, so an unknown name is ignored without
            // an error.
            PowerControlSVC.SaveConfig();
        }
        /// <summary>
        /// PowerDevices is Serializable rather than MarshalByRefObject, so a remote caller receives
        /// a serialized copy of the list. Changing that copy does not change the service.
        /// </summary>
        public PowerDevices GetDevices()
        {
            return PowerControlSVC.CurrentDevices;
        }
        /// <summary>
        /// Flips the named device and rewrites its port. An unknown name does nothing.
        /// </summary>
        public void Toggle(string DeviceName)
        {
            PowerControlSVC.CurrentDevices.ToggleDevice(DeviceName);
        }
        public bool GetState(string DeviceName)
        {
            foreach (PowerDevice device in PowerControlSVC.CurrentDevices)
            {
                if (device.Name == DeviceName)
                {
                    return device.IsOn;
                }
            }
            // An unknown name also yields false, so callers cannot tell it apart from a device
            // that is off.
            return false;
        }
        /// <summary>
        /// Sets the device on and writes its port. For trigger-mode devices this produces one
        /// pulse. An unknown name does nothing.
        /// </summary>
        public void TurnOn(string DeviceName)
        {
            PowerControlSVC.CurrentDevices.SetDeviceOn(DeviceName);
        }
        public void TurnOff(string DeviceName, bool ReActivate)
        {
            // Clears the device's bit and rewrites its port. An unknown name does nothing.
            PowerControlSVC.CurrentDevices.SetDeviceOff(DeviceName);
        }
    }
    //the list of devices
    [System.Serializable]
    [System.Xml.Serialization.XmlRoot("Devices")]
    public class PowerDevices
    {
        /// <summary>
        /// Starts empty. CurrentDevices keeps this empty list when loadConfig cannot read the XML
        /// file, because the field is then not replaced.
        /// </summary>
        public PowerDevices()
        {
            powerdevices = new List<PowerDevice>();
        }
        /// <summary>
        /// Saved as a PowerDevices element holding PowerDevice items under the Devices root. The
        /// field must stay public for XmlSerializer to write and read it.
        /// </summary>
        [XmlArray("PowerDevices"),
        XmlArrayItem(typeof(PowerDevice), ElementName = "PowerDevice")]
        public List<PowerDevice> powerdevices;
        public void AddDevice(PowerDevice PowerDevice)
        {
            powerdevices.Add(PowerDevice);
        }
        /// <summary>
        /// IsOn is set before ActivatePort because ActivatePort rebuilds the whole port byte from
        /// every device's IsOn. Setting it afterwards would send the old byte.
        /// </summary>
        public void SetDeviceOn(string DeviceName)
        {
            foreach (PowerDevice device in powerdevices)
            {
                if (device.Name == DeviceName)
                {
                    device.IsOn = true;
                    PowerControlSVC.ActivatePort(device.Port, device.DeviceType);
                    // For a trigger device the bit has already been pulsed inside ActivatePort.
                    // IsOn is reset to false and saved, so the stored state shows it as off and a
                    // restart does not pulse it again.
                    if (device.UseTriggerMode)
                    {
                        device.IsOn = false;
                        PowerControlSVC.SaveConfig();
                        break;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Other devices on the same port keep their lines, because the byte sent is rebuilt from
        /// all of them with only this bit now clear.
        /// </summary>
        public void SetDeviceOff(string DeviceName)
        {
            foreach (PowerDevice device in powerdevices)
            {
                if (device.Name == DeviceName)
                {
                    device.IsOn = false;
                    PowerControlSVC.ActivatePort(device.Port, device.DeviceType);
                    break;
                }
            }
        }
        /// <summary>
        /// Flips IsOn and then writes the port. Example: a trigger device that is off becomes on,
        /// is pulsed for 300 ms, and is stored as off again, so each toggle of such a device
        /// produces one pulse.
        /// </summary>
        public void ToggleDevice(string DeviceName)
        {
            foreach (PowerDevice device in powerdevices)
            {
                if (device.Name == DeviceName)
                {
                    if (device.IsOn)
                    {
                        device.IsOn = false;
                    }
                    else
                    {
                        device.IsOn = true;
                    }
                    PowerControlSVC.ActivatePort(device.Port, device.DeviceType);
                    if (device.UseTriggerMode)
                    {
                        device.IsOn = false;
                        PowerControlSVC.SaveConfig();
                        break;
                    }
                    break;
                }
            }
        }
        public void RemoveDevice(PowerDevice PowerDevice)
        {
            powerdevices.Remove(PowerDevice);
        }
        /// <summary>
        /// Lets foreach run over PowerDevices directly. C# only needs a public GetEnumerator
        /// method, so the class does not implement IEnumerable.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return powerdevices.GetEnumerator();
        }
        public void Clear()
        {
            powerdevices.Clear();
        }
    }
    #endregion

    public partial class PowerControlSVC : ServiceBase
    {
        #region global
        /// <summary>
        /// The one device list shared by the remote object, the service methods and the XML file.
        /// loadConfig replaces the whole object, so any code holding an older reference would see a
        /// stale list.
        /// </summary>
        public static PowerDevices CurrentDevices = new PowerDevices();
        public ArrayList CurrentPorts = new ArrayList();
        /// <summary>
        /// Distinct Port strings for each device type: parallel here, then print server and K8055
        /// below. loadConfig builds them and ReActivatePorts walks them, so each port is written
        /// once even when several devices share it.
        /// </summary>
        public static ArrayList ports = new ArrayList();
        public static ArrayList ipports = new ArrayList();
        public static ArrayList k8055Ports = new ArrayList();
        /// <summary>
        /// TCP port used when the registry has no ServerPort value. loadConfig overwrites it before
        /// StartServer opens the channel.
        /// </summary>
        public static int serverport = 4019;
        #endregion
        //Constructor
        public PowerControlSVC()
        {
            InitializeComponent();
        }
        #region Service controls
        protected override void OnStart(string[] args)
        {
            // Start waits ten seconds before doing any work.
            Thread.Sleep(10000);
            // The order matters. loadConfig sets serverport, which StartServer uses, and fills the
            // port lists that ReActivatePorts walks.
            loadConfig();
            StartServer();
            // Rewrites each known port so the hardware matches the saved IsOn values after a
            // restart.
            ReActivatePorts();
        }
        protected override void OnStop()
        {
            // Stores the current states so the next OnStart can restore them.
            SaveConfig();
        }
        #endregion
        #region Starting
        //actually starting
        private void StartServer()
        {
            // Remote clients receive full exception details, including the duplicate-name message
            // from AddDevice.
            RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
            // Binds the listening socket on serverport. If that port is taken this throws, and
            // OnStart ends before ReActivatePorts runs.
            TcpChannel channel = new TcpChannel(serverport);
            ChannelServices.RegisterChannel(channel, false);
            // Singleton mode gives every client the same PowerController, published under the
            // object URI RemotePowerControl on that port.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(PowerController), "RemotePowerControl", WellKnownObjectMode.Singleton);
            //if it worked then save it, no point in saving incase there is one of those times in the future when it doesnt start
            SetSetting("RunningPort", serverport.ToString());
        }
        //saves config
        public static void SaveConfig()
        {
            try
            {
                // Called after each ActivatePort and from several PowerController methods, so the
                // file follows the latest IsOn values. Any failure is only logged.
                XmlSerializer serializer = new XmlSerializer(typeof(PowerDevices), "");
                // The file sits beside the service executable and is overwritten each time. It is
                // written in the system's default ANSI code page.
                XmlTextWriter m_xmlTextWriter = new XmlTextWriter(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\PowerControlSvcDevices.xml", Encoding.Default);
                m_xmlTextWriter.Formatting = Formatting.Indented;
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // The empty namespace mapping stops the serializer from adding xsi and xsd
                // declarations to the root element.
                ns.Add("", "");
                serializer.Serialize(m_xmlTextWriter, CurrentDevices, ns);
                m_xmlTextWriter.Close();
            }
            catch(Exception ex)
            {
                elw.WriteLog("There was an error saving the config to XML:" + Environment.NewLine + ex.Message, EventLogEntryType.Error, 320);
            }
        }

        /// <summary>
        /// Reads the device file, rebuilds the per-type port lists and reads the server port. If
        /// the file is missing or invalid, the error is logged and the existing CurrentDevices,
        /// empty at first start, is kept.
        /// </summary>
        private void loadConfig()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PowerDevices));
                using (XmlTextReader DevicesFile = new XmlTextReader(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\PowerControlSvcDevices.xml"))
                {
                    // A null resolver keeps the reader from fetching any external DTD or entity
                    // that the file refers to.
                    DevicesFile.XmlResolver = null;
                    CurrentDevices = (PowerDevices)serializer.Deserialize(DevicesFile);
                    DevicesFile.Close();
                }
            }
            catch (Exception ex)
            {
                elw.WriteLog("There was an error loading the config to XML:" + Environment.NewLine + ex.Message, EventLogEntryType.Error, 321);
            }
            // Runs over whatever list is current, including after a load failure.
            foreach (PowerDevice device in PowerControlSVC.CurrentDevices)
            {
                switch(device.DeviceType)
                {
                    case PowerDevice.DeviceTypes.NativeParallel:
                        // Contains keeps each port string only once. Two parallel devices with the
                        // same Port add a single entry.
                        if (!ports.Contains(device.Port))
                        {
                            ports.Add(device.Port);
                        }
                        break;
                    case PowerDevice.DeviceTypes.PrintServer:
                        if (!ipports.Contains(device.Port))
                        {
                            ipports.Add(device.Port);
                        }
                        break;
                    case PowerDevice.DeviceTypes.K8055:
                        if (!k8055Ports.Contains(device.Port))
                        {
                            k8055Ports.Add(device.Port);
                        }
                        break;
                }
                
            }
            try
            {
                // The registry value is a string. A non-numeric value makes Convert.ToInt32 throw,
                // and serverport then keeps its earlier value, 4019 at first start.
                serverport = Convert.ToInt32(GetSetting("ServerPort", "4019"));
            }
            catch
            {
                elw.WriteLog("Invalid server port! Using Default", EventLogEntryType.Error, 324);
            }
        }
        //gets registry settings
        private string GetSetting(string Setting, string Default)
        {
            try
            {
                // OpenSubKey returns null when the key is absent, so GetValue throws and the catch
                // returns Default. A missing key and a read failure take the same path.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\PowerControl", true);
                // The cast needs a string value. A value of another registry type, such as a
                // DWORD, throws and also falls back to Default.
                string SettingValue = (string)key.GetValue(Setting);
                key.Close();
                if (SettingValue != null)
                {
                    return SettingValue;
                }
                else
                {
                    // When the key exists but the value does not, Default is returned without a
                    // log entry.
                    return Default;
                }
            }
            catch
            {
                elw.WriteLog("Failed to read setting (" + Setting + ") from registry. Using default setting " + Default, EventLogEntryType.Warning, 322);
                return Default;
            }
        }
        //sets registry settings
        private void SetSetting(string Setting, string Value)
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\PowerControl", true);
                // OpenSubKey returns null when the key is missing. Calling GetType on null then
                // throws NullReferenceException, which sends control to the catch that creates the
                // key.
                key.GetType();
                key.Close();
                //path exists
            }
            catch
            {
                // CreateSubKey creates the key, or opens it if it already exists.
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\PowerControl");
                //create new path
            }
            try
            {
                // This second open finds the key made above. Errors here, including missing write
                // rights, are only logged.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\PowerControl", true);
                key.SetValue(Setting, Value);
                key.Close();
            }
            catch
            {
                elw.WriteLog("Error saving settings to the registry", EventLogEntryType.Error, 323);
            }
        }

        /// <summary>
        /// Rebuilds the full byte for one port from all devices on it, sends it by DeviceType, then
        /// saves the file. Callers must set IsOn before calling, since the byte comes from the
        /// current IsOn values.
        /// </summary>
        public static void ActivatePort(string port, PowerDevice.DeviceTypes DeviceType)
        {
            int output, triggeroutput;
            switch (DeviceType)
            {
                case PowerDevice.DeviceTypes.NativeParallel:
                    GetOutputValues(port, out output, out triggeroutput);
                    try
                    {
                        // A Port that is not a decimal integer makes Convert.ToInt32 throw. The
                        // catch logs it and marks every device on that port as unknown.
                        OutputParallel(Convert.ToInt32(port), output, triggeroutput);
                    }
                    catch
                    {
                        elw.WriteLog("Invalid parallel port (" + port + ")", EventLogEntryType.Error, 330);
                        SetStateUnknown(port, true);
                    }
                    break;
                // There is no try here because OutputPrintServer catches and logs its own errors,
                // including a Port with no colon.
                case PowerDevice.DeviceTypes.PrintServer:
                    //handles ip addresses as string - no need for parsing
                    GetOutputValues(port, out output, out triggeroutput);
                    OutputPrintServer(port, output, triggeroutput);
                    break;
                case PowerDevice.DeviceTypes.K8055:
                    GetOutputValues(port, out output, out triggeroutput);
                    try
                    {
                        OutputK8055(Convert.ToInt32(port), output, triggeroutput);
                    }
                    catch
                    {
                        elw.WriteLog("Invalid K8055 port (" + port + ")", EventLogEntryType.Error, 331);
                        SetStateUnknown(port, true);
                    }
                    break;
            }
            // Saves after every hardware write, whether it succeeded or not, so StateUnknown
            // changes are stored too.
            SaveConfig();
        }
        /// <summary>
        /// Writes every distinct port once, using the byte built from the stored IsOn values, so
        /// all lines return to their saved states at start-up. A failure on one port is logged and
        /// the loop goes on to the next.
        /// </summary>
        public static void ReActivatePorts()
        {
            if (ports.Count > 0)
            {
                foreach (string port in ports)
                {
                    int output = 0;
                    int triggeroutput = 0;
                    GetOutputValues(port, out output, out triggeroutput);
                    try
                    {
                        OutputParallel(Convert.ToInt32(port), output, triggeroutput);
                    }
                    catch
                    {
                        elw.WriteLog("Invalid parallel port (" + port + ")", EventLogEntryType.Error, 330);
                        SetStateUnknown(port, true);
                    }
                }
            }
            if (ipports.Count > 0)
            {
                foreach (string port in ipports)
                {
                    if (ipports.Count > 0)
                    {
                        int output = 0;
                        int triggeroutput = 0;
                        GetOutputValues(port, out output, out triggeroutput);
                        OutputPrintServer(port, output, triggeroutput);
                    }
                }
            }
            if (k8055Ports.Count > 0)
            {
                foreach (string port in k8055Ports)
                {
                    int output = 0;
                    int triggeroutput = 0;
                    GetOutputValues(port, out output, out triggeroutput);
                    try
                    {
                        OutputK8055(Convert.ToInt32(port), output, triggeroutput);
                    }
                    catch
                    {
                        elw.WriteLog("Invalid K8055 port (" + port + ")", EventLogEntryType.Error, 331);
                    }
                }
            }
        }
        /// <summary>
        /// Applies the flag to every device whose Port string equals the given one, so one failed
        /// write marks all devices sharing that port. OutputParallel and OutputK8055 pass the port
        /// number's decimal text.
        /// </summary>
        private static void SetStateUnknown(string port, bool unknown)
        {
            foreach (PowerDevice device in CurrentDevices)
            {
                if (device.Port == port)
                {
                    device.StateUnknown = unknown;
                }
            }
        }
        /// <summary>
        /// Builds the bytes for one port. Each device on it that is on sets bit Output, worth 1
        /// shifted left by Output, in output. Trigger-mode devices that are on also set the same
        /// bit in trigger. Example: device A with Output 0 on, and device B with Output 3 on in
        /// trigger mode, give output 1 + 8 = 9 and trigger 8. Devices that are off, or whose Output
        /// is outside 0 to 7, add nothing, so both values stay 0 for an unknown port.
        /// </summary>
        public static void GetOutputValues(string port, out int output, out int trigger)
        {
            trigger = 0;
            output = 0;
            foreach (PowerDevice device in CurrentDevices)
            {
                if (device.Port == port)
                {
                    switch (device.Output)
                    {
                        case 0:
                            if (device.IsOn)
                            {
                                output += 1;
                                if (device.UseTriggerMode)
                                {
                                    trigger += 1;
                                }
                            }
                            break;
                        case 1:
                            if (device.IsOn)
                            {
                                output += 2;
                                if (device.UseTriggerMode)
                                {
                                    trigger += 2;
                                }
                            }
                            break;
                        case 2:
                            if (device.IsOn)
                            {
                                output += 4;
                                if (device.UseTriggerMode)
                                {
                                    trigger += 4;
                                }
                            }
                            break;
                        case 3:
                            if (device.IsOn)
                            {
                                output += 8;
                                if (device.UseTriggerMode)
                                {
                                    trigger += 8;
                                }
                            }
                            break;
                        case 4:
                            if (device.IsOn)
                            {
                                output += 16;
                                if (device.UseTriggerMode)
                                {
                                    trigger += 16;
                                }
                            }
                            break;
                        case 5:
                            if (device.IsOn)
                            {
                                output += 32;
                                if (device.UseTriggerMode)
                                {
                                    trigger += 32;
                                }
                            }
                            break;
                        case 6:
                            if (device.IsOn)
                            {
                                output += 64;
                                if (device.UseTriggerMode)
                                {
                                    trigger += 64;
                                }
                            }
                            break;
                        case 7:
                            if (device.IsOn)
                            {
                                output += 128;
                                if (device.UseTriggerMode)
                                {
                                    trigger += 128;
                                }
                            }
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Sends output, holds it for 300 ms, then sends output minus trigger. With values from
        /// GetOutputValues the trigger bits are all set in output, so the subtraction just clears
        /// them. Example: output 9 and trigger 8 send 9, then 1, a 300 ms pulse on bit 3 while bit
        /// 0 stays on.
        /// </summary>
        public static void OutputParallel(int port, int output, int trigger)
        {
            try
            {
                PortAccess.Output(port, output);
                // This blocks the calling thread, including a remote call, for the pulse length.
                // It runs even when trigger is 0.
                Thread.Sleep(300);
                output = output - trigger;
                PortAccess.Output(port, output);
                // On success the unknown flag is cleared for every device on this port.
                SetStateUnknown(port.ToString(), false);
            }
            catch (Exception ex)
            {
                elw.WriteLog("Failed to access native parallel port: " + port + Environment.NewLine + "Exception: " + ex.Message, EventLogEntryType.Error, 310);
                SetStateUnknown(port.ToString(), true);
            }
        }
        /// <summary>
        /// The same two-step write over TCP. Each IpPortAccess.Output call opens a new connection
        /// and sends one byte, so a pulse uses two connections.
        /// </summary>
        public static void OutputPrintServer(string port, int output, int trigger)
        {
            try
            {
                IpPortAccess.Output(port, output);
                Thread.Sleep(300);
                output = output - trigger;
                IpPortAccess.Output(port, output);
                SetStateUnknown(port, false);
            }
            catch (Exception ex)
            {

                elw.WriteLog("Failed to access print server: " + port + Environment.NewLine + "Exception: " + ex.Message, EventLogEntryType.Error, 311);
                SetStateUnknown(port, true);
            }
        }
        /// <summary>
        /// Opens the board whose number is port, writes all eight digital outputs at once, pulses
        /// as OutputParallel does, then closes the board.
        /// </summary>
        public static void OutputK8055(int port, int output, int trigger)
        {
            try
            {
                K8055Access.OpenDevice(port);
                K8055Access.WriteAllDigital(output);
                Thread.Sleep(300);
                output = output - trigger;
                K8055Access.WriteAllDigital(output);
                K8055Access.CloseDevice();
                SetStateUnknown(port.ToString(), false);
            }
            catch (Exception ex)
            {
                elw.WriteLog("Failed to access K8055: " + port + Environment.NewLine + "Exception: " + ex.Message, EventLogEntryType.Error, 312);
                SetStateUnknown(port.ToString(), true);
            }
        }
        #endregion
    }

    /// <summary>
    /// Writes an entry to the Windows Application event log under the source "Power Control
    /// Server", creating that source on first use. The ID values in this file group messages: 310
    /// to 312 are output failures, 320 to 324 are config and registry problems, and 330 and 331 are
    /// invalid ports.
    /// </summary>
    internal class elw
    {
        public static void WriteLog(string Entry, EventLogEntryType LogType, int ID)
        {
            string source = "Power Control Server";
            // Checking for or creating an event source needs administrative rights, which the
            // LocalSystem account set by the installer has.
            if (!EventLog.SourceExists(source))
            {
                EventLog.CreateEventSource(source, "Application");
            }
            EventLog.WriteEntry(source, Entry, LogType, ID);
        }
    }

    /// <summary>
    /// Sends a single byte to a "host:port" address over TCP, using a new connection for each call.
    /// </summary>
    class IpPortAccess
    {
        public static void Output(string port, int value)
        {
            //read the port and split out into ip address and port
            string[] PortDetails = port.Split(':');
            string IP = PortDetails[0];
            // A Port with no colon leaves PortDetails with one element, so index 1 throws
            // IndexOutOfRangeException. A non-numeric part after the colon throws FormatException.
            // Both reach the catch in OutputPrintServer.
            int Port = Convert.ToInt32(PortDetails[1]);
            //create a socket and connect to server
            using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                s.Connect(IP, Port);
                //start sending
                byte[] SendingBuffer = new byte[1];
                // Convert.ToByte throws OverflowException for values outside 0 to 255.
                SendingBuffer[0] = Convert.ToByte(value);
                s.Send(SendingBuffer);
                s.Close();
            }
        }
    }
    /// <summary>
    /// P/Invoke wrapper over Out32 in inpout32.dll, which writes value to the I/O port at the given
    /// address. The process must be able to find the DLL at run time.
    /// </summary>
    public class PortAccess
    {
        [DllImport("inpout32.dll", EntryPoint = "Out32")]
        public static extern void Output(int adress, int value);
    }
    /// <summary>
    /// P/Invoke declarations for k8055d.dll, of which this service only calls OpenDevice,
    /// WriteAllDigital and CloseDevice. The DLL loads on the first call, so a missing DLL throws
    /// DllNotFoundException inside OutputK8055, where it is logged.
    /// </summary>
    class K8055Access
    {
        [DllImport("k8055d.dll", EntryPoint = "OpenDevice")]
        public static extern int OpenDevice(int devNumber);

        [DllImport("k8055d.dll", EntryPoint = "CloseDevice")]
        public static extern void CloseDevice();

        [DllImport("k8055d.dll", EntryPoint = "ReadAnalogChannel")]
        public static extern int ReadAnalogChannel(int Channel);

        [DllImport("k8055d.dll", EntryPoint = "ReadAllAnalog")]
        public static extern void ReadAllAnalog(ref int Data1, ref int Data2);

        [DllImport("k8055d.dll", EntryPoint = "OutputAnalogChannel")]
        public static extern void OutputAnalogChannel(int Channel, int Data);

        [DllImport("k8055d.dll", EntryPoint = "OutputAllAnalog")]
        public static extern void OutputAllAnalog(int Data1, int Data2);

        [DllImport("k8055d.dll", EntryPoint = "ClearAnalogChannel")]
        public static extern void ClearAnalogChannel(int Channel);

        [DllImport("k8055d.dll", EntryPoint = "SetAllAnalog")]
        public static extern void SetAllAnalog();

        [DllImport("k8055d.dll", EntryPoint = "ClearAllAnalog")]
        public static extern void ClearAllAnalog();

        [DllImport("k8055d.dll", EntryPoint = "SetAnalogChannel")]
        public static extern void SetAnalogChannel(int Channel);

        [DllImport("k8055d.dll", EntryPoint = "WriteAllDigital")]
        public static extern void WriteAllDigital(int Data);

        [DllImport("k8055d.dll", EntryPoint = "ClearDigitalChannel")]
        public static extern void ClearDigitalChannel(int Channel);

        [DllImport("k8055d.dll", EntryPoint = "ClearAllDigital")]
        public static extern void ClearAllDigital();

        [DllImport("k8055d.dll", EntryPoint = "SetDigitalChannel")]
        public static extern void SetDigitalChannel(int Channel);

        [DllImport("k8055d.dll", EntryPoint = "SetAllDigital")]
        public static extern void SetAllDigital();

        [DllImport("k8055d.dll", EntryPoint = "ReadDigitalChannel")]
        public static extern bool ReadDigitalChannel(int Channel);

        [DllImport("k8055d.dll", EntryPoint = "ReadAllDigital")]
        public static extern int ReadAllDigital();

        [DllImport("k8055d.dll", EntryPoint = "ReadCounter")]
        public static extern int ReadCounter(int CounterNr);

        [DllImport("k8055d.dll", EntryPoint = "ResetCounter")]
        public static extern void ResetCounter(int CounterNr);

        [DllImport("k8055d.dll", EntryPoint = "SetCounterDebounceTime")]
        public static extern void SetCounterDebounceTime(int CounterNr, int DebounceTime);

        [DllImport("k8055d.dll", EntryPoint = "Version")]
        public static extern void Version();

        [DllImport("k8055d.dll", EntryPoint = "SearchDevices")]
        public static extern int SearchDevices();

        [DllImport("k8055d.dll", EntryPoint = "SetCurrentDevice")]
        public static extern int SetCurrentDevice(int lngCardAddress);
    }
}
