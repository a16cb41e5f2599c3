using System;
using System.Xml;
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
			Assert.Equal("DSN=SampleA;", sample.GetConnectionString());
			Assert.True(sample.TestConnectionSetting());
			Assert.IsType<System.Data.Odbc.OdbcDataAdapter>(sample.CreateDbDataAdapter());
			sample.DataSource = "NoSuchDsn";
			Assert.False(sample.TestConnectionSetting());

			ConnectionSetting odbc = Behind.Setting("odbc", ConnectionKind.ODBC);
			odbc.Provider = "PostgreSQL Unicode";
			odbc.Type = DatabaseType.Service;
			odbc.HostName = "localhost";
			odbc.DatabaseName = "sample";
			odbc.UserName = "sample";
			odbc.Password = "secret";
			Assert.Equal("Provider=PostgreSQL Unicode;Server=localhost;Initial Catalog=sample;User ID=sample;Password=secret;Persist Security Info=False", odbc.GetConnectionString());
			Assert.Contains("Password=********;", odbc.GetConnectionString(true));

			ConnectionSetting ole = Behind.Setting("ole", ConnectionKind.OLE);
			ole.Provider = "SQLOLEDB";
			ole.UseTrustedConnection = true;
			Assert.StartsWith("Provider=SQLOLEDB;", ole.GetConnectionString());

			ConnectionSetting ora = Behind.Setting("ora", ConnectionKind.ORA);
			ora.DataSource = "orcl";
			ora.UserName = "scott";
			Assert.Contains("scott", ora.GetConnectionString());

			ConnectionSetting sql = Behind.Setting("sql", ConnectionKind.SQL);
			sql.HostName = "localhost";
			sql.DatabaseName = "sample";
			sql.Password = "secret";
			// "Pooling=" is a hidden string: the value follows the persist flag with no keyword.
			Assert.Equal("Data Source=localhost;Initial Catalog=sample;Password=********;Persist Security Info=False;False", sql.GetConnectionString(true));
		}

		[Fact]
		public void SettingWrittenToXmlReadsBackWithItsPasswordStoredEncrypted()
		{
			ConnectionSetting setting = Behind.Setting("sql", ConnectionKind.SQL);
			setting.HostName = "db.local";
			setting.DatabaseName = "sample";
			setting.UserName = "sample";
			setting.Password = "s3cret";
			setting.Pooling = true;
			setting.MaxSize = 50;

			XmlDocument doc = new XmlDocument();
			XmlElement element = setting.ToXmlElement(doc);
			Assert.Equal("database", element.Name);
			Assert.Equal("SQL", element.GetAttribute("typename"));
			string stored = element.SelectSingleNode("param[@name='_password']/@value").Value;
			Assert.NotEqual("s3cret", stored);
			Assert.DoesNotContain("s3cret", element.OuterXml);

			ConnectionSetting read = Behind.Setting("sql", ConnectionKind.SQL);
			read.ReadFromXml(element);
			Assert.Equal(setting.GetConnectionString(), read.GetConnectionString());
			Assert.Equal("s3cret", read.Password);
		}

		[Fact]
		public void WithoutALicenceSettingsAndManagersAreRefused()
		{
			Assert.Null(ConnectionSetting.CreateConnectionSetting("SampleA", ConnectionKind.ODBC));
			Assert.ThrowsAny<Exception>(() => PersistenceBroker.CreateBroker("SampleA"));
			Assert.Throws<TypeInitializationException>(() => PersistenceBroker.Initialize());
			Assert.Throws<TypeInitializationException>(() => ConnectionSettingMgr.DefaultMgr);
			Assert.Throws<TypeInitializationException>(() => DatabaseMapMgr.DefaultMgr);

			// Editions that PersistenceObject compares a licence's product name with: one the resources
			// cannot name matches no licence, neither one without a product name nor one with an empty one.
			Assert.Equal("Query2", GlobalResourceManager.GetLicenceString("productname", "Query2"));
			string unnamed = GlobalResourceManager.GetLicenceString("productname", "Query9");
			Assert.False(Behind.License()["productname"] == unnamed);
			Assert.False(Behind.License("productname", "")["productname"] == unnamed);
		}
	}
}
