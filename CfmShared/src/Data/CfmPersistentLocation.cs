/*
 * Holds a fixed snapshot of one storage location: its id, capacity and free space. The constructor
 * sets all three once, they are only read afterwards, and ToString returns the id.
 */
using System;

namespace CfmShared.Data
{
	/// <summary>
	/// Defines CFM DRIVE used as data files storage.
	/// </summary>
	[Serializable]
	public class CfmPersistentLocation
	{
		protected Int64 capacity;
		protected Int64 freeSpace;

		public CfmPersistentLocation(String locationId, Int64 capacity, Int64 freeSpace)
		{
			this.LocationId = locationId;
			this.capacity = capacity;
			this.freeSpace = freeSpace;
		}

		public override string ToString()
		{
			return this.LocationId;
		}

		public String LocationId { get; private set; }

		public Int64 GetCapacity()
		{
			return this.capacity;
		}

		public Int64 GetFreeSpace()
		{
			return this.freeSpace;
		}
	}
}
