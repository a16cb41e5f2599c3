using System;
using System.IO;
using Braritor.HyperDAL;
using Xunit;

namespace Braritor.Tests.HyperDAL
{
	public class ConnectionSettingTests
	{
		[Fact]
		public void EachKindBuildsItsConnectionString()
		{
			ConnectionSetting sample = Behind.SampleSetting();
			// A setting over a data source gives only the DSN pair, with its trailing separator.
			Assert.Equal("DSN=SampleA;", sample.GetConnectionString());
			Assert.True(sample.TestConnectionSetting());
			Assert.IsType<System.Data.Odbc.OdbcDataAdapter>(sample.CreateDbDataAdapter());
			// An unknown DSN must make the test connection report false, not throw.
			sample.DataSource = "NoSuchDsn";
			Assert.False(sample.TestConnectionSetting());

			ConnectionSetting odbc = ConnectionSetting.CreateConnectionSetting("odbc", ConnectionKind.ODBC);
			odbc.Provider = "PostgreSQL Unicode";
			odbc.Type = DatabaseType.Service;
			odbc.HostName = "localhost";
			odbc.DatabaseName = "sample";
			odbc.UserName = "sample";
			odbc.Password = "secret";
			// Without a trusted connection, the user and password are included, and the string
			// ends with no separator.
			Assert.Equal("Provider=PostgreSQL Unicode;Server=localhost;Initial Catalog=sample;User ID=sample;Password=secret;Persist Security Info=False", odbc.GetConnectionString());
			// Here the six-character password shows as eight asterisks.
			Assert.Contains("Password=********;", odbc.GetConnectionString(true));

			ConnectionSetting ole = ConnectionSetting.CreateConnectionSetting("ole", ConnectionKind.OLE);
			ole.Provider = "SQLOLEDB";
			ole.UseTrustedConnection = true;
			Assert.StartsWith("Provider=SQLOLEDB;", ole.GetConnectionString());
			ole.Pooling = true;
			Assert.EndsWith("OLE DB Services=-1", ole.GetConnectionString()); // all services, pooling among them

			ConnectionSetting ora = ConnectionSetting.CreateConnectionSetting("ora", ConnectionKind.ORA);
			ora.DataSource = "orcl";
			ora.UserName = "scott";
			Assert.Contains("scott", ora.GetConnectionString());

			ConnectionSetting sql = ConnectionSetting.CreateConnectionSetting("sql", ConnectionKind.SQL);
			sql.HostName = "localhost";
			sql.DatabaseName = "sample";
			sql.Password = "secret";
			// "Pooling=" is a hidden string: the value follows the persist flag with no keyword.
			Assert.Equal("Data Source=localhost;Initial Catalog=sample;Password=********;Persist Security Info=False;False", sql.GetConnectionString(true));
		}

		[Fact]
		public void ManagerAddsUpdatesSavesLoadsAndDeletesSettingsWithThePasswordStoredEncrypted()
		{
			// The manager is shared across tests, so NewDocument starts from an empty list.
			ConnectionSettingMgr manager = ConnectionSettingMgr.DefaultMgr;
			manager.NewDocument();
			Assert.True(manager.AddConnectionSetting(ConnectionSetting.CreateConnectionSetting("first", ConnectionKind.SQL)));
			// Names are unique whatever the kind, so a second "first" is refused.
			Assert.False(manager.AddConnectionSetting(ConnectionSetting.CreateConnectionSetting("first", ConnectionKind.ODBC)));
			Assert.True(manager.AddConnectionSetting(Behind.SampleSetting()));
			ConnectionSetting changed = ConnectionSetting.CreateConnectionSetting("first", ConnectionKind.SQL);
			changed.HostName = "db.local";
			changed.Password = "s3cret";
			// The first setting added is the default. Updating it by name keeps it the default.
			Assert.True(manager.UpdateConnectionSetting(changed));

			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csx");
			Assert.True(manager.SaveDocument(file));
			// The file must not hold the password as plain text, yet loading gives it back.
			Assert.DoesNotContain("s3cret", File.ReadAllText(file));
			manager.NewDocument();
			Assert.True(manager.LoadDocument(file));
			Assert.Equal("first", manager.Default);
			Assert.Equal(2, manager.ConnectionSettings.Count);
			Assert.Equal("s3cret", manager.ConnectionSettings["first"].Password);
			Assert.Equal(changed.GetConnectionString(), manager.ConnectionSettings["first"].GetConnectionString());
			Assert.Equal(Behind.SampleSetting().GetConnectionString(), manager.ConnectionSettings[Behind.SampleDsn].GetConnectionString());

			// Deleting the default, first in the list, makes the next one the default.
			Assert.True(manager.DeleteConnectionSetting("first"));
			Assert.Equal(Behind.SampleDsn, manager.Default);
			// Clearing first means PeekMessage sees the failed delete's text and no older message.
			PersistenceBroker.ClearMessages();
			Assert.False(manager.DeleteConnectionSetting("missing"));
			Assert.Equal("The connection setting could not be deleted.", PersistenceBroker.PeekMessage());
			Assert.Single(manager.ConnectionSettings);
		}

		[Fact]
		public void WithoutALicenceSettingsAndManagersAreRefused()
		{
			PassedCheck.InForce(() =>
			{
				// With no licence, factories return null, while static members fail in their type
				// initializers.
				Assert.Null(ConnectionSetting.CreateConnectionSetting("SampleA", ConnectionKind.ODBC));
				Assert.ThrowsAny<Exception>(() => PersistenceBroker.CreateBroker("SampleA"));
				Assert.Throws<TypeInitializationException>(() => PersistenceBroker.Initialize());
				Assert.Throws<TypeInitializationException>(() => ConnectionSettingMgr.DefaultMgr);
				Assert.Throws<TypeInitializationException>(() => DatabaseMapMgr.DefaultMgr);
				Assert.Null(DatabaseMap.CreateDatabaseMap("Sample"));
			});

			// Editions that PersistenceObject compares a licence's product name with: one the resources
			// cannot name matches no licence, neither one without a product name nor one with an empty one.
			Assert.Equal("Query2", GlobalResourceManager.GetLicenceString("productname", "Query2"));
			string unnamed = GlobalResourceManager.GetLicenceString("productname", "Query9");
			Assert.False(Behind.License()["productname"] == unnamed);
			Assert.False(Behind.License("productname", "")["productname"] == unnamed);
		}
	}
}
