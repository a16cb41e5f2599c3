/*
 * Template segment of script kind. Accept lets a visiting TemplateTranslator render it through
 * RenderScript and ignores other visitors.
 */
namespace Braritor.HyperDTT
{
	internal class ScriptNode : SourceSegment
	{
		internal ScriptNode(string text) : base(text)
		{
			_type = NodeKind.Script;
		}

		internal override void Accept(SourceSegment segment)
		{
			TemplateTranslator translator = segment as TemplateTranslator;
			if (translator == null) { return; }
			translator.RenderScript(this);
		}
	}
}
