/*
 * Parses a single name=value attribute from a template segment and dispatches it to a
 * TemplateTranslator. The constructor fills in the name and the quoted value and tags the node as
 * a statement. Accept calls ProcessDirective only when the visitor is a TemplateTranslator.
 */
using System.Text.RegularExpressions;

namespace Braritor.HyperDTT
{
	internal class AttributeNode : SourceSegment
	{
		private const string AttributePattern = "(?<attr>\\w+)\\s*=\\s*(('(?<text>[^']+)')|(\"(?<text>[^\"]+)\"))\\s*";
		private string attributeName;
		private string attributeValue;

		internal AttributeNode(string text) : base(text)
		{
			Regex regex = new Regex(AttributePattern, RegexOptions.Compiled);
			Match match = regex.Match(_text);

			// Only the first match counts: lang = 'cs' gives name lang and value cs. An empty
			// quoted value fails the match, so both fields stay empty.
			if (match.Success) {
				attributeName  = match.Result("${attr}");
				attributeValue = match.Result("${text}");
			}
			else {
				attributeName  = "";
				attributeValue = "";
			}

			_type = NodeKind.Statement;
		}

		internal string AttributeName {
			get { return attributeName; }
		}

		internal string AttributeValue {
			get { return attributeValue; }
		}

		internal override void Accept(SourceSegment segment)
		{
			TemplateTranslator translator = segment as TemplateTranslator;
			if (translator == null) { return; }
			translator.ProcessDirective(this);
		}
	}
}
