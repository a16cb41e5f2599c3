using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Braritor.HyperDTT
{
	internal abstract class SourceSegment : MarshalByRefObject
	{
		private const string includePattern = @"\s*include\s+(?<text>\S.*)";
		private const string templatePattern = @"\s*template\s+(?<text>\S.*)";

		protected NodeKind		_type;
		protected string		_text;

		internal static SourceSegment Create(NodeKind type, string text)
		{
			SourceSegment sectionNode = null;

			switch(type)
			{
				case NodeKind.Document:
				{
					sectionNode = new TemplateTranslator(text);
					break;
				}
				case NodeKind.Script:
				{
					sectionNode = new ScriptNode(text);
					break;
				}
				case NodeKind.Statement:
				{
					Regex includeRegex = new Regex(includePattern, RegexOptions.Compiled);
					Match includeMatch = includeRegex.Match(text);
					if(includeMatch.Success)
					{
						sectionNode = new FileDirective(text);
					}
					else
					{
						Regex templateRegex = new Regex(templatePattern, RegexOptions.Compiled);
						Match templateMatch = templateRegex.Match(text);
						if(templateMatch.Success)
						{
							sectionNode = new AttributeNode(templateMatch.Result("${text}"));
						}
					}
					break;
				}
				case NodeKind.Content:
				{
					sectionNode = new ContentSegment(text);
					break;
				}
				case NodeKind.Declaration:
				{
					sectionNode = new DeclarationSegment(text);
					break;
				}
				case NodeKind.Expression:
				{
					sectionNode = new ExpressionNode(text);
					break;
				}
				default:
				{
					sectionNode = null;
					break;
				}
			}

			return sectionNode;
		}

		internal SourceSegment(string text)
		{
			_text = text;
		}

		internal NodeKind Kind
		{
			get {return _type;}
		}

		internal string Text
		{
			get {return _text;}
		}

		internal virtual void FillSourceProvider(SourceSegment segment)
		{}

		internal virtual void Accept(SourceSegment sectionNode)
		{}

		/// <summary>
		/// Visits a directive block: the block applies its directive to the document.
		/// </summary>
		internal virtual void ApplyDirective(SourceSegment document)
		{
			Accept(document);
		}
	}

	internal class ContentSegment : SourceSegment
	{
		internal ContentSegment(string text) : base(text)
		{
			_type = NodeKind.Content;
		}

		internal override void Accept(SourceSegment sectionNode)
		{
			TemplateTranslator document = sectionNode as TemplateTranslator;
			if(document == null)
			{
				return;
			}

			document.RenderContent(this);
		}
	}

	internal class DeclarationSegment : SourceSegment
	{
		internal DeclarationSegment(string text) : base(text)
		{
			_type = NodeKind.Declaration;
		}

		internal override void Accept(SourceSegment sectionNode)
		{
			TemplateTranslator document = sectionNode as TemplateTranslator;
			if(document == null)
			{
				return;
			}

			document.RenderDeclaration(this);
		}
	}

	/// <summary>
	/// Represent the document source of one template, it is used to create 
	///  virtual document building template.
	///  You can operate this virtual document building template as a common one.
	/// </summary>
	public class DocumentProxy : MarshalByRefObject
	{
		private string							_name;
		private string							_fileName;
		private string							_typeName;
		private string							_srcText;
		private Braritor.SmartCore.CompilerKind	_language;
		private DocumentKind					_documentKind;
		private StringCollection				_imports;
		private StringCollection				_references;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DocumentProxy()
		{
			_name            = "";
			_fileName        = "";
			_typeName        = "";
			_srcText         = "";
			_language        = Braritor.SmartCore.CompilerKind.CSharp;
			_documentKind    = DocumentKind.Script;
			_imports         = new StringCollection();
			_references      = new StringCollection();
		}

		/// <summary>
		/// Get or set the name for the template document.
		/// </summary>
		public string Name
		{
			get {return _name;}
			set {_name = value;}
		}

		/// <summary>
		/// Get or set file name for the template document.
		/// </summary>
		public string FileName
		{
			get {return _fileName;}
			set {_fileName = value;}
		}

		/// <summary>
		/// Get or set the type name for the writing type.
		/// </summary>
		public string TypeName
		{
			get {return _typeName;}
			set {_typeName = value;}
		}

		public string SourceText
		{
			get {return _srcText;}
			set {_srcText = value;}
		}

		/// <summary>
		/// Get or set the language for the writting class.
		/// </summary>
		public Braritor.SmartCore.CompilerKind Language
		{
			get {return _language;}
			set {_language = value;}
		}

		/// <summary>
		/// Get or set the kind for the document type.
		/// </summary>
		public DocumentKind Kind
		{
			get {return _documentKind;}
			set {_documentKind = value;}
		}

		/// <summary>
		/// Get or set the class namespaces for writing the class.
		/// </summary>
		/// <remarks>
		/// The class namespaces reference to the document namespaces which are styled in the template document.
		/// </remarks>
		public StringCollection Imports
		{
			get {return _imports;}
		}

		/// <summary>
		/// The assemblies references required by the writing classes.
		/// </summary>
		public StringCollection References
		{
			get {return _references;}
		}
	}
}
