using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Braritor.HyperDAL;
using Braritor.Tests.HyperDAL;
using Braritor.Tests.Tools;
using Xunit;

namespace Braritor.Tests.Samples
{
	public class SampleTests
	{
		static readonly string[] customerProperties = { "CustomerID", "ContactName", "ContactTitle", "Address", "PostalCode", "Phone" };
		static readonly string[] customer = { "ALFKI", "Maria Anders", "Sales Representative", "Obere Str. 57", "12209", "030-0074321" };

		[Theory]
		[InlineData(typeof(CS.frmMain), "CS.CSX")]
		[InlineData(typeof(VB.frmMain), "VB.CSX")]
		public void ButtonsInsertReadAndSumProductsThroughTheShippedSetting(Type formType, string csx)
		{
			Behind.Execute("delete from Products");
			// The test host's base directory lacks the trailing separator a started program's has.
			PersistenceBroker.Initialize(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, csx), null);
			Assert.Equal("SampleA", ConnectionSettingMgr.RuntimeMgr.Default);

			using (Form form = (Form)Activator.CreateInstance(formType))
			{
				Assert.Equal(new[] { "Saving is done" }, LicenseFormTests.ClickAnswering(form, formType, "btnNonQuery_Click"));
				Assert.Equal(new[] { "The command failed." }, LicenseFormTests.ClickAnswering(form, formType, "btnNonQuery_Click")); // product 100 stands
				Assert.Equal(new[] { "100 - 龙井茶 - 4 盒 - 50.0000\r\n" }, LicenseFormTests.ClickAnswering(form, formType, "btnReader_Click"));
				Assert.Equal(new[] { "50.0000" }, LicenseFormTests.ClickAnswering(form, formType, "btnScalar_Click"));
			}
		}

		[Theory]
		[InlineData(typeof(CS.CustomersPersistenceObject), typeof(CS.CustomersReader))]
		[InlineData(typeof(VB.CustomersPersistenceObject), typeof(VB.CustomersReader))]
		public void CustomersTypesSaveAndReadTheSixCustomersColumns(Type objectType, Type readerType)
		{
			Behind.Execute("delete from Customers");
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				DatabaseMap map = DatabaseMap.CreateDatabaseMap("Sample");
				TableMap table = map.CreateTableMap("Customers");
				Assert.True(table.FillTableMap(broker.Connection));
				map.AddTableMap(table);
				DatabaseMapMgr.RuntimeMgr.NewDocument();
				Assert.True(DatabaseMapMgr.RuntimeMgr.AddDatabaseMap(map));

				PersistenceObject alfki = (PersistenceObject)Activator.CreateInstance(objectType);
				for (int i = 0; i < customerProperties.Length; i++)
					objectType.GetProperty(customerProperties[i]).SetValue(alfki, customer[i]);
				Assert.True(alfki.Save(broker));
				for (int i = 0; i < customerProperties.Length; i++)
					Assert.Equal(customer[i], Behind.Scalar("select " + customerProperties[i] + " from Customers"));

				IDbCommand command = broker.CreateCommand();
				command.CommandText = "select * from Customers";
				PersistenceReader reader = (PersistenceReader)Activator.CreateInstance(readerType,
					Activator.CreateInstance(objectType), broker.ExecuteReader(command, false), 1, new StringCollection());
				Assert.True(reader.Next());
				for (int i = 0; i < customerProperties.Length; i++)
					Assert.Equal(customer[i], readerType.GetProperty(customerProperties[i]).GetValue(reader));
				Assert.False(reader.Next());
				reader.Dispose();
				Assert.False(broker.IsOpen); // disposing the reader closes its data reader, and the connection with it
			}
		}
	}
}
