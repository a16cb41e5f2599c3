using System;
using System.ComponentModel;
using System.Reflection;
using Braritor.HyperDAL;
using Braritor.Licensing.Client;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Braritor.Tests.HyperDAL
{
	/// <summary>
	/// Answers the data layer's licence checks, those of its static constructors included, with one licence
	/// as a passed check leaves it, holding the entry that the runtime maps compare. It is registered in
	/// LicenseManager's cache of providers before any test runs; a domain named CheckDomain registers
	/// nothing, so the checks are in force there.
	/// </summary>
	internal class PassedCheck : LicenseProvider
	{
		internal const string CheckDomain = "LicenceCheck";
		internal static readonly SmartLicense Licence = Behind.License("DAL_Type", "1000000");

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return Licence;
		}

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			if (AppDomain.CurrentDomain.FriendlyName == CheckDomain)
				return;
			MethodInfo cacheProvider = typeof(LicenseManager).GetMethod("CacheProvider", BindingFlags.NonPublic | BindingFlags.Static);
			foreach (Type type in typeof(PersistenceBroker).Assembly.GetTypes())
				if (type.IsDefined(typeof(LicenseProviderAttribute), false))
					cacheProvider.Invoke(null, new object[] { type, new PassedCheck() });
		}

		/// <summary>
		/// Runs the action in a domain of its own, where the licence checks are in force; a failure comes
		/// back with its text (xunit's exceptions do not cross domains).
		/// </summary>
		internal static void InForce(CrossAppDomainDelegate action)
		{
			AppDomain domain = AppDomain.CreateDomain(CheckDomain, null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.DoCallBack(new InDomain { Action = action }.Run);
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}
	}

	[Serializable]
	class InDomain
	{
		internal CrossAppDomainDelegate Action;

		internal void Run()
		{
			try
			{
				Action();
			}
			catch (Exception e)
			{
				throw new Exception(e.ToString());
			}
		}
	}
}
