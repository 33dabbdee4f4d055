/*
 * Ordered list of PowerDevice objects that XmlSerializer writes as a Devices root holding a
 * PowerDevices array of PowerDevice elements, with methods to add, remove, reorder, enumerate and
 * clear them.
 */
#region Using Statements
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;
using PowerControlService;
#endregion

namespace PowerControlConfig
{
	/// <summary>
	/// Holds an xml serialisable list of power devices
	/// </summary>
	[Serializable()]
		[XmlRoot("Devices")]
		public class PowerTrayDevices
	{
		/// <summary>
		/// Public so XmlSerializer sees it; the item type tells it what the untyped ArrayList
		/// holds.
		/// </summary>
		[XmlArrayItem("PowerDevice", typeof(PowerDevice))]
		[XmlArray("PowerDevices")]
		public ArrayList powertraydevices;

		public PowerTrayDevices()
		{
			powertraydevices = new ArrayList();
		}

		public void AddDevice(PowerDevice PTDevice)
		{
			powertraydevices.Add(PTDevice);
		}

		/// <summary>
		/// The device must be in the list, or IndexOf gives -1 and Insert throws; the first item
		/// stays first.
		/// </summary>
		public void moveUp(PowerDevice PTDevice)
		{
			int pos = 0;
			pos = powertraydevices.IndexOf(PTDevice);
			powertraydevices.Remove(PTDevice);
			
			if (pos > 0)
				powertraydevices.Insert(pos-1, PTDevice);
			else
				powertraydevices.Insert(pos, PTDevice);
		}

		public void moveDown(PowerDevice PTDevice)
		{
			int pos = 0;
			pos = powertraydevices.IndexOf(PTDevice);
			powertraydevices.Remove(PTDevice);

			// Count has already shrunk: with three items, the last (pos 2) finds 2 < 2 false and
			// stays last, while pos 1 is reinserted at 2.
			if (pos < powertraydevices.Count)
				powertraydevices.Insert(pos+1, PTDevice);
			else
				powertraydevices.Insert(pos, PTDevice);
		}

		public void RemoveDevice(PowerDevice PTDevice)
		{
			powertraydevices.Remove(PTDevice);
		}

		public IEnumerator GetEnumerator () 
		{

			return powertraydevices.GetEnumerator();

		}

		public void Clear()
		{
			powertraydevices.Clear();
		}

	}
}
