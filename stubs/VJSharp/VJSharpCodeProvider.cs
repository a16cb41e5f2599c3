// Stand-in for the J# code provider, which exists for no platform this code base runs on here.
// It gives no compiler, so a J# compilation gives no assembly.
using System.CodeDom.Compiler;

namespace Microsoft.VJSharp
{
	public class VJSharpCodeProvider : CodeDomProvider
	{
		public override string FileExtension => "jsl";

		public override ICodeCompiler CreateCompiler() => null;

		public override ICodeGenerator CreateGenerator() => null;
	}
}
