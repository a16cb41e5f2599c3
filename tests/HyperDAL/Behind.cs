using System;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using Braritor.HyperDAL;
using Braritor.Licensing.Client;

namespace Braritor.Tests.HyperDAL
{
	/// <summary>
	/// Builds licensed objects the way a passed licence check leaves them, so that tests begin behind it.
	/// </summary>
	internal static class Behind
	{
		internal const string SampleDsn = "SampleA";

		static FieldInfo Field(object target, string field)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (info != null)
					return info;
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		internal static T Set<T>(T target, string field, object value)
		{
			Field(target, field).SetValue(target, value);
			return target;
		}

		internal static object Get(object target, string field)
		{
			return Field(target, field).GetValue(target);
		}

		/// <summary>
		/// An enabled runtime and design time licence with the given custom entries (name, value, ...).
		/// </summary>
		internal static SmartLicense License(params string[] entries)
		{
			SmartLicense license = new SmartLicense(LicenseStore.Create(), Guid.NewGuid().ToString());
			Set(license, "bEnabled", true);
			Set(license, "bRuntime", true);
			Set(license, "bDesigntime", true);
			CustomLimit custom = new CustomLimit();
			for (int i = 0; i + 1 < entries.Length; i += 2)
			{
				custom.Names.Add(entries[i]);
				custom.Values.Add(entries[i + 1]);
			}
			return Set(license, "featureValues", custom);
		}

		/// <summary>
		/// The samples' setting: ODBC through the DSN SampleA.
		/// </summary>
		internal static ConnectionSetting SampleSetting()
		{
			ConnectionSetting setting = ConnectionSetting.CreateConnectionSetting(SampleDsn, ConnectionKind.ODBC);
			setting.IsDataSource = true;
			setting.DataSource = SampleDsn;
			return setting;
		}

		/// <summary>
		/// A broker as CreateBroker leaves it for the setting.
		/// </summary>
		internal static PersistenceBroker Broker(ConnectionSetting setting = null)
		{
			setting = setting ?? SampleSetting();
			PersistenceBroker broker = (PersistenceBroker)FormatterServices.GetUninitializedObject(typeof(PersistenceBroker));
			Set(broker, "settings", setting);
			Set(broker, "connection", setting.CreateConnection());
			return Set(broker, "license", License());
		}

		/// <summary>
		/// Runs SQL on the sample database through a broker of its own.
		/// </summary>
		internal static int Execute(string sql)
		{
			return Run(sql, (broker, command) => broker.ExecuteNonQuery(command));
		}

		/// <summary>
		/// The first value a query on the sample database gives.
		/// </summary>
		internal static object Scalar(string sql)
		{
			return Run(sql, (broker, command) => broker.ExecuteScalar(command));
		}

		static T Run<T>(string sql, Func<PersistenceBroker, IDbCommand, T> execute)
		{
			using (PersistenceBroker broker = Broker())
			{
				broker.Connect();
				IDbCommand command = broker.CreateCommand();
				command.CommandText = sql;
				return execute(broker, command);
			}
		}
	}
}
