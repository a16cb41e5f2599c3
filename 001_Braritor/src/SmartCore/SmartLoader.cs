/*
 * Loads a loader type into a separate application domain and unloads it by tearing that domain
 * down. Every Load overload funnels into Load(domainName, fileName, typeName), which creates the
 * domain, instantiates the type from its file there and keeps the unwrapped SmartRemoteLoader.
 * Unload, Dispose and the finalizer all drop both references and unload the domain.
 */
using System;
using System.Reflection;

namespace Braritor.SmartCore {
	/// <summary>
	/// SmartLoader 的摘要说明。
	/// </summary>
	public class SmartLoader : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// Used when the domain name is null or empty.
		/// </summary>
		private const string DomainName = "SmartCoreDomain";
		private AppDomain remoteDomain = null;
		private SmartRemoteLoader remoteLoader = null;
		
		public SmartLoader() {
		}

		/// <summary>
		/// 返回远程应用程序域对象
		/// </summary>
		public AppDomain RemoteDomain { get { return this.remoteDomain; } }
		/// <summary>
		/// 返回远程应用程序域对象关联的智能加载器对象
		/// </summary>
		public SmartRemoteLoader RemoteLoader { get { return this.remoteLoader; } }

		/// <summary>
		/// 加载执行类型type
		/// </summary>
		/// <param name="type">要求继承SmartRemoteLoader,否则将会加载失败</param>
		/// <returns>加载执行是否成功</returns>
		public bool Load(Type type) {
			return this.Load(null, type);
		}

		/// <summary>
		/// 在appDomainName指定的应用程序域中加载执行类型type
		/// </summary>
		/// <param name="domainName">应用程序域名称,不能重复已经存在的应用程序域名称</param>
		/// <param name="type">要求继承SmartRemoteLoader,否则将会加载失败</param>
		/// <returns>加载执行是否成功</returns>
		public bool Load(string domainName, Type type) {
			if (type == null) { return false; }
			// IsSubclassOf is strict, so SmartRemoteLoader itself is rejected, as well as
			// unrelated types.
			if (!type.IsSubclassOf(typeof(SmartRemoteLoader))) { return false; }

			// The new domain loads the type from the file its assembly was loaded from.
			string fileName = type.Assembly.Location;
			string typeName = type.FullName;

			return this.Load(domainName, fileName, typeName);
		}

		/// <summary>
		/// 加载智能加载器
		/// </summary>
		/// <param name="fileName">包含加载器的文件名</param>
		/// <param name="typeName">加载器类型名称</param>
		/// <returns>加载结果</returns>
		public bool Load(string fileName, string typeName) {
			return Load(null, fileName, typeName);
		}

		/// <summary>
		/// 加载智能加载器
		/// </summary>
		/// <param name="domainName">应用程序域名称,不能重复已经存在的应用程序域名称</param>
		/// <param name="fileName">包含加载器的文件名</param>
		/// <param name="typeName">加载器类型名称</param>
		/// <returns>加载结果</returns>
		public bool Load(string domainName, string fileName, string typeName) {
			string usedDomainName = domainName==null ? "" : domainName;
			if (usedDomainName=="") {usedDomainName  = DomainName;}

			// Only one domain per loader: while one exists, Load returns false until Unload is
			// called.
			if (this.remoteDomain==null) {
				try {
					this.remoteDomain = AppDomain.CreateDomain(usedDomainName);

					this.remoteLoader = this.remoteDomain.CreateInstanceFromAndUnwrap(fileName, typeName) as SmartRemoteLoader;

					if (null!=this.remoteLoader) { return true; }

					// If the created object is not a SmartRemoteLoader, the cast gives null and
					// the new domain is unloaded, so no half-loaded state remains.
					Unload();
					return false;
				}
				catch {
					Unload();
					return false;
				}
			}
			else {
				return false;
			}
		}

		/// <summary>
		/// 删除加载器,实际上是撤销应用程序域
		/// </summary>
		public void Unload() {
			// The null check makes repeated calls do nothing after the first, for example Dispose
			// followed by the finalizer.
			if (this.remoteDomain!=null) {
				this.remoteLoader = null;
				AppDomain.Unload(this.remoteDomain);
				this.remoteDomain = null;
			}
		}

		~SmartLoader() {
			this.Unload();
		}

		#region IDisposable 成员

		public void Dispose()
		{
			this.Unload();
		}

		#endregion
	}

}
