using System.Linq;
using Braritor.Licensing.Client;
using Braritor.Tests.HyperDAL;
using Xunit;

namespace Braritor.Tests.Licensing
{
	public class LicenseStoreTests
	{
		[Fact]
		public void SavedLicencesAndTheirLimitsLoadBack()
		{
			string file = LicenseFiles.Write(LicenseFiles.NewPath(), LicenseFiles.Licence("guid-1", "SERIAL",
				"<Feature tag=\"Trial\" LimitValues=\"30\"/><Feature tag=\"Activation\" sequence=\"2\"/><Feature tag=\"NoSuchLimit\"/>" +
				"<Feature tag=\"Runtime\"/><Feature tag=\"Designtime\"/><Feature tag=\"Custom\"/><Feature tag=\"Instance\"/>"));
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
			Assert.Equal(new[] { LicenseType.Trial, LicenseType.Activation, LicenseType.Runtime, LicenseType.Designtime, LicenseType.Custom, LicenseType.Instance },
				limits.Select(l => l.LimitType).ToArray());
			Assert.Equal(30, ((TrialLimit)limits[0]).Count);
			Assert.Equal(2, ((ActivationLicense)limits[1]).ActivationCount);
		}
	
		[Fact]
		public void LicenceWithATypeLimitIsNotSaved()
		{
			// The type limit's element and attribute names are hidden strings: such a licence cannot be written.
			string file = LicenseFiles.Write(LicenseFiles.NewPath(), LicenseFiles.Licence("guid-1", "SERIAL", "<Feature tag=\"Type\"/>"));
			LicenseStore store = LicenseStore.Create();
			store.Load(file);
			SmartLicenseProvider.ClearMessages();

			Assert.False(store.Save(LicenseFiles.NewPath()));
			Assert.Equal("The licence file could not be saved.", SmartLicenseProvider.PeekMessage());
		}
	
		[Fact]
		public void InstanceLimitCountsInstancesUntilTheirLicenceIsReleased()
		{
			SmartLicense licence = Behind.License();
			InstanceLimit limit = new InstanceLimit();
			limit.Names.Add(typeof(LicensedComponent).FullName);
			limit.Values.Add(1);
			Behind.Set(licence, "type", typeof(LicensedComponent));
			Behind.Set(licence, "instance", new LicensedComponent());

			licence.ApplyRuntimeCountItem(limit);
			Assert.False((bool)Behind.Get(licence, "bInstanceExceeded"));
			licence.ApplyRuntimeCountItem(limit);
			Assert.True((bool)Behind.Get(licence, "bInstanceExceeded"));

			Behind.Set(licence, "bInstanceExceeded", false);
			licence.Dispose(typeof(LicensedComponent));
			licence.ApplyRuntimeCountItem(limit);
			Assert.False((bool)Behind.Get(licence, "bInstanceExceeded"));
		}
	}
}
