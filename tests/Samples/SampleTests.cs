using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Xml;
using Braritor.HyperDAL;
using Braritor.Tests.HyperDAL;
using Xunit;

namespace Braritor.Tests.Samples
{
	public class SampleTests
	{
		static readonly string[] customerProperties = { "CustomerID", "ContactName", "ContactTitle", "Address", "PostalCode", "Phone" };

		/// <summary>
		/// The sample's setting SampleA as ConnectionSettingMgr.LoadDocument reads it from the shipped CSX.
		/// </summary>
		static ConnectionSetting SettingFromCsx(string csx)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, csx));
			Assert.Equal("SampleA", doc.SelectSingleNode("connection/@default").Value);
			XmlNode node = doc.SelectSingleNode("connection/database[@name='SampleA']");
			ConnectionSetting setting = Behind.Setting("SampleA", (ConnectionKind)Enum.Parse(typeof(ConnectionKind), node.Attributes["typename"].Value, true));
			setting.ReadFromXml(node);
			return setting;
		}

		static object Run(PersistenceBroker broker, string sql, Func<PersistenceBroker, IDbCommand, object> execute)
		{
			broker.Connect();
			IDbCommand command = broker.CreateCommand();
			command.CommandText = sql;
			object result = execute(broker, command);
			broker.Disconnect();
			return result;
		}

		[Theory]
		[InlineData("CS.CSX")]
		[InlineData("VB.CSX")]
		public void ButtonsStatementsInsertReadAndSumProductsThroughTheShippedSetting(string csx)
		{
			Behind.Execute("delete from Products");
			using (PersistenceBroker broker = Behind.Broker(SettingFromCsx(csx)))
			{
				Assert.Equal(1, Run(broker, "insert into Products values(100, '龙井茶', '4 盒', 50.00)", (b, c) => b.ExecuteNonQuery(c)));

				string msg = (string)Run(broker, "select * from Products where ProductID = 100", (b, c) =>
				{
					string read = "";
					IDataReader rd = b.ExecuteReader(c, false);
					while (rd.Read())
						read = read + rd[0] + " - " + rd[1] + " - " + rd[2] + " - " + rd[3] + "\r\n";
					rd.Close();
					return read;
				});
				Assert.Equal("100 - 龙井茶 - 4 盒 - 50.0000\r\n", msg);

				Assert.Equal("50.0000", "" + Run(broker, "select sum(UnitPrice) from Products", (b, c) => b.ExecuteScalar(c)));
				Behind.Execute("insert into Products values(101, 'Oolong', '1 box', 12.5)");
				Assert.Equal("62.5000", "" + Run(broker, "select sum(UnitPrice) from Products", (b, c) => b.ExecuteScalar(c)));
				Behind.Execute("delete from Products");
				Assert.Equal(DBNull.Value, Run(broker, "select sum(UnitPrice) from Products", (b, c) => b.ExecuteScalar(c)));
			}
		}

		[Theory]
		[InlineData(typeof(CS.CustomersPersistenceObject), typeof(CS.CustomersReader))]
		[InlineData(typeof(VB.CustomersPersistenceObject), typeof(VB.CustomersReader))]
		public void CustomersPropertiesMapTheSixCustomersColumns(Type objectType, Type readerType)
		{
			Assert.ThrowsAny<Exception>(() => Activator.CreateInstance(objectType));

			TableMap customers = Behind.TableMap("Customers");
			PersistenceObject customer = Behind.Object(objectType, customers);
			for (int i = 0; i < customerProperties.Length; i++)
			{
				Assert.Equal(customerProperties[i].ToLower(), customers.ColumnMaps[i].Name);
				objectType.GetProperty(customerProperties[i]).SetValue(customer, "value " + i);
				Assert.Equal("value " + i, customer[customers.ColumnMaps[i].Name]);
			}
			Assert.Equal(ObjectState.NewDirty, customer.State);

			Behind.Execute("delete from Customers");
			Behind.Execute("insert into Customers values('ALFKI', 'Maria Anders', 'Sales Representative', 'Obere Str. 57', '12209', '030-0074321')");
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				IDbCommand command = broker.CreateCommand();
				command.CommandText = "select * from Customers";
				IDataReader data = broker.ExecuteReader(command, false);
				PersistenceReader reader = (PersistenceReader)Activator.CreateInstance(readerType, customer, data, 1, new StringCollection());
				for (int i = 0; i < customerProperties.Length; i++)
					Assert.Equal("value " + i, readerType.GetProperty(customerProperties[i]).GetValue(reader));
				// Next reads the row by the columns' names, which go through DatabaseMapMgr's licence check.
				Assert.Throws<TypeInitializationException>(() => reader.Next());
				reader.Close();
			}
		}
	}
}
