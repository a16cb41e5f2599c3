using System.Data;
using System.Text;

namespace Braritor.HyperDAL {
	/// <summary>
	/// The Braritor.HyperDAL.NullPredicate class indicates if a column has a
	/// null value. The rows in the result set are selected if the column specified 
	/// is null.
	/// </summary>
	public class NullPredicate : PredicateNode {
		private bool _exclude;

		internal NullPredicate(CriteriaNode parentNode, PersistenceObject persistenceObject) :
			base(parentNode, persistenceObject) {
			_kind = PredicateKind.NullPredicate;
			_exclude = false;
		}

		/// <summary>
		/// This flag indicates that the result set is defined when the values of the specific attribute
		/// are not null.
		/// </summary>
		public bool IsExclude {
			get { return _exclude; }
			set { _exclude = value; }
		}
		
		#region IPredicateClause Members

		internal override string GetCommandText(ConnectionKind connectionKind) {
			StringBuilder nullBuilder = new StringBuilder();
			FieldValue field = _persistenceObject.ClassMap.Columns[_attributeName]; 
			if(field != null) {
				nullBuilder.Append(field.ColumnDefinition.MarkName);
				nullBuilder.Append(" IS ");
				if(_exclude) nullBuilder.Append("NOT ");
				nullBuilder.Append("NULL");
			}
			return nullBuilder.ToString();
		}

		internal override bool ApplyToCommand(IDbCommand command, ConnectionKind connectionKind) {
			return true;
		}
		#endregion
	} 
}
