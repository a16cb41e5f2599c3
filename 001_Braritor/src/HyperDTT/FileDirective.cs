/*
 * Represents a file-include directive in a template. The constructor pulls the quoted name out of
 * file='...' or file="..." and creates a fresh document-kind TemplateTranslator that this
 * directive owns. Accept hands the directive to TemplateTranslator.RenderInclude and ignores other
 * visitors.
 */
using System.Text.RegularExpressions;

namespace Braritor.HyperDTT
{
	internal class FileDirective : SourceSegment
	{
		private const string FilePattern = "file\\s*=\\s*('(?<fn>[^']+)'|\"(?<fn>[^\"]+)\")\\s*";
		private string fileName;
		private TemplateTranslator document;

		internal FileDirective(string text) : base(text)
		{
			Regex regex = new Regex(FilePattern, RegexOptions.Compiled);
			Match match = regex.Match(_text);

			if (match.Success) {
				fileName = match.Result("${fn}");
			}
			else {
				// No match, for example an unquoted name, leaves FileName empty.
				fileName = "";
			}

			document = SourceSegment.Create(NodeKind.Document, "") as TemplateTranslator;
			_type = NodeKind.Statement;
		}

		internal string FileName {
			get { return fileName; }
		}

		internal TemplateTranslator Document {
			get { return document; }
		}

		internal override void Accept(SourceSegment segment)
		{
			TemplateTranslator translator = segment as TemplateTranslator;
			if (translator == null) { return; }
			translator.RenderInclude(this);
		}
	}
}
