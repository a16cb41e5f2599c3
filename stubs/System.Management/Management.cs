// Stand-in for WMI (System.Management), which Mono leaves unimplemented and which no
// service answers on this host. Only the members HardwareInfo calls; a query finds no objects.
using System.Collections.Generic;

namespace System.Management
{
	public class ObjectQuery
	{
		public ObjectQuery(string queryString) { QueryString = queryString; }

		public string QueryString { get; }
	}

	public class ManagementObject
	{
		public object this[string propertyName] => null;
	}

	public class ManagementObjectSearcher
	{
		public ObjectQuery Query { get; set; }

		public IEnumerable<ManagementObject> Get() => new ManagementObject[0];
	}
}
