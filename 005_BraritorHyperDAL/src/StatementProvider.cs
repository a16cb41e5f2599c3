/*
 * Holds one shared instance of each statement builder, created once by the static constructor and
 * exposed through static properties. Each instance owns a StringDictionary that its BuildStatement
 * fills as a per-table cache, so all callers of that provider share the cached text.
 */
using System;
using System.Collections.Specialized;

namespace Braritor.HyperDAL {
	internal abstract class StatementProvider : MarshalByRefObject, IDisposable {
		private static StatementProvider _insert;
		private static StatementProvider _select;
		private static StatementProvider _delete;
		private static StatementProvider _update;

		/// <summary>
		/// StringDictionary returns null for a missing key, and the subclasses test for that to
		/// detect a cache miss.
		/// </summary>
		protected StringDictionary _statements;

		internal abstract string BuildStatement(Record table, ConnectionKind connectionKind);

		static StatementProvider() {
			_insert = new InsertStatementProvider();
			_select = new SelectStatementBuilder();
			_delete = new DeleteStatementProvider();
			_update = new UpdateCommandTextBuilder();
		}

		internal static StatementProvider Insert {
			get { return _insert; }
		}

		internal static StatementProvider Select {
			get { return _select; }
		}

		internal static StatementProvider Delete {
			get { return _delete; }
		}

		internal static StatementProvider Update {
			get { return _update; }
		}

		internal StatementProvider() {
			_statements = new StringDictionary();
		}

		#region IDisposable Members

		private void Dispose(bool disposing) {
		}

		~StatementProvider() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
