/*
 * Base for loaders that answer failed assembly lookups: the constructor hooks the current domain's
 * AssemblyResolve, and each request's name goes to ResolveAssembly, which returns null unless
 * overridden.
 */
using System;
using System.Reflection;

namespace Braritor.SmartCore
{
	public abstract class SmartRemoteLoader:MarshalByRefObject
	{
		protected SmartRemoteLoader()
		{
			AppDomain.CurrentDomain.AssemblyResolve+=new ResolveEventHandler(this.AssemblyResolve);
		}

		protected virtual System.Reflection.Assembly ResolveAssembly(string name)
		{
			return null;
		}

		private Assembly AssemblyResolve(object sender, ResolveEventArgs args)
		{
			return ResolveAssembly(args.Name);
		}
	}
}
