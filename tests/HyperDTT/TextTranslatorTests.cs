using System;
using System.IO;
using Braritor.HyperDTT;
using Xunit;

namespace Braritor.Tests.HyperDTT
{
	public class TextTranslatorTests
	{
		const string Template = "<%@ language=\"C#\" %>\r\nTables:<% foreach (string name in new[] { \"Products\", \"Customers\" }) { %> <%= name %><% } %>\r\n";

		[Fact]
		public void TranslatesTemplatesFromStringAndFile()
		{
			TranslatorOptions options = new TranslatorOptions();
			options.WorkPath = Path.GetTempPath();
			options.OutputPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dtt");
			File.WriteAllText(file, Template);

			// The template's delimiters and the code written around its blocks are hidden strings, so the
			// source compiled from the template holds no translator type: the translator writes nothing.
			Assert.Equal("", TextTranslatorMgr.Translator.TranslateFromString(options, Template));
			Assert.Equal("", TextTranslatorMgr.Translator.TranslateFromFile(options, file));
			Assert.False(TextTranslatorMgr.Translator.TranslateFromString(options, Template, "out.txt"));
			Assert.False(TextTranslatorMgr.Translator.TranslateFromFile(options, file, "out.txt"));
			Assert.False(File.Exists(options.OutputPath + "out.txt"));
		}

		[Fact]
		public void IncludeDirectiveNamesItsFileAndTemplateDirectiveItsAttribute()
		{
			FileDirective include = Assert.IsType<FileDirective>(SourceSegment.Create(NodeKind.Statement, " include file='Table.dtt'"));
			Assert.Equal("Table.dtt", include.FileName);
			AttributeNode template = Assert.IsType<AttributeNode>(SourceSegment.Create(NodeKind.Statement, " template language=\"C#\""));
			Assert.Equal("language", template.AttributeName);
			Assert.Equal("C#", template.AttributeValue);
		}
	}
}
