using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Braritor.HyperDAL;
using Xunit;

namespace Braritor.Tests.HyperDAL
{
	public class DatabaseMapTests
	{
		/// <summary>
		/// Names come in list order, so assertions check order as well as content.
		/// </summary>
		static string[] Names(ColumnMapCollection columns)
		{
			return columns.Cast<ColumnMap>().Select(c => c.Name).ToArray();
		}

		[Fact]
		public void TableMapHoldsTheTablesColumnsAndKeysAndKeepsThemThroughXml()
		{
			TableMap products = DatabaseMap.CreateDatabaseMap("Sample").CreateTableMap("Products");
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				// FillTableMap reads the schema through the connection, so Connect must come
				// first.
				Assert.True(products.FillTableMap(broker.Connection));
			}

			Assert.Equal(new[] { "productid", "productname", "quantityperunit", "unitprice" }, Names(products.ColumnMaps));
			Assert.Equal(new[] { "productid" }, Names(products.PrimaryKeys));
			// DataType holds the CLR type's full name, for example System.Int32.
			Assert.Equal(typeof(int).FullName, products.ColumnMaps[0].DataType);
			Assert.False(products.ColumnMaps[1].AllowDBNull);

			XmlElement xml = products.ToXml(new XmlDocument());
			// LoadFromXml alone must rebuild columns, keys and flags, so writing the map again
			// gives identical XML.
			TableMap read = new TableMap("Products", null);
			Assert.True(read.LoadFromXml(xml));
			Assert.Equal(xml.OuterXml, read.ToXml(new XmlDocument()).OuterXml);
			Assert.True(read.ColumnMaps[0].Key);
			Assert.Single(read.PrimaryKeys);
			// A clone must carry the primary keys too.
			Assert.Equal(new[] { "productid" }, Names(((TableMap)products.Clone()).PrimaryKeys));

