<%@ language="C#" %>
<%@ import namespace="System.Collections" %>
<%@ import namespace="Braritor.HyperDAL" %>
<%
	TableMap table = null;
	// The input must hold a TableMap; when several entries do, the last one enumerated is used.
	foreach (DictionaryEntry entry in DTTInput)
		if (entry.Value is TableMap)
			table = (TableMap)entry.Value;
%>
using System;
using Braritor.HyperDAL;

namespace <%= DTTDomain["appNamespace"] %>
{
	public class <%= table.TokenName %>PersistenceObject : PersistenceObject
	{
		public const string TABLE_NAME = "<%= table.Name %>";

		public <%= table.TokenName %>PersistenceObject() : base(TABLE_NAME) {}
<% for (int i = 0; i < table.ColumnMaps.Count; i++) { %>
		public object <%= table.ColumnMaps[i].TokenName %>
		{
			// Index i is the column's position in ColumnMaps, so base storage must follow the same
			// column order.
			get { return base[<%= i %>]; }
			set { base[<%= i %>] = value; }
		}
<% } %>
	}
}
