using System;

namespace Braritor.Licensing.Client
{
	public partial class SmartLicense
	{
		internal const string XMLTAG_GLOBAL = "BrariTor";
		internal const string XMLTAG_LICENSES = "Products";
		internal const string XMLTAG_LICENSE = XMLTAG_LICENSES + "/BrariTorProduct";
		internal const string XMLNODE_GLOBAL = "<" + XMLTAG_GLOBAL + "><" + XMLTAG_LICENSES + "/></" + XMLTAG_GLOBAL + ">";

		/// <summary>
		/// Attribute of a limit element that names its limit type.
		/// </summary>
		internal const string SMARTLICENSEPARAMETERTYPE = "tag";

		/// <summary>
		/// Custom license entry that lists the platforms allowed, separated by ';'.
		/// </summary>
		public const string PLATFORM_EXT = "Platform";

		/// <summary>
		/// Releases the instance that addCount counted for the type.
		/// </summary>
		private void typeCheck(Type type)
		{
			if(type == null || typeTag[type.FullName] == null)
				return;

			int ret = (int)typeTag[type.FullName] - 1;
			if(ret > 0)
				typeTag[type.FullName] = ret;
			else
				typeTag.Remove(type.FullName);
		}
	}
}
