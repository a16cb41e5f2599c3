using System;
using System.Data;
using Braritor.HyperDAL;
using Xunit;

namespace Braritor.Tests.HyperDAL
{
	public class PersistenceBrokerTests
	{
		public PersistenceBrokerTests()
		{
			Behind.Execute("delete from Products where ProductID >= 900");
		}

		static IDbCommand Command(PersistenceBroker broker, string sql)
		{
			IDbCommand command = broker.CreateCommand();
			command.CommandText = sql;
			return command;
		}

		[Fact]
		public void BrokerOnTheOdbcSettingRunsEachKindOfCommand()
		{
			using (PersistenceBroker broker = Behind.Broker())
			{
				Assert.True(broker.Connect(), string.Join(" / ", PersistenceBroker.GetAllMessages()));
				Assert.True(broker.IsOpen);
				Assert.Equal(1, broker.ExecuteNonQuery(Command(broker, "insert into Products values(901, 'Tea', '4 boxes', 50.00)")));

				using (IDataReader reader = broker.ExecuteReader(Command(broker, "select ProductName, UnitPrice from Products where ProductID = 901"), false))
				{
					Assert.True(reader.Read());
					Assert.Equal("Tea", reader.GetString(0));
					Assert.Equal(50m, reader.GetDecimal(1));
				}

				Assert.False(broker.IsOpen); // the reader closes the connection with it
				broker.Connect();
				Assert.Equal(50m, broker.ExecuteScalar(Command(broker, "select sum(UnitPrice) from Products where ProductID >= 900")));

				var table = new DataSet();
				broker.ExecuteQuery(Command(broker, "select * from Products where ProductID = 901")).Fill(table);
				Assert.Equal("4 boxes", table.Tables[0].Rows[0]["QuantityPerUnit"]);

				broker.Disconnect();
				Assert.False(broker.IsOpen);
			}
		}

		[Fact]
		public void FailingCommandsGiveEmptyResultsAndLeaveMessages()
		{
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				PersistenceBroker.ClearMessages();
				Assert.Equal(0, broker.ExecuteNonQuery(Command(broker, "insert into NoSuchTable values(1)")));
				Assert.Null(broker.ExecuteScalar(Command(broker, "select nothing from NoSuchTable")));
				Assert.Null(broker.ExecuteReader(Command(broker, "select nothing from NoSuchTable"), false));
				Assert.Contains("The command failed.", PersistenceBroker.GetAllMessages());
				PersistenceBroker.ClearMessages();
				Assert.Null(PersistenceBroker.PeekMessage());
			}
			Assert.False(Behind.Broker(ConnectionSetting.CreateConnectionSetting("none", ConnectionKind.ODBC)).Connect());
		}

		[Fact]
		public void TransactionRolledBackLeavesNoRowAndCommittedLeavesIt()
		{
			using (PersistenceBroker broker = Behind.Broker())
			{
				broker.Connect();
				TransactionBroker rolledBack = broker.CreateTransactionBroker();
				broker.ExecuteNonQuery(Command(broker, "insert into Products values(902, 'Rolled back', '', 1)"), rolledBack);
				Assert.True(rolledBack.Rollback());
				TransactionBroker committed = broker.CreateTransactionBroker();
				broker.ExecuteNonQuery(Command(broker, "insert into Products values(903, 'Committed', '', 1)"), committed);
				// A reader within the transaction leaves the connection open when it closes.
				broker.ExecuteReader(Command(broker, "select * from Products"), false, committed).Close();
				Assert.True(broker.IsOpen);
				Assert.True(committed.Commit());
				PersistenceBroker.ClearMessages();
				committed.Dispose();
				Assert.Null(PersistenceBroker.PeekMessage()); // nothing left to roll back
				Assert.False(committed.Commit());

				Assert.Equal(903, Convert.ToInt32(broker.ExecuteScalar(Command(broker, "select max(ProductID) from Products where ProductID >= 900"))));
				Assert.Equal(1, Convert.ToInt32(broker.ExecuteScalar(Command(broker, "select count(*) from Products where ProductID >= 900"))));
			}
		}
	}
}
