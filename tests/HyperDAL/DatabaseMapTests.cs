using System;
using System.Data;
using System.Linq;
using System.Xml;
using Braritor.HyperDAL;
using Xunit;

namespace Braritor.Tests.HyperDAL
{
	public class DatabaseMapTests
	{
		[Fact]
		public void TableMapHoldsTheTablesColumnsAndKeysAndKeepsThemThroughXml()
		{
			TableMap products = Behind.TableMap("Products");

			Assert.Equal(new[] { "productid", "productname", "quantityperunit", "unitprice" }, products.ColumnMaps.Cast<ColumnMap>().Select(c => c.Name).ToArray());
			Assert.Equal(new[] { "productid" }, products.PrimaryKeys.Cast<ColumnMap>().Select(c => c.Name).ToArray());
			Assert.Equal(typeof(int).FullName, products.ColumnMaps[0].DataType);
			Assert.False(products.ColumnMaps[1].AllowDBNull);

			XmlElement xml = products.ToXml(new XmlDocument());
			TableMap read = new TableMap("Products", null);
			Assert.True(read.LoadFromXml(xml));
			Assert.Equal(xml.OuterXml, read.ToXml(new XmlDocument()).OuterXml);
			Assert.True(read.ColumnMaps[0].Key);
			Assert.Equal(1, read.PrimaryKeys.Count);
		}
	
		[Fact]
		public void RuntimeMapsWithoutAValidLicenceGiveNull()
		{
			using (PersistenceBroker broker = Behind.Broker())
			{
				Assert.Null(PersistenceBroker.CreateRuntimePersistenceObject(broker, "Products"));
				Assert.Null(PersistenceBroker.CreateRuntimePersistenceObject(broker, "Cheap", "select * from Products where UnitPrice < 10"));
				Assert.Null(PersistenceBroker.CreateRuntimeRelation("Orders", "Customers", "Orders", new[] { "CustomerID" }, new[] { "CustomerID" }));
			}
		}

		[Fact]
		public void MapNamesGoThroughTheMapManagerWhoseLicenceCheckStopsObjectsHere()
		{
			TableMap products = Behind.TableMap("Products");
			// Column and table names go through DatabaseMapMgr.GetMarkName: behind the data layer's own
			// licence check the map manager runs the check again in its type initializer.
			Assert.Throws<TypeInitializationException>(() => products.CreateEntityMap());
			PersistenceObject product = Behind.Object(typeof(PersistenceObject), products);
			product["productid"] = 950;
			Assert.Equal(ObjectState.NewDirty, product.State);
			bool beforeSave = false;
			product.BeforeSave += (sender, e) => beforeSave = true;
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				PersistenceBroker.ClearMessages();
				Assert.False(product.Save(broker));
				Assert.False(beforeSave);
				Assert.Equal("The object could not be saved.", PersistenceBroker.PeekMessage());
				Assert.False(product.Retrieve(broker));
				Assert.False(product.Delete(broker));
				Assert.False(products.FillTableMap(broker.Connection));
				Assert.Contains(PersistenceBroker.GetAllMessages(), m => m.Contains("DatabaseMapMgr"));
			}
		}
	}
}
