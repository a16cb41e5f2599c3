using System.Linq;
using Braritor.Licensing.Client;
using Xunit;

namespace Braritor.Tests.Licensing
{
	public class LicenseStoreTests
	{
		[Fact]
		public void SavedLicencesAndTheirLimitsLoadBack()
		{
			string file = LicenseFiles.Write(LicenseFiles.NewPath(), LicenseFiles.Licence("guid-1", "SERIAL",
				"<Feature tag=\"Trial\" LimitValues=\"30\"/><Feature tag=\"Activation\" sequence=\"2\"/><Feature tag=\"NoSuchLimit\"/>"));
			LicenseStore store = LicenseStore.Create();
			Assert.True(store.Load(file));
			string copy = LicenseFiles.NewPath();
			Assert.True(store.Save(copy));

			LicenseStore loaded = LicenseStore.Create();
			Assert.True(loaded.Load(copy));

			SmartLicense licence = loaded.Licenses["guid-1"];
			Assert.Equal("SERIAL", licence.SerialNumber);
			Assert.Equal(LicenseFiles.ProductGuid, licence.ProductGuid);
			LicenseBase[] limits = licence.Items.Cast<LicenseBase>().ToArray();
			Assert.Equal(new[] { LicenseType.Trial, LicenseType.Activation }, limits.Select(l => l.LimitType).ToArray());
			Assert.Equal(30, ((TrialLimit)limits[0]).Count);
			Assert.Equal(2, ((ActivationLicense)limits[1]).ActivationCount);
		}
	}
}
