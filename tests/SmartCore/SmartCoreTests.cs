using System;
using System.IO;
using System.Reflection;
using Braritor.SmartCore;
using Xunit;

namespace Braritor.Tests.SmartCore
{
	public class DomainProbe : SmartRemoteLoader
	{
		public string DomainName()
		{
			return AppDomain.CurrentDomain.FriendlyName;
		}
	}

	public class SmartCoreTests
	{
		static string CompilerLog
		{
			get { return AppDomain.CurrentDomain.BaseDirectory + "compiler.log"; }
		}

		static Assembly Compile(CompilerKind kind, string source)
		{
			CompilerOptions options = new CompilerOptions();
			options.Kind = kind;
			return RuntimeCompiler.Compiler.CompilerAssembly(options, source);
		}

		[Fact]
		public void CompilesCSharpAndVBToRunningTypesAndLogsErrors()
		{
			Assembly assembly = Compile(CompilerKind.CSharp, "public class Greeter { public static string Hello(string name) { return \"Hello \" + name; } }");
			Assert.Equal("Hello there", assembly.GetType("Greeter").GetMethod("Hello").Invoke(null, new object[] { "there" }));

			File.Delete(CompilerLog); // RuntimeCompiler writes it at BaseDirectory + "compiler.log"
			Assert.Null(Compile(CompilerKind.CSharp, "public class Broken { int x = ; }"));
			Assert.Contains("error", File.ReadAllText(CompilerLog));

			// VB through stubs/vbnc, which hands on to Roslyn's vbc.exe.
			assembly = Compile(CompilerKind.VB, "Public Class Doubler\n Public Shared Function Twice(x As Integer) As Integer\n Return x * 2\n End Function\nEnd Class");
			Assert.Equal(42, assembly.GetType("Doubler").GetMethod("Twice").Invoke(null, new object[] { 21 }));
			File.Delete(CompilerLog);
			Assert.Null(Compile(CompilerKind.VB, "Public Class Broken\n Public Shared Function Twice(x As Integer) As Integer\n Return x *\n End Function\nEnd Class"));
			Assert.Contains("BC30201", File.ReadAllText(CompilerLog));

			Assert.Null(Compile(CompilerKind.JSharp, "public class Greeter {}"));
			Assert.Null(RuntimeCompiler.Compiler.CompilerAssembly(null, "class A {}"));
		}

		[Fact]
		public void LoaderRunsARemoteLoaderInItsOwnDomainAndUnloadsIt()
		{
			using (SmartLoader loader = new SmartLoader())
			{
				Assert.False(loader.Load(typeof(SmartCoreTests)));
				Assert.True(loader.Load(typeof(DomainProbe)));
				Assert.Equal("SmartCoreDomain", ((DomainProbe)loader.RemoteLoader).DomainName());
				Assert.False(loader.Load(typeof(DomainProbe)));

				loader.Unload();
				Assert.Null(loader.RemoteDomain);
				Assert.Null(loader.RemoteLoader);
				Assert.True(loader.Load("OtherDomain", typeof(DomainProbe)));
				Assert.Equal("OtherDomain", ((DomainProbe)loader.RemoteLoader).DomainName());
			}
		}

		const string Schema = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'>
  <xs:element name='products'><xs:complexType><xs:sequence>
    <xs:element name='product' maxOccurs='unbounded'><xs:complexType>
      <xs:attribute name='name' type='xs:string' use='required'/>
      <xs:attribute name='price' type='xs:decimal' use='required'/>
    </xs:complexType></xs:element>
  </xs:sequence></xs:complexType></xs:element>
</xs:schema>";

		const string Products = "<products><product name='Tea' price='50'/><product name='Coffee' price='12.5'/></products>";

		const string StyleSheet = @"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>
  <xsl:output method='text'/>
  <xsl:param name='currency' select=""'$'""/>
  <xsl:template match='/'><xsl:for-each select='products/product'><xsl:value-of select='@name'/>=<xsl:value-of select='$currency'/><xsl:value-of select='@price'/>;</xsl:for-each></xsl:template>
</xsl:stylesheet>";

		[Fact]
		public void ValidatesAndTransformsXml()
		{
			Assert.True(XslTransformMgr.ValidateXml(Products, Schema));
			Assert.False(XslTransformMgr.ValidateXml("<products><product name='Tea' price='cheap'/></products>", Schema));
			Assert.False(XslTransformMgr.ValidateXml(Products, null));

			Assert.Equal("Tea=$50;Coffee=$12.5;", XslTransformMgr.Transform(Products, StyleSheet));
			var arguments = new System.Xml.Xsl.XsltArgumentList();
			arguments.AddParam("currency", "", "EUR ");
			Assert.Equal("Tea=EUR 50;Coffee=EUR 12.5;", XslTransformMgr.Transform(Products, StyleSheet, arguments, Schema));
			Assert.Equal("", XslTransformMgr.Transform("<products><other/></products>", StyleSheet, Schema));
			Assert.Equal("", XslTransformMgr.Transform(Products, "<not-a-stylesheet/>"));
		}
	}
}