			// Ordinals follow the list positions when a column is inserted or removed before others.
			products.ColumnMaps.Insert(0, (ColumnMap)products.ColumnMaps[3].Clone());
			// The copy of column 3 takes ordinal 0, and the four original columns shift to 1
			// through 4.
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, products.ColumnMaps.Cast<ColumnMap>().Select(c => c.Ordinal));
			products.ColumnMaps.RemoveAt(1);
			products.ColumnMaps.Remove(products.ColumnMaps[1]);
			// RemoveAt and Remove both renumber: five columns less two leaves 0, 1, 2.
			Assert.Equal(new[] { 0, 1, 2 }, products.ColumnMaps.Cast<ColumnMap>().Select(c => c.Ordinal));
		}

		[Fact]
		public void LargeTextColumnGivesItsFilesTextToTheParameter()
		{
			ColumnMap column = new ColumnMap("notes", null);
			column.InternalDataType = "SmartGuid";
			column.InternalLargeObject = true;
			column.InternalPrecision = column.InternalScale = 0;
			string file = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(file, "long text");
			FieldValue field = new FieldValue(null, column);
			// With InternalLargeObject set, the parameter gets the file's text, not the
			// LargeTextMap itself.
			field.Value = new LargeTextMap(file);
			IDbDataParameter parameter = new System.Data.SqlClient.SqlCommand().CreateParameter();
			Assert.True(field.SetParameter(parameter, ConnectionKind.SQL));
			Assert.Equal("long text", parameter.Value);
		}

		[Fact]
		public void RuntimeMapsReadTheTablesFromTheDatabaseAndRelateThem()
		{
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				PersistenceObject customer = PersistenceBroker.CreateRuntimePersistenceObject(broker, "Customers");
				Assert.Equal(new[] { "customerid", "contactname", "contacttitle", "address", "postalcode", "phone" }, Names(customer.ClassMap.Table.ColumnMaps));
				// Runtime maps are kept in the shared DatabaseMap, so a second request gets the
				// same TableMap.
				Assert.Same(customer.ClassMap.Table, PersistenceBroker.CreateRuntimePersistenceObject(broker, "Customers").ClassMap.Table);
				Assert.NotNull(PersistenceBroker.CreateRuntimePersistenceObject(broker, "Products"));

				// Parent and child columns pair by position, so one name on each side gives one
				// KeyMap.
				RelationMap relation = PersistenceBroker.CreateRuntimeRelation("ContactProducts", "Customers", "Products", new[] { "contactname" }, new[] { "productname" });
				KeyMap key = relation.KeyMaps.Cast<KeyMap>().Single();
				Assert.Equal("contactname", key.ParentColumn.Name);
				Assert.Equal("productname", key.ChildColumn.Name);
				// The relation is registered on both tables: as a child of Customers and as a
				// parent of Products.
				Assert.Same(relation, customer.ClassMap.Table.ChildRelations["ContactProducts"]);
				Assert.Same(relation, DatabaseMap.SharedInstance.TableMaps["Products"].ParentRelations["ContactProducts"]);

				// A licence without the runtime maps' entry gets none.
				Behind.Set(DatabaseMap.SharedInstance, "_license", Behind.License());
				try
				{
					Assert.Null(PersistenceBroker.CreateRuntimePersistenceObject(broker, "Customers"));
					Assert.Null(PersistenceBroker.CreateRuntimePersistenceObject(broker, "Cheap", "select * from Products where UnitPrice < 10"));
					Assert.Null(PersistenceBroker.CreateRuntimeRelation("ContactProducts", "Customers", "Products", new[] { "contactname" }, new[] { "productname" }));
				}
				finally
				{
					Behind.Set(DatabaseMap.SharedInstance, "_license", PassedCheck.Licence);
				}
			}
		}

		[Fact]
		public void MapManagerDeletingItsFirstDefaultMapMakesTheNextOneDefaultAndSavesOnlyWithoutMaps()
		{
			DatabaseMapMgr manager = DatabaseMapMgr.DefaultMgr;
			manager.NewDocument();
			Assert.True(manager.AddDatabaseMap(DatabaseMap.CreateDatabaseMap("First")));
			Assert.False(manager.AddDatabaseMap(DatabaseMap.CreateDatabaseMap("First")));
			Assert.True(manager.AddDatabaseMap(DatabaseMap.CreateDatabaseMap("Second")));
			Assert.Equal("First", manager.Default);
			Assert.True(manager.DeleteDatabaseMap("First"));
			Assert.Equal("Second", manager.Default);
			Assert.False(manager.DeleteDatabaseMap("Missing"));

			// A held map's element names are hidden, so its save fails.
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dmx");
			PersistenceBroker.ClearMessages();
			Assert.False(manager.SaveDocument(file));
			Assert.Contains("The map file could not be saved.", PersistenceBroker.GetAllMessages());

			Assert.True(manager.DeleteDatabaseMap("Second"));
			// Once no map is held, the save succeeds and records the linked file as the root's
			// reference attribute.
			Assert.True(manager.LinkConnectionSettingFile("CS.CSX"));
			Assert.True(manager.SaveDocument(file));
			XmlDocument saved = new XmlDocument();
			saved.Load(file);
			Assert.Equal("CS.CSX", saved.DocumentElement.GetAttribute("reference"));
		}

		[Fact]
		public void PersistenceObjectInsertsUpdatesAndDeletesItsRow()
		{
			// Emptying Customers first keeps the ALFKI insert from clashing with an earlier run's
			// row.
			Behind.Execute("delete from Customers");
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				PersistenceObject customer = PersistenceBroker.CreateRuntimePersistenceObject(broker, "Customers");
				var statements = new List<string>();
				// BeforeSave and BeforeDelete see the command, so statements records each SQL text
				// that is sent.
				customer.BeforeSave += (sender, e) => statements.Add(e.Command.CommandText);
				customer.AfterSave += (sender, e) => statements.Add("saved");
				customer.BeforeDelete += (sender, e) => statements.Add(e.Command.CommandText);

				customer["customerid"] = "ALFKI";
				customer["contactname"] = "Maria Anders";
				// NewDirty before the first save, OldClean after it, and OldDirty once a value
				// changes.
				Assert.Equal(ObjectState.NewDirty, customer.State);
				Assert.True(customer.Save(broker));
				Assert.Equal(ObjectState.OldClean, customer.State);
				Assert.Equal("Maria Anders", Behind.Scalar("select contactname from Customers where customerid = 'ALFKI'"));

				customer["contactname"] = "Maria";
				Assert.Equal(ObjectState.OldDirty, customer.State);
				Assert.True(customer.Save(broker));
				Assert.Equal("Maria", Behind.Scalar("select contactname from Customers where customerid = 'ALFKI'"));

				// The select statement's column separators are hidden strings: the database refuses it.
				PersistenceBroker.ClearMessages();
				Assert.False(customer.Retrieve(broker));
				Assert.Contains(PersistenceBroker.GetAllMessages(), m => m.Contains("syntax error"));

				broker.Connect();
				Assert.True(customer.Delete(broker));
				Assert.Equal(0L, Convert.ToInt64(Behind.Scalar("select count(*) from Customers")));
				// The update sets every column but the key and filters on the key. ODBC takes '?'
				// markers rather than named parameters.
				Assert.Equal(new[]
				{
					"INSERT INTO Customers ( customerid, contactname, contacttitle, address, postalcode, phone ) VALUES ( ?, ?, ?, ?, ?, ? )", "saved",
					"UPDATE Customers SET contactname=?, contacttitle=?, address=?, postalcode=?, phone=? WHERE customerid=?", "saved",
					"DELETE FROM Customers WHERE customerid = ?",
				}, statements);
			}
		}
	}
}
