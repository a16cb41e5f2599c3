using System;
using System.Data;
using Braritor.HyperDAL;
using Xunit;

namespace Braritor.Tests.HyperDAL
{
	public class PredicateTests
	{
		[Fact]
		public void CustomPredicateTakesItsClauseAndParametersFromItsHandlers()
		{
			PersistenceObject products = Behind.Object(typeof(PersistenceObject), Behind.TableMap("Products"));
			CustomPredicate custom = (CustomPredicate)PredicateNode.Create(null, products, PredicateKind.CustomPredicate);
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

		[Theory]
		[InlineData(PredicateKind.CommonPredicate)]
		[InlineData(PredicateKind.StringPredicate)]
		[InlineData(PredicateKind.BetweenPredicate)]
		[InlineData(PredicateKind.InPredicate)]
		[InlineData(PredicateKind.NullPredicate)]
		public void ColumnPredicatesNameTheirColumnThroughTheMapManager(PredicateKind kind)
		{
			PersistenceObject products = Behind.Object(typeof(PersistenceObject), Behind.TableMap("Products"));
			PredicateNode predicate = PredicateNode.Create(null, products, kind);
			Assert.Equal(kind, predicate.Kind);
			Assert.Equal("", predicate.GetCommandText(ConnectionKind.ODBC)); // no column named yet

			predicate.AttributeName = "unitprice";
			predicate.Values = new object[] { 10.0, 20.0 };
			Assert.Throws<TypeInitializationException>(() => predicate.GetCommandText(ConnectionKind.ODBC));
		}
	}
}
