using System;
using System.Data;

namespace Braritor.HyperDAL {
	/// <summary>
	/// Represents the Setup string event arguments
	/// </summary>
	public class SetupStringEventArgs : EventArgs {
		private ConnectionKind _connectionKind;
		private string _text;

		/// <summary>
		/// Construct an instance of <see cref="SetupStringEventArgs"/>
		/// </summary>
		public SetupStringEventArgs(ConnectionKind kind) {
			_connectionKind = kind;
			_text = "";
		}
		/// <summary>
		/// Represents the connection kind associated with the event
		/// </summary>
		public ConnectionKind Kind {
			get {
				return _connectionKind;
			}
		}
		/// <summary>
		/// Represents the custom Sql generated through the Setup event.
		/// </summary>
		public string Text {
			get {
				return _text;
			}
			set {
				_text = value;
			}
		}
	}

	/// <summary>
	/// Represents the Setup parameter event arguments
	/// </summary>
	public class SetupParameterEventArgs : EventArgs {
		private ConnectionKind _connectionKind;
		private IDbCommand _command;
		private bool _hasError;

		/// <summary>
		/// Construct an instance of <see cref="SetupParameterEventArgs"/>
		/// </summary>
		public SetupParameterEventArgs(IDbCommand command, ConnectionKind kind) {
			_connectionKind = kind;
			_command = command;
			_hasError = false;
		}
		/// <summary>
		/// Represents the connection kind associated with the event
		/// </summary>
		public ConnectionKind Kind {
			get {
				return _connectionKind;
			}
		}
		/// <summary>
		/// Represents the command associated with the event
		/// </summary>
		public IDbCommand Command {
			get {
				return _command;
			}
		}
		/// <summary>
		/// Flags if an error occurred
		/// </summary>
		public bool HasError {
			get {
				return _hasError;
			}
			set {
				_hasError = value;
			}
		}
	}

	/// <summary>
	/// Represents a customised predicate that allows a developer greater control over a persistence operation
	/// </summary>
	public class CustomPredicate : PredicateNode {
		/// <summary>
		/// The multi-Kind predicate setup string event
		/// </summary>
		public event SetupStringEventHandler SetupString;
		/// <summary>
		/// The multi-Kind predicate setup command event
		/// </summary>
		public event SetupParameterEventHandler SetupParameter;

		internal CustomPredicate(CriteriaNode parentNode, PersistenceObject persistenceObject) : base(parentNode, persistenceObject) {
			this._kind = PredicateKind.CustomPredicate;
		}

		internal override string GetCommandText(ConnectionKind kind) {
			return this.Invoke_SetupString(kind);
		}
		internal override bool ApplyToCommand(IDbCommand command, ConnectionKind kind) {
			return !Invoke_SetupParameter(command, kind);
		}

		private string Invoke_SetupString(ConnectionKind kind) {
			string result = "";
			if ( SetupString != null ) {
				SetupStringEventArgs e = new SetupStringEventArgs(kind);
				SetupString(this, e);
				result = e.Text;
			}
			return result;
		}
		private bool Invoke_SetupParameter(IDbCommand command, ConnectionKind kind) {
			bool result = false;
			if ( SetupParameter != null ) {
				SetupParameterEventArgs e = new SetupParameterEventArgs(command, kind);
				SetupParameter(this, e);
				result = e.HasError;
			}
			return result;
		}
	}

	/// <summary>
	/// Represents the method that supplies the text of a custom predicate.
	/// </summary>
	public delegate void SetupStringEventHandler(object sender, SetupStringEventArgs e);
	/// <summary>
	/// Represents the method that sets up the parameters of a custom predicate.
	/// </summary>
	public delegate void SetupParameterEventHandler(object sender, SetupParameterEventArgs e);
}
