using System;
using System.Collections;
using System.Collections.Generic;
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

		static readonly Dictionary<ConnectionKind, Type> settingTypes = new Dictionary<ConnectionKind, Type>
		{
			{ ConnectionKind.ODBC, typeof(ConnectionSetting).Assembly.GetType("Braritor.HyperDAL.OdbcConnectionSetting") },
			{ ConnectionKind.OLE, typeof(ConnectionSetting).Assembly.GetType("Braritor.HyperDAL.OleConnectionSetting") },
			{ ConnectionKind.ORA, typeof(ConnectionSetting).Assembly.GetType("Braritor.HyperDAL.OracleConnectionSetting") },
			{ ConnectionKind.SQL, typeof(ConnectionSetting).Assembly.GetType("Braritor.HyperDAL.SqlConnectionSetting") },
		};

		/// <summary>
		/// A connection setting with the field values its constructor gives it.
		/// </summary>
		internal static ConnectionSetting Setting(string name, ConnectionKind kind)
		{
			ConnectionSetting setting = (ConnectionSetting)FormatterServices.GetUninitializedObject(settingTypes[kind]);
			foreach (string field in new[] { "_dataSource", "_provider", "_hostName", "_databaseName", "_userName", "_password" })
				Set(setting, field, "");
			Set(setting, "_name", name);
			Set(setting, "_license", License());
			Set(setting, "_connectionKind", kind);
			Set(setting, "_useSecurityInfo", true);
			Set(setting, "_supportDataSource", kind == ConnectionKind.ODBC || kind == ConnectionKind.ORA);
			Set(setting, "_isDataSource", kind == ConnectionKind.ORA);
			Set(setting, "_supportPooling", kind != ConnectionKind.ODBC);
			Set(setting, "_hasPoolingParameters", kind == ConnectionKind.ORA || kind == ConnectionKind.SQL);
			Set(setting, "_needProvider", kind == ConnectionKind.ODBC || kind == ConnectionKind.OLE);
			Set(setting, "_maxSize", kind == ConnectionKind.ORA || kind == ConnectionKind.SQL ? 100 : 0);
			Set(setting, "_databaseType", kind == ConnectionKind.ORA || kind == ConnectionKind.SQL ? DatabaseType.Service : DatabaseType.None);
			return setting;
		}

		/// <summary>
		/// The samples' setting: ODBC through the DSN SampleA.
		/// </summary>
		internal static ConnectionSetting SampleSetting()
		{
			ConnectionSetting setting = Setting(SampleDsn, ConnectionKind.ODBC);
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
			using (PersistenceBroker broker = Broker())
			{
				broker.Connect();
				System.Data.IDbCommand command = broker.CreateCommand();
				command.CommandText = sql;
				return broker.ExecuteNonQuery(command);
			}
		}
	
		/// <summary>
		/// A table map of the sample table with the columns the database's schema gives, as FillTableMap maps them.
		/// </summary>
		internal static TableMap TableMap(string table)
		{
			using (PersistenceBroker broker = Broker())
			{
				broker.Connect();
				IDbCommand command = broker.CreateCommand();
				command.CommandText = "SELECT * FROM " + table;
				TableMap map = new TableMap(table, null);
				using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
					map.LoadColumnsFromSchema(reader.GetSchemaTable());
				return map;
			}
		}

		/// <summary>
		/// A persistence object of the given type over a record of the table map, as a passed check and
		/// TableMap.CreateEntityMap leave it (CreateEntityMap names each field through DatabaseMapMgr).
		/// </summary>
		internal static PersistenceObject Object(Type type, TableMap map)
		{
			Record record = new Record(map);
			ArrayList fields = (ArrayList)typeof(ReadOnlyCollectionBase).GetProperty("InnerList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(record.Columns);
			foreach (ColumnMap column in map.ColumnMaps)
			{
				fields.Add(new FieldValue(record, column));
				record.Columns.CaptionList.Add(column.Name);
			}
			PersistenceObject persistenceObject = (PersistenceObject)FormatterServices.GetUninitializedObject(type);
			Set(persistenceObject, "_classMap", record);
			Set(persistenceObject, "_parentObjects", new Hashtable());
			Set(persistenceObject, "_childObjects", new Hashtable());
			return Set(persistenceObject, "_license", License());
		}
	}
}
