using System;
using System.Collections.Specialized;
using System.Data;
using Braritor.HyperDAL;
using Xunit;

namespace Braritor.Tests.HyperDAL
{
	public class PredicateTests
	{
		static PersistenceObject Runtime(string table)
		{
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				return PersistenceBroker.CreateRuntimePersistenceObject(broker, table);
			}
		}

		static T Predicate<T>(PersistenceCriteria criteria, PredicateKind kind, string attribute, params object[] values) where T : PredicateNode
		{
			T predicate = (T)criteria.CreatePredicateNode(kind);
			predicate.AttributeName = attribute;
			predicate.Values = values;
			criteria.AddNode(predicate);
			return predicate;
		}

		[Fact]
		public void CustomPredicateTakesItsClauseAndParametersFromItsHandlers()
		{
			CustomPredicate custom = (CustomPredicate)PredicateNode.Create(null, Runtime("Products"), PredicateKind.CustomPredicate);
			Assert.Equal("", custom.GetCommandText(ConnectionKind.ODBC));
			custom.SetupString += (sender, e) => e.Text = e.Kind == ConnectionKind.ODBC ? "UnitPrice > ?" : "UnitPrice > @price";
			custom.SetupParameter += (sender, e) =>
			{
				IDbDataParameter parameter = e.Command.CreateParameter();
				parameter.Value = 10.0;
				e.Command.Parameters.Add(parameter);
				e.HasError = e.Kind != ConnectionKind.ODBC;
			};

			using (PersistenceBroker broker = Behind.Broker())
			{
				IDbCommand command = broker.CreateCommand();
				Assert.Equal("UnitPrice > ?", custom.GetCommandText(ConnectionKind.ODBC));
				Assert.True(custom.ApplyToCommand(command, ConnectionKind.ODBC));
				Assert.Equal(10.0, ((IDataParameter)command.Parameters[0]).Value);
				Assert.Equal("UnitPrice > @price", custom.GetCommandText(ConnectionKind.SQL));
				Assert.False(custom.ApplyToCommand(command, ConnectionKind.SQL));
			}
		}

		// The comparison and LIKE operators are hidden strings.
		[Theory]
		[InlineData(PredicateKind.CommonPredicate, "unitprice")]
		[InlineData(PredicateKind.StringPredicate, "unitprice")]
		[InlineData(PredicateKind.BetweenPredicate, "unitprice BETWEEN ? AND ?")]
		[InlineData(PredicateKind.InPredicate, "unitprice IN ( ?,  ? )")]
		[InlineData(PredicateKind.NullPredicate, "unitprice IS NULL")]
		public void ColumnPredicatesNameTheirColumn(PredicateKind kind, string text)
		{
			PredicateNode predicate = PredicateNode.Create(null, Runtime("Products"), kind);
			Assert.Equal(kind, predicate.Kind);
			Assert.Equal("", predicate.GetCommandText(ConnectionKind.ODBC)); // no column named yet

			predicate.AttributeName = "unitprice";
			predicate.Values = new object[] { 10.0, 20.0 };
			Assert.Equal(text, predicate.GetCommandText(ConnectionKind.ODBC));
		}

		[Fact]
		public void InPredicateNamesItsSqlServerParametersAsItsText()
		{
			PredicateNode predicate = PredicateNode.Create(null, Runtime("Products"), PredicateKind.InPredicate);
			predicate.AttributeName = "unitprice";
			predicate.Values = new object[] { 10.0, 20.0 };
			IDbCommand command = new System.Data.SqlClient.SqlCommand();
			Assert.True(predicate.ApplyToCommand(command, ConnectionKind.SQL));
			Assert.Equal("unitprice IN ( @unitprice_0,  @unitprice_1 )", predicate.GetCommandText(ConnectionKind.SQL));
			Assert.Equal("@unitprice_0", ((IDataParameter)command.Parameters[0]).ParameterName);
			Assert.Equal("@unitprice_1", ((IDataParameter)command.Parameters[1]).ParameterName);
		}

		[Fact]
		public void RecordsetLoadsItsRetrieveAttributesFromTheFirstRowAndTellsAFailedPage()
		{
			Behind.Execute("delete from Customers");
			Behind.Execute("insert into Customers values('ALFKI', 'Maria Anders', 'title', 'street', '12209', '1')");
			PersistenceObject customer = Runtime("Customers");
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				IDbCommand command = broker.CreateCommand();
				command.CommandText = "select * from Customers";
				PersistenceRecordset page = new PersistenceRecordset(customer, broker.ExecuteQuery(command), 1, new StringCollection { "contactname" });
				Assert.True(page.HasRow);
				Assert.Equal("Maria Anders", customer["contactname"]);
				Assert.Equal(DBNull.Value, customer["customerid"]);

				PersistenceBroker.ClearMessages();
				command.CommandText = "select * from NoSuchTable";
				Assert.False(new PersistenceRecordset(customer, broker.ExecuteQuery(command), 1).HasRow);
				Assert.NotNull(PersistenceBroker.PeekMessage());
			}
		}

		[Fact]
		public void CriteriaChangeTheRowsTheirPredicatesMatch()
		{
			Behind.Execute("delete from Customers");
			for (int i = 1; i <= 4; i++)
				Behind.Execute("insert into Customers values('A" + i + "', 'name', 'title', 'street', '" + i + "0000', " + (i < 4 ? "'" + i + "'" : "null") + ")");
			PersistenceObject customers = Runtime("Customers");

			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				UpdateCriteria update = new UpdateCriteria(customers);
				UpdateAttribute name = update.CreateUpdateAttribute();
				name.AttributeName = "contactname";
				name.Value = "changed";
				update.AddUpdateAttribute(name);
				update.BeginBracket();
				Predicate<InPredicate>(update, PredicateKind.InPredicate, "customerid", "A1", "A3");
				update.AddOperator(false);
				Predicate<NullPredicate>(update, PredicateKind.NullPredicate, "phone");
				update.EndBracket();
				update.AddOperator(true);
				Predicate<BetweenPredicate>(update, PredicateKind.BetweenPredicate, "postalcode", "10000", "30000");
				string statement = null;
				update.BeforePerform += (sender, e) => statement = e.Command.CommandText;

				Assert.Equal(2, update.Perform(broker));
				Assert.Equal("UPDATE Customers SET contactname = ? WHERE (customerid IN ( ?,  ? ) OR phone IS NULL) AND postalcode BETWEEN ? AND ?", statement);
				Assert.Equal("A1A3", Behind.Scalar("select string_agg(customerid, '' order by customerid) from Customers where contactname = 'changed'"));

				// DeleteCriteria's WHERE is a hidden string: the database refuses the statement.
				DeleteCriteria delete = new DeleteCriteria(customers);
				Predicate<InPredicate>(delete, PredicateKind.InPredicate, "customerid", "A1");
				delete.BeforePerform += (sender, e) => statement = e.Command.CommandText;
				Assert.Equal(0, delete.Perform(broker));
				Assert.Equal("DELETE FROM Customerscustomerid IN ( ? )", statement);
				Assert.Equal(4L, Convert.ToInt64(Behind.Scalar("select count(*) from Customers")));

				// RetrieveCriteria compares licence entries whose names are hidden strings: no licence holds them.
				RetrieveCriteria retrieve = new RetrieveCriteria(customers);
				Assert.Null(retrieve.PerformReader(broker));
				Assert.Null(retrieve.PerformRecordset(broker));
			}
		}
	}
}
